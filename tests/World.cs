// Each test starts from a fresh engine world, its own data folder, fresh stand-ins, and the
// game's static state as a new start of the game has it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The static constructor snapshots the game's statics once, before any test calls Fresh or
/// Restart. Restart then writes those values back.
/// </summary>
public static class World
{
    /// <summary>
    /// DeclaredOnly keeps inherited statics from being captured once per derived type.
    /// </summary>
    private const BindingFlags Statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    /// <summary>
    /// Pairs each captured static field with its starting value, held as a copy for dictionaries
    /// and lists.
    /// </summary>
    private static readonly List<KeyValuePair<FieldInfo, object>> initial = new List<KeyValuePair<FieldInfo, object>>();

    // The game's static values as the game starts with them, before any test runs its code.
    static World()
    {
        foreach (Type t in typeof(GameManager).Assembly.GetTypes())
        {
            // Open generic types have no static fields to read, and engine types are left alone.
            if (t.IsGenericTypeDefinition || t.Namespace == "UnityEngine")
            {
                continue;
            }
            foreach (FieldInfo f in t.GetFields(Statics))
            {
                // Constants can't be set, and delegate fields are left as they are.
                if (!f.IsLiteral && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                {
                    initial.Add(new KeyValuePair<FieldInfo, object>(f, Copy(f.GetValue(null))));
                }
            }
        }
    }

    private static object Copy(object value)
    {
        if (value is IDictionary)
        {
            // Dictionaries and non-array lists are copied, so later changes to the live collection
            // don't alter the snapshot; other values are kept as they are.
            return new Hashtable((IDictionary)value);
        }
        if (value is IList && !(value is Array))
        {
            return new ArrayList((IList)value);
        }
        return value;
    }

    public static void Fresh()
    {
        HostLoop.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        // Both account settings are cleared, so a test sees a Facebook account only if it sets one
        // itself.
        Environment.SetEnvironmentVariable(FacebookAndroid.AccountSetting, null);
        Environment.SetEnvironmentVariable(FacebookAndroid.LikesSetting, null);
        Restart();
        // Server data is cleared only here, after Restart, which keeps it.
        StandInServers.Reset();
        LeaderboardService.Reset();
    }

    // The game starts again on the same phone: the saved data and what the servers stored stay,
    // what was in memory is gone.
    public static void Restart()
    {
        HostLoop.Reset();
        foreach (KeyValuePair<FieldInfo, object> pair in initial)
        {
            FieldInfo f = pair.Key;
            // Engine-object and interface fields are cleared to null, unless they are readonly.
            if (typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType) || f.FieldType.IsInterface)
            {
                if (!f.IsInitOnly)
                {
                    f.SetValue(null, null);
                }
            }
            else if (pair.Value is Hashtable || pair.Value is ArrayList)
            {
                // Collections are refilled in place, which keeps the same instance and also works
                // for readonly fields.
                Refill(f, pair.Value);
            }
            else if (!f.IsInitOnly && (f.FieldType.IsValueType || f.FieldType == typeof(string)))
            {
                // Value types and strings get their starting value back; other reference types are
                // left as they are.
                f.SetValue(null, pair.Value);
            }
        }
        Program.UseStandInServers();
        AlertDialog.Reset();
        FacebookAndroid.Reset();
        IABAndroid.Reset();
        Notifications.Reset();
        PhotonNetwork.Reset();
        NativePlayerPrefsStore.Reset();
    }

    private static void Refill(FieldInfo f, object saved)
    {
        object current = f.GetValue(null);
        // A collection field that is null now stays null.
        if (current == null)
        {
            return;
        }
        if (current is IDictionary)
        {
            IDictionary d = (IDictionary)current;
            d.Clear();
            foreach (DictionaryEntry e in (Hashtable)saved)
            {
                d[e.Key] = e.Value;
            }
        }
        else
        {
            IList l = (IList)current;
            l.Clear();
            foreach (object o in (ArrayList)saved)
            {
                l.Add(o);
            }
        }
    }
}
