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
