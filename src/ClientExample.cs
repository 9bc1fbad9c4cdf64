/*
 * Drives a matchmaking manager from this component. Start (if enabled) or the START button begins
 * matchmaking with a random rating, a random name and user data, and STOP cancels it while it is
 * working. When a match forms, OnReceivedMatchData logs every player. While in game, Update now
 * and then sends the manager back to matchmaking. The suffix built in Awake ends every user-data
 * string.
 */
using System;
using UnityEngine;

public class ClientExample : MonoBehaviour, IMatchmakingClient
{
    public MatchmakingManager manager;
    public bool startAutomatically;
    private string userDataSuffix;

    private void Awake()
    {
        // Built in Awake so it exists before Start calls GetUserData: a random value and a
        // 10-character id, each after a "|".
        userDataSuffix = "|" + UnityEngine.Random.value + "|" + UniqueId.GenerateString(10);
    }
    void Start()
    {
        if (startAutomatically)
        {
            // Integer Range excludes its upper bound, so the rating is 1 to 9999 and the name
            // always has six digits.
            manager.StartMatchmaking(this, UnityEngine.Random.Range(1, 10000), "Player" + UnityEngine.Random.Range(100000, 1000000), GetUserData(null));
        }
    }

    void OnGUI()
    {
        Rect rect = new Rect(200, 0, 150, 40);
        MatchmakingPublicState publicState = manager.GetPublicState();
        if (publicState == MatchmakingPublicState.Disabled)
        {
            if (GUI.Button(rect, "START"))
            {
                manager.StartMatchmaking(this, UnityEngine.Random.Range(1, 10000), "Player" + UnityEngine.Random.Range(100000, 1000000), GetUserData(null));
            }
        }
        else if (publicState == MatchmakingPublicState.Working)
        {
            if (GUI.Button(rect, "STOP"))
            {
                manager.StopMatchmaking();
            }
        }
    }

    public void OnReceivedMatchData(MatchmakingPlayerData[] players, string masterData)
    {
        LogGUI.Log("ClientExample.OnReceivedMatchData()");
        LogGUI.Log("masterData=" + masterData);
        foreach (MatchmakingPlayerData player in players)
        {
            LogGUI.Log("name=" + player.playerName + " rating=" + player.rating + " s=" + player.userData);
        }
    }

    void Update()
    {
        if (manager.GetPublicState() == MatchmakingPublicState.InGame)
        {
            // The chance per frame is 0.1 times deltaTime, which averages about one return every
            // ten seconds of play.
            if (UnityEngine.Random.value < 0.1f * Time.deltaTime)
            {
                manager.currentTime = 0f;

                manager.GoBackToMatchmaking();
            }
        }
    }

    public string GetMasterData()
    {
        // Upper bound is excluded, so this yields 10 to 20.
        return UnityEngine.Random.Range(10, 21).ToString();
    }

    public string GetUserData(string masterData)
    {
        int masterNumber;
        if (masterData == null)
        {
            masterNumber = 0;
        }
        else
        {
            masterNumber = int.Parse(masterData);
        }
        // Squares the parsed value, so "12" gives "144" plus the suffix and null gives "0";
        // int.Parse throws on non-numeric text.
        return (masterNumber * masterNumber).ToString() + userDataSuffix;
    }

    public bool IsPaid()
    {
        return false;
    }
}
