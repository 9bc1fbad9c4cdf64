// The start: does the engine host's part for the first scene and runs the frame loop until the
// game quits or the frame limit, printing the game's log.
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 600;
        Application.persistentDataPath = Environment.GetEnvironmentVariable("GAME_DATA") ?? "data";
        StandInServers.Start();
        ValterixSettings.rankServerAddress = "127.0.0.1";
        ValterixSettings.rankServerPort = RankServer.Port;
        ValterixSettings.pingAddress = "127.0.0.1";
        Console.WriteLine("Host: stand-in servers at " + StandInServers.Address + ", rank server at port " + RankServer.Port);
        Scenes.PreLoader();
        HostLoop.RunUntil(() => false, frames);
        Console.WriteLine("Host: " + HostLoop.FrameCount + " frames, state " + GameManager.Instance.CurrentState + ", level " + Application.loadedLevelName);
        return 0;
    }
}
