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
        StandInServers.Start();
        Console.WriteLine("Host: stand-in servers at " + StandInServers.Address);
        ValterixSettings.pushServerUrl = StandInServers.Address + "/push/new_device.php";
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
}
