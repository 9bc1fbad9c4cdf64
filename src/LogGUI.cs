/*
 * On-screen debug log for the multiplayer tester. Each line goes to Debug.Log; the last lines
 * are also drawn below the tester's buttons by an object created on first use, only while
 * ValterixSettings.useMultiplayerTester is on.
 */
using System.Collections.Generic;
using UnityEngine;

public class LogGUI : MonoBehaviour
{
    private const int maxLines = 10;
    private const float lineHeight = 20f;
    private const float top = 40f;

    private static readonly Queue<string> lines = new Queue<string>();
    private static LogGUI instance;

    public static void Log(string line)
    {
        Debug.Log(line);

        lines.Enqueue(line);
        while (lines.Count > maxLines)
        {
            lines.Dequeue();
        }

        if (ValterixSettings.useMultiplayerTester && !instance)
        {
            GameObject go = new GameObject("LogGUI");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<LogGUI>();
        }
    }

    void OnGUI()
    {
        if (!ValterixSettings.useMultiplayerTester)
        {
            return;
        }

        float y = top;
        foreach (string line in lines)
        {
            GUI.Label(new Rect(0, y, Screen.width, lineHeight), line);
            y += lineHeight;
        }
    }
}
