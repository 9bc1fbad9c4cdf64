// Stand-in for the Unity engine: Application, Time and Debug. The platform is the game's own
// target, Android; time is simulated by HostLoop; the log goes to standard output.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        OSXWebPlayer = 3,
        OSXDashboardPlayer = 4,
        WindowsWebPlayer = 5,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian,
        Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
        Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public static class Application
    {
        private static string dataPath = Path.GetFullPath("data");

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        // The folder the host or a test sets; ./data by default.
        public static string persistentDataPath
        {
            get { return dataPath; }
            set { dataPath = Path.GetFullPath(value); }
        }

        public static string loadedLevelName { get; private set; }

        public static int loadedLevel { get; private set; }

        public static NetworkReachability internetReachability
        {
            // Always LAN here, while Unity reports the device's current connection, including
            // NotReachable when it is offline.
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static SystemLanguage systemLanguage
        {
            // Always English here; Unity answers the language the device is set to.
            get { return SystemLanguage.English; }
        }

        internal static void SetLevel(string name, int index)
        {
            loadedLevelName = name;
            loadedLevel = index;
        }

        internal static void ResetLevel()
        {
            SetLevel("", 0);
        }

        public static void LoadLevel(string name)
        {
            HostLoop.RequestLevel(name, false);
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            return HostLoop.RequestLevel(name, false);
        }

        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            return HostLoop.RequestLevel(name, true);
        }

        public static void OpenURL(string url)
        {
            // Only logs the address here, where Unity opens it in the browser or the app that
            // handles it.
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            HostLoop.Quit();
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }

        public static float deltaTime { get; internal set; }

        public static float fixedDeltaTime { get; set; }

        public static float timeScale { get; set; }

        public static float realtimeSinceStartup { get; internal set; }

        public static float timeSinceLevelLoad { get; internal set; }

        static Time()
        {
            Reset();
        }

        internal static void Reset()
        {
            time = 0f;
            deltaTime = 1f / 60f;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
            realtimeSinceStartup = 0f;
            timeSinceLevelLoad = 0f;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void Log(object message, Object context)
        {
            // The context is ignored here; Unity uses it to select that object when the message is
            // clicked in the Console.
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        /// <summary>
        /// Draws nothing here; Unity draws the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RPC : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }
}
