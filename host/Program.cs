// The start: does the engine host's part for the first scene and runs the frame loop until the
// game quits or the frame limit, printing the game's log. The optional arguments are the frame
// limit and the first scene: PreLoader, or Downloader, where the downloader build starts.
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 600;
        Application.persistentDataPath = Environment.GetEnvironmentVariable("GAME_DATA") ?? "data";
        UseStandInServers();
        Console.WriteLine("Host: stand-in servers at " + StandInServers.Address + ", rank server at port " + RankServer.Port);
        if (args.Length > 1 && args[1] == "Downloader")
        {
            Scenes.Downloader();
        }
        else
        {
            Scenes.PreLoader();
        }
        HostLoop.RunUntil(() => false, frames);
        Console.WriteLine("Host: " + HostLoop.FrameCount + " frames, state " + GameManager.Instance.CurrentState + ", level " + Application.loadedLevelName);
        return 0;
    }

    // The stand-in servers run on 127.0.0.1, and the settings that replace the code's fixed
    // addresses point at them.
    public static void UseStandInServers()
    {
        StandInServers.Start();
        ValterixSettings.pushServerUrl = StandInServers.Address + "/push/new_device.php";
        ValterixSettings.rankServerAddress = "127.0.0.1";
        ValterixSettings.rankServerPort = RankServer.Port;
        ValterixSettings.pingAddress = "127.0.0.1";
        ValterixSettings.bestPlayersServerUrl = StandInServers.Address + "/roadwarrior/seasons_functions.php?op=user_info";
    }
}
