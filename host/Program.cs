// The start: does the engine host's part for the first scene and runs the frame loop.
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 600;
        HostLoop.RunUntil(() => false, frames);
        Console.WriteLine("Host: ran " + HostLoop.FrameCount + " frames");
        return 0;
    }
}
