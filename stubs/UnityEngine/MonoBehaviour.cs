// Stand-in for the Unity engine: MonoBehaviour, the base of the game's scripts, with its life
// cycle (Awake, OnEnable, Start, OnDisable), coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awakened;
        internal bool started;
        internal bool onEnableCalled;

        internal bool Running
        {
            get { return onEnableCalled && go != null && go.IsLive && go.activeSelfFlag; }
        }

        internal void Refresh()
        {
            bool goActive = go != null && go.IsLive && go.activeSelfFlag && !destroyed;
            if (goActive && !awakened)
            {
                awakened = true;
                Messages.Call(this, "Awake");
                goActive = go.IsLive && go.activeSelfFlag && !destroyed;
            }
            bool run = goActive && enabledFlag && awakened;
            if (run && !onEnableCalled)
            {
                onEnableCalled = true;
                Messages.Call(this, "OnEnable");
            }
            else if (!run && onEnableCalled)
            {
                onEnableCalled = false;
                Messages.Call(this, "OnDisable");
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return HostLoop.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator routine = Messages.CallByName(this, methodName, value, value != null) as IEnumerator;
            return routine == null ? null : HostLoop.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            HostLoop.StopCoroutines(this, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            HostLoop.StopCoroutines(this, routine);
        }

        public void StopAllCoroutines()
        {
            HostLoop.StopCoroutines(this, null);
        }

        public void Invoke(string methodName, float time)
        {
            HostLoop.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            HostLoop.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            HostLoop.CancelInvoke(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            HostLoop.CancelInvoke(this, methodName);
        }

        public bool IsInvoking(string methodName)
        {
            return HostLoop.IsInvoking(this, methodName);
        }

        public bool IsInvoking()
        {
            return HostLoop.IsInvoking(this, null);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
