// Each test starts from a fresh engine world, its own data folder and fresh stand-ins.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class World
{
    public static void Fresh()
    {
        HostLoop.Reset();
        string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Application.persistentDataPath = data;
        AlertDialog.Reset();
        NativePlayerPrefsStore.Reset();
        PhotonNetwork.Reset();
    }
}
