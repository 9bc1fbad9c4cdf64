// Stand-in for Unity's bridge to Java (AndroidJavaObject, AndroidJavaClass): calls go to small C#
// replacements of the Java classes the game names (stubs/Native/); any other class answers default values.
using System;
using System.Globalization;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        private const string UnityPlayerClass = "com.unity3d.player.UnityPlayer";

        private static AndroidJavaObject currentActivity;

        private readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Dispatch(methodName, args);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return ConvertTo<ReturnType>(Dispatch(methodName, args));
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            if (className == UnityPlayerClass && fieldName == "currentActivity")
            {
                if (currentActivity == null)
                {
                    currentActivity = new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
                }
                return ConvertTo<FieldType>(currentActivity);
            }
            // Any other static field gives the type's default here, where Unity reads the Java
            // field.
            return default(FieldType);
        }

        private object Dispatch(string methodName, object[] args)
        {
            switch (className)
            {
                case NativePlayerPrefsStore.JavaClassName:
                    return NativePlayerPrefsStore.CallStatic(methodName, args);
                case SponsorpayPluginAndroid.JavaClassName:
                    return SponsorpayPluginAndroid.CallStatic(methodName, args);
                // Classes without a replacement answer null here, which gives default values;
                // Unity throws when the Java method is missing.
                default:
                    return null;
            }
        }

        private static T ConvertTo<T>(object value)
        {
            if (value == null)
            {
                return default(T);
            }
            if (value is T)
            {
                return (T)value;
            }
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
