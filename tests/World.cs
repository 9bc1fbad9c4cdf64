// Each test starts from a fresh engine world, its own data folder, fresh stand-ins, and the
// game's singletons cleared, as a new start of the game would have them.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class World
{
    public static void Fresh()
    {
        HostLoop.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        AlertDialog.Reset();
        PhotonNetwork.Reset();
        ClearSingletons();
        Restart();
    }

    // The game starts again on the same phone: the saved data stays, what was in memory is gone.
    public static void Restart()
    {
        NativePlayerPrefsStore.Reset();
        typeof(ValteRixPlayerPrefs).GetField("initd", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
    }

    // The game's own static references to objects (the singletons) point at nothing.
    private static void ClearSingletons()
    {
        foreach (Type t in typeof(GameManager).Assembly.GetTypes())
        {
            if (t.IsGenericTypeDefinition)
            {
                continue;
            }
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsInitOnly && !f.IsLiteral && (typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType) || f.FieldType.IsInterface))
                {
                    f.SetValue(null, null);
                }
            }
        }
    }
}
