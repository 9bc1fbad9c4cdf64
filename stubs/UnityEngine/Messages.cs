// Stand-in for the Unity engine: the calls by name (life cycle, SendMessage, Invoke) that the
// engine makes on scripts, public or not. An exception in a script is logged, as the engine does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private const BindingFlags Methods = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Dictionary<string, MethodInfo[]> cache = new Dictionary<string, MethodInfo[]>();
        private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        private static MethodInfo[] Find(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo[] found;
            if (!cache.TryGetValue(key, out found))
            {
                List<MethodInfo> list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(Methods | BindingFlags.DeclaredOnly))
                    {
                        // Generic methods and methods with more than one parameter are dropped
                        // here, so in this stub such a method counts as no receiver at all,
                        // whereas Unity finds a method of that name and logs an error that it
                        // could not be called.
                        if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1
                            && !list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
                        {
                            list.Add(m);
                        }
                    }
                }
                found = list.ToArray();
                cache[key] = found;
            }
            return found;
        }

        private static MethodInfo Pick(Type type, string name, object value, bool hasValue)
        {
            MethodInfo none = null;
            foreach (MethodInfo m in Find(type, name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0)
                {
                    // The most derived class's method, as the engine calls it.
                    none = none ?? m;
                }
                else if (hasValue && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                {
                    return m;
                }
            }
            return none;
        }

        internal static object Invoke(object target, MethodInfo m, object value)
        {
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + " in " + target.GetType().Name + "." + m.Name + "\n" + e.InnerException.StackTrace);
                HostLoop.errors.Add(e.InnerException);
                return null;
            }
        }

        // Calls a life-cycle message such as Awake or Update when the script has it.
        internal static object Call(MonoBehaviour b, string name, object value = null, bool hasValue = false)
        {
            MethodInfo m = Pick(b.GetType(), name, value, hasValue);
            return m == null ? null : Invoke(b, m, value);
        }

        internal static bool Has(MonoBehaviour b, string name)
        {
            return Find(b.GetType(), name).Length > 0;
        }

        internal static object CallByName(MonoBehaviour b, string name, object value, bool hasValue)
        {
            MethodInfo m = Pick(b.GetType(), name, value, hasValue);
            if (m == null)
            {
                Debug.LogError("Method " + name + " not found on " + b.GetType().Name);
                return null;
            }
            return Invoke(b, m, value);
        }

        internal static bool Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
        {
            bool received = false;
            if (go && go.activeSelfFlag)
            {
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour b = c as MonoBehaviour;
                    MethodInfo m = b == null || b.destroyed ? null : Pick(b.GetType(), name, value, hasValue);
                    if (m != null)
                    {
                        received = true;
                        // A receiver that is a coroutine runs as one.
                        System.Collections.IEnumerator routine = Invoke(b, m, value) as System.Collections.IEnumerator;
                        if (routine != null)
                        {
                            HostLoop.StartCoroutine(b, routine, null);
                        }
                    }
                }
            }
            ReportMissing(received, name, options, go);
            return received;
        }

        internal static void ReportMissing(bool received, string name, SendMessageOptions options, GameObject go)
        {
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + name + " has no receiver! (" + (go ? go.name : "null") + ")");
            }
        }

        internal static Type FindType(string name)
        {
            Type found;
            if (!types.TryGetValue(name, out found))
            {
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    found = a.GetType(name) ?? a.GetType("UnityEngine." + name);
                    if (found != null)
                    {
                        break;
                    }
                }
                types[name] = found;
            }
            return found;
        }
    }
}
