// Stand-in for the Unity engine: Component and Behaviour, the parts attached to a GameObject.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject
        {
            get { return go; }
        }

        public Transform transform
        {
            get { return go.transform; }
        }

        public override string name
        {
            // A component with no GameObject keeps a name of its own in this stub; in Unity every
            // component belongs to a GameObject and always shares its name.
            get { return go != null ? go.name : base.name; }
            set
            {
                if (go != null)
                {
                    go.name = value;
                }
                else
                {
                    base.name = value;
                }
            }
        }

        public string tag
        {
            get { return go.tag; }
            set { go.tag = value; }
        }

        public bool CompareTag(string t)
        {
            // This stub only compares strings, so a tag that is not defined gives false, unlike
            // Unity, where CompareTag with an undefined tag raises an error.
            return go.tag == t;
        }

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return go.GetComponent(type);
        }

        public Component GetComponent(string type)
        {
            return go.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return go.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return go.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return go.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return go.GetComponentsInChildren<T>(includeInactive);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return go.GetComponentsInChildren(type, includeInactive);
        }

        public void SendMessage(string methodName)
        {
            go.SendMessage(methodName);
        }

        public void SendMessage(string methodName, object value)
        {
            go.SendMessage(methodName, value);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            go.SendMessage(methodName, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            go.SendMessage(methodName, value, options);
        }

        public void BroadcastMessage(string methodName)
        {
            go.BroadcastMessage(methodName);
        }

        public void BroadcastMessage(string methodName, object value)
        {
            go.BroadcastMessage(methodName, value);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            go.BroadcastMessage(methodName, options);
        }

        public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
        {
            go.BroadcastMessage(methodName, value, options);
        }

        public Rigidbody rigidbody
        {
            get { return go.rigidbody; }
        }

        public Collider collider
        {
            get { return go.collider; }
        }

        public Renderer renderer
        {
            get { return go.renderer; }
        }

        public AudioSource audio
        {
            get { return go.audio; }
        }

        public Camera camera
        {
            get { return go.camera; }
        }

        public Animation animation
        {
            get { return go.animation; }
        }

        public GUIText guiText
        {
            get { return go.guiText; }
        }

        public ParticleEmitter particleEmitter
        {
            get { return go.particleEmitter; }
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag != value)
                {
                    enabledFlag = value;
                    MonoBehaviour b = this as MonoBehaviour;
                    if (b != null && go != null)
                    {
                        b.Refresh();
                    }
                }
            }
        }
    }
}
