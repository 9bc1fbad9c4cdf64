// Stand-in for the Unity engine's device services: SystemInfo (a fixed stand-in device), Profiler (this process's memory) and TouchScreenKeyboard.
using System;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string graphicsDeviceName
        {
            get { return "Stand-in GPU"; }
        }

        public static string graphicsDeviceVendor
        {
            get { return "Stand-in"; }
        }

        public static string graphicsDeviceVersion
        {
            get { return "OpenGL ES 2.0 (stand-in)"; }
        }

        public static int graphicsMemorySize
        {
            get { return 256; }
        }

        public static int graphicsPixelFillrate
        {
            get { return 1000; }
        }

        public static int graphicsShaderLevel
        {
            get { return 20; }
        }

        public static string operatingSystem
        {
            get { return "Android OS (stand-in)"; }
        }

        public static string processorType
        {
            get { return "ARMv7 (stand-in)"; }
        }
    }

    public static class Profiler
    {
        public static uint usedHeapSize
        {
            get { return (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue); }
        }

        // A texture's pixel bytes; other objects hold no native memory here.
        public static int GetRuntimeMemorySize(Object o)
        {
            Texture2D texture = o as Texture2D;
            return texture != null ? texture.ByteSize : 0;
        }
    }

    // The on-screen keyboard. Type is the stand-in's own: the user types the text into the
    // keyboard that is open and closes it (done).
    public sealed class TouchScreenKeyboard
    {
        private static TouchScreenKeyboard current;

        private TouchScreenKeyboard(string text)
        {
            this.text = text;
            active = true;
        }

        public string text { get; set; }

        public bool active { get; set; }

        public bool done { get; private set; }

        public static TouchScreenKeyboard Open(string text)
        {
            current = new TouchScreenKeyboard(text ?? "");
            return current;
        }

        // False when no keyboard is open.
        public static bool Type(string text)
        {
            if (current == null || current.done)
            {
                return false;
            }
            current.text = text;
            current.done = true;
            current.active = false;
            current = null;
            return true;
        }

        internal static void Close()
        {
            current = null;
        }
    }
}
