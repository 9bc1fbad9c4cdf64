// Stand-in for the Prime31 plugin base (P31RestKit): P31Error, HTTPVerb, the namespaces the code
// imports, and the object that hands the plugins' native callbacks to the game on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public class P31Error
    {
        public string message { get; private set; }

        public P31Error(string message)
        {
            this.message = message;
        }

        public override string ToString()
        {
            return message;
        }
    }

    public enum HTTPVerb
    {
        GET
    }

    // The native side of a plugin answers through UnitySendMessage, so the game hears it on a later
    // frame. Every stand-in callback goes through here: it runs in the next Update of a hidden
    // object named "prime[31]" (kept across scenes; a destroyed one takes its queue with it).
    internal class P31Callbacks : MonoBehaviour
    {
        private static P31Callbacks instance;

        private List<Action> queued = new List<Action>();

        public static void later(Action callback)
        {
            if (!instance)
            {
                GameObject go = new GameObject("prime[31]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                instance = go.AddComponent<P31Callbacks>();
            }
            instance.queued.Add(callback);
        }

        private void Update()
        {
            if (queued.Count == 0)
            {
                return;
            }
            // Callbacks queued while these run wait for the next frame.
            List<Action> now = queued;
            queued = new List<Action>();
            foreach (Action callback in now)
            {
                try
                {
                    callback();
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError(e.ToString());
                }
            }
        }
    }
}

// `using Debug = Prime31.Debug;` names a namespace (a type would make bare Debug ambiguous where
// Prime31 and UnityEngine are both imported); a namespace needs a type to exist.
namespace Prime31.Debug
{
    internal static class P31DebugAnchor
    {
    }
}

// Imported by the code but nothing in them is used.
namespace P31RestKit
{
    internal static class P31RestKitAnchor
    {
    }
}

namespace P31RestKit.SimpleJSON
{
    internal static class P31SimpleJsonAnchor
    {
    }
}
