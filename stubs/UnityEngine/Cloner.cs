// Stand-in for the Unity engine: the copy that Object.Instantiate makes. Fields are copied
// (arrays, lists and [Serializable] classes deeply), and references into the copied
// hierarchy are pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject sourceRoot = original as GameObject;
            Component sourceComponent = original as Component;
            if (sourceComponent != null)
            {
                sourceRoot = sourceComponent.gameObject;
            }
            if (sourceRoot == null)
            {
                Object copy = NewInstance(original.GetType()) as Object;
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            List<GameObject> created = new List<GameObject>();
            GameObject root = CloneObject(sourceRoot, null, map, created);
            root.name = sourceRoot.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            if (position.HasValue)
            {
                root.transform.position = position.Value;
            }
            if (rotation.HasValue)
            {
                root.transform.rotation = rotation.Value;
            }
            foreach (GameObject go in created)
            {
                go.isAsset = false;
            }
            foreach (GameObject go in created)
            {
                go.WakeUp();
            }
            return sourceComponent != null ? map[sourceComponent] : root;
        }

        private static GameObject CloneObject(GameObject source, Transform parent, Dictionary<Object, Object> map, List<GameObject> created)
        {
            GameObject go = new GameObject(source.name, true);
            created.Add(go);
            map[source] = go;
            map[source.transform] = go.transform;
            go.layer = source.layer;
            go.tag = source.tag;
            go.activeSelfFlag = source.activeSelfFlag;
            Transform t = go.transform;
            if (parent != null)
            {
                t.AttachTo(parent);
            }
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component copy = (Component)NewInstance(c.GetType());
                copy.go = go;
                Behaviour b = c as Behaviour;
                if (b != null)
                {
                    ((Behaviour)copy).enabledFlag = b.enabledFlag;
                }
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.ChildList())
            {
                CloneObject(child.gameObject, t, map, created);
            }
            return go;
        }

        internal static object NewInstance(Type type)
        {
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }

        private static bool IsCore(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(Transform) || t == typeof(GameObject) || t == typeof(ScriptableObject) || t == typeof(object);
        }

        /// <summary>
        /// Every field that is not readonly, const or a delegate is copied, including private
        /// fields without SerializeField and structs not marked [Serializable]; Unity's Instantiate
        /// carries over only the fields its serializer handles and leaves the rest as the new
        /// object sets them.
        /// </summary>
        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != null && !IsCore(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(InstanceFields))
                {
                    if (f.IsInitOnly || f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    object value = f.GetValue(source);
                    if (IsCopied(value))
                    {
                        f.SetValue(target, CopyValue(value, map, 0));
                    }
                }
            }
        }

        private static bool IsCopied(object value)
        {
            if (value == null || value is string || value is Object || value is Array || value.GetType().IsValueType)
            {
                return true;
            }
            Type t = value.GetType();
            return (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) || t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null field of a [Serializable] class stays null in the copy, unlike Unity, whose
            // serializer fills such a field with a new instance.
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return value;
            }
            Object o = value as Object;
            if (!ReferenceEquals(o, null))
            {
                Object copy;
                return map.TryGetValue(o, out copy) ? copy : o;
            }
            if (depth > 10 || !IsCopied(value))
            {
                return value;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            IList list = value as IList;
            if (list != null)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map, depth + 1));
                }
                return copy;
            }
            object result = NewInstance(value.GetType());
            for (Type t = value.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(InstanceFields))
                {
                    if (!f.IsInitOnly && !f.IsLiteral && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        f.SetValue(result, CopyValue(f.GetValue(value), map, depth + 1));
                    }
                }
            }
            return result;
        }
    }
}
