// Stand-in for the Unity engine: GameObject. Each object keeps its own active flag, as the
// engine that the game was written for did (SetActiveRecursively sets the whole hierarchy).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool isAsset;
        internal bool keptOnLoad;
        private readonly Transform ownTransform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        internal GameObject(string name, bool cloning)
        {
            this.name = name;
            isAsset = cloning;
            tag = "Untagged";
            ownTransform = new Transform();
            ownTransform.go = this;
            components.Add(ownTransform);
            HostLoop.Register(this);
        }

        public Transform transform
        {
            get { return ownTransform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public int layer { get; set; }

        public string tag { get; set; }

        public bool CompareTag(string t)
        {
            return tag == t;
        }

        public bool active
        {
            get { return activeSelfFlag; }
            set { SetActive(value); }
        }

        internal bool activeInHierarchy
        {
            get { return activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal bool IsLive
        {
            get { return !destroyed && !isAsset && !transform.root.gameObject.isAsset; }
        }

        internal void SetActive(bool value)
        {
            if (SetFlag(value))
            {
                WakeUp();
            }
        }

        // The whole hierarchy takes the state first, then its scripts wake or sleep, parents first,
        // so that a script waking finds its children already switched on.
        public void SetActiveRecursively(bool state)
        {
            List<GameObject> changed = new List<GameObject>();
            foreach (Transform t in GetComponentsInChildren<Transform>(true))
            {
                if (t.gameObject.SetFlag(state))
                {
                    changed.Add(t.gameObject);
                }
            }
            foreach (GameObject go in changed)
            {
                go.WakeUp();
            }
        }

        private bool SetFlag(bool value)
        {
            if (activeSelfFlag == value)
            {
                return false;
            }
            activeSelfFlag = value;
            if (!value)
            {
                foreach (Component c in components.ToArray())
                {
                    MonoBehaviour b = c as MonoBehaviour;
                    if (b != null)
                    {
                        b.StopAllCoroutines();
                    }
                }
            }
            return true;
        }

        internal void WakeUp()
        {
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null)
                {
                    b.Refresh();
                }
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(string className)
        {
            Type t = Messages.FindType(className);
            if (t == null)
            {
                Debug.LogError("AddComponent: no component type named " + className);
                return null;
            }
            return AddComponent(t);
        }

        public Component AddComponent(Type componentType)
        {
            // Only the first type each RequireComponent names is added here; Unity also adds its
            // second and third types.
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (r.m_Type0 != null && GetComponent(r.m_Type0) == null)
                {
                    AddComponent(r.m_Type0);
                }
            }
            // Nothing stops a second Transform from being added here, while Unity refuses that
            // with an error.
            Component c = (Component)Cloner.NewInstance(componentType);
            c.go = this;
            components.Add(c);
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null)
            {
                b.Refresh();
            }
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in components)
            {
                if (c.GetType().Name == type)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T)
                {
                    found.Add((T)(object)c);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            List<Component> found = new List<Component>();
            Collect(typeof(T), false, found);
            return found.Count > 0 ? (T)(object)found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<Component> found = new List<Component>();
            Collect(typeof(T), includeInactive, found);
            return found.ConvertAll(c => (T)(object)c).ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> found = new List<Component>();
            Collect(type, includeInactive, found);
            return found.ToArray();
        }

        private void Collect(Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !activeSelfFlag)
            {
                return;
            }
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    found.Add(c);
                }
            }
            foreach (Transform child in transform.ChildList())
            {
                child.gameObject.Collect(type, includeInactive, found);
            }
        }

        public void SendMessage(string methodName)
        {
            Messages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            Messages.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            Messages.Send(this, methodName, null, false, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            Messages.Send(this, methodName, value, true, options);
        }

        public void BroadcastMessage(string methodName)
        {
            Broadcast(methodName, null, false, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, object value)
        {
            Broadcast(methodName, value, true, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            Broadcast(methodName, null, false, options);
        }

        public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
        {
            Broadcast(methodName, value, true, options);
        }

        private void Broadcast(string methodName, object value, bool hasValue, SendMessageOptions options)
        {
            List<GameObject> all = new List<GameObject>();
            foreach (Component c in GetComponentsInChildren<Transform>())
            {
                all.Add(c.gameObject);
            }
            bool received = false;
            foreach (GameObject go in all)
            {
                received |= Messages.Send(go, methodName, value, hasValue, SendMessageOptions.DontRequireReceiver);
            }
            Messages.ReportMissing(received, methodName, options, this);
        }

        public Rigidbody rigidbody
        {
            get { return GetComponent<Rigidbody>(); }
        }

        public Collider collider
        {
            get { return GetComponent<Collider>(); }
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public AudioSource audio
        {
            get { return GetComponent<AudioSource>(); }
        }

        public Camera camera
        {
            get { return GetComponent<Camera>(); }
        }

        public Animation animation
        {
            get { return GetComponent<Animation>(); }
        }

        public GUIText guiText
        {
            get { return GetComponent<GUIText>(); }
        }

        public ParticleEmitter particleEmitter
        {
            get { return GetComponent<ParticleEmitter>(); }
        }

        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            string[] path = name.Trim('/').Split('/');
            foreach (GameObject go in HostLoop.LiveObjects())
            {
                if (!go.activeSelfFlag || go.name != path[path.Length - 1])
                {
                    continue;
                }
                Transform t = go.transform;
                bool match = true;
                for (int i = path.Length - 2; i >= 0 && match; i--)
                {
                    t = t.parent;
                    match = t != null && t.name == path[i];
                }
                if (match && (!rooted || t.parent == null))
                {
                    return go;
                }
            }
            return null;
        }

    }
}
