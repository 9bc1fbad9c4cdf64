// Stand-in for the Unity engine's player loop. HostLoop is the stand-in's own class: the host
// program and the tests drive the game with it, one frame at a time, in simulated time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class HostLoop
    {
        private class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float due;
            public float repeat;
        }

        private class PendingDestroy
        {
            public Object target;
            public float due;
        }

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Invocation> invokes = new List<Invocation>();
        private static readonly List<PendingDestroy> destroys = new List<PendingDestroy>();
        private static readonly List<string> levels = new List<string>();
        private static List<Action> answers = new List<Action>();
        private static string pendingLevel;
        private static bool pendingAdditive;
        private static AsyncOperation pendingOperation;
        private static float fixedTime;
        private static int frame;
        internal static readonly List<Exception> errors = new List<Exception>();

        // What each scene would hold, built by code when the scene is loaded (scenes are not written).
        public static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();

        // The exceptions that scripts threw and the engine logged.
        public static IList<Exception> Errors
        {
            get { return errors; }
        }

        public static bool QuitRequested { get; internal set; }

        public static int FrameCount
        {
            get { return frame; }
        }

        // A prefab: an object that lives outside the scene until it is instantiated.
        public static GameObject NewPrefab(string name)
        {
            return new GameObject(name, true);
        }

        // A stand-in's answer that the native side or a server gives on a later frame: it runs
        // before the next frame's Update.
        public static void Later(Action answer)
        {
            answers.Add(answer);
        }

        private static void RunAnswers()
        {
            List<Action> now = answers;
            answers = new List<Action>();
            foreach (Action answer in now)
            {
                try
                {
                    answer();
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                    errors.Add(e);
                }
            }
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static GameObject[] LiveObjects()
        {
            return objects.FindAll(go => go.IsLive).ToArray();
        }

        private static List<MonoBehaviour> Running()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in LiveObjects())
            {
                if (!go.activeSelfFlag)
                {
                    continue;
                }
                foreach (Component c in go.components)
                {
                    MonoBehaviour b = c as MonoBehaviour;
                    if (b != null && b.Running)
                    {
                        list.Add(b);
                    }
                }
            }
            return list;
        }

        private static void CallAll(string message)
        {
            foreach (MonoBehaviour b in Running())
            {
                if (b.Running && b.started)
                {
                    if (message == "OnGUI")
                    {
                        // Each script's OnGUI starts with no change seen, as in the engine.
                        GUI.changed = false;
                    }
                    Messages.Call(b, message);
                }
            }
        }

        public static void Frame()
        {
            WWW.WaitForPending();
            frame++;
            // Each frame advances by exactly 1/60 of a second, scaled by Time.timeScale, so game
            // time is simulated and repeatable; in Unity, deltaTime is the measured length of the
            // previous frame.
            float dt = (1f / 60f) * Time.timeScale;
            Time.deltaTime = dt;
            Time.time += dt;
            Time.timeSinceLevelLoad += dt;
            // realtimeSinceStartup also grows by a fixed 1/60 per frame and ignores timeScale,
            // whereas Unity reads it from the real clock.
            Time.realtimeSinceStartup += 1f / 60f;

            foreach (MonoBehaviour b in Running())
            {
                if (b.Running && !b.started)
                {
                    b.started = true;
                    IEnumerator routine = Messages.Call(b, "Start") as IEnumerator;
                    if (routine != null)
                    {
                        StartCoroutine(b, routine, null);
                    }
                }
            }

            while (Time.fixedDeltaTime > 0f && fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                CallAll("FixedUpdate");
                ResumeCoroutines(typeof(WaitForFixedUpdate));
                Time.deltaTime = dt;
            }

            RunAnswers();
            CallAll("Update");
            ResumeCoroutines(null);
            RunInvokes();
            CallAll("LateUpdate");
            CallAll("OnGUI");
            ResumeCoroutines(typeof(WaitForEndOfFrame));
            Input.EndFrame();

            // Scheduled destroys take effect only here, after OnGUI and the end-of-frame
            // coroutines have run; Unity performs them after the Update loop but before rendering,
            // which is before those steps.
            foreach (PendingDestroy d in destroys.ToArray())
            {
                if (d.due <= Time.time)
                {
                    destroys.Remove(d);
                    DestroyNow(d.target);
                }
            }
            if (pendingLevel != null)
            {
                LoadPendingLevel();
            }
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !QuitRequested; i++)
            {
                Frame();
            }
        }

        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !QuitRequested && !condition(); i++)
            {
                Frame();
            }
            return condition();
        }

        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
                go.destroyed = true;
            }
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            levels.Clear();
            answers.Clear();
            SceneBuilders.Clear();
            errors.Clear();
            pendingLevel = null;
            pendingOperation = null;
            QuitRequested = false;
            frame = 0;
            fixedTime = 0f;
            Time.Reset();
            Application.ResetLevel();
            Resources.Reset();
            Input.Reset();
            Object.ForgetAll();
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine(owner, routine, methodName);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        private static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator e = c.stack.Peek();
                bool moved;
                try
                {
                    moved = e.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex.GetType().Name + ": " + ex.Message + " in coroutine of " + c.owner.GetType().Name + "\n" + ex.StackTrace);
                    errors.Add(ex);
                    Finish(c);
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        Finish(c);
                        ResumeWaiters(c);
                    }
                    continue;
                }
                object y = e.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null)
                {
                    c.stack.Push(nested);
                    continue;
                }
                Coroutine ended = y as Coroutine;
                if (ended != null && ended.done)
                {
                    continue;
                }
                c.waitFor = y;
                c.yieldFrame = frame;
                WaitForSeconds w = y as WaitForSeconds;
                c.resumeAt = w != null ? Time.time + w.seconds : 0f;
                return;
            }
        }

        private static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
        }

        // A coroutine that waits for one that has just ended goes on at once, in the same frame.
        private static void ResumeWaiters(Coroutine ended)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && c.waitFor == ended && c.owner && c.owner.go && c.owner.go.IsLive && c.owner.go.activeSelfFlag)
                {
                    Step(c);
                }
            }
        }

        private static bool Ready(Coroutine c, Type phase)
        {
            object y = c.waitFor;
            if (phase != null || y is WaitForFixedUpdate || y is WaitForEndOfFrame)
            {
                return y != null && y.GetType() == phase;
            }
            if (y is WaitForSeconds)
            {
                return Time.time >= c.resumeAt;
            }
            Coroutine other = y as Coroutine;
            if (other != null)
            {
                return other.done;
            }
            if (y != null)
            {
                System.Reflection.PropertyInfo isDone = y.GetType().GetProperty("isDone");
                if (isDone != null && isDone.PropertyType == typeof(bool))
                {
                    return (bool)isDone.GetValue(y, null);
                }
            }
            return c.yieldFrame < frame;
        }

        private static void ResumeCoroutines(Type phase)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done)
                {
                    continue;
                }
                if (!c.owner || !c.owner.go || !c.owner.go.IsLive)
                {
                    Finish(c);
                    continue;
                }
                if (c.owner.go.activeSelfFlag && Ready(c, phase))
                {
                    Step(c);
                }
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, object which)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.owner == owner && (which == null || Equals(which, c.methodName) || c.stack.Contains(which as IEnumerator)))
                {
                    Finish(c);
                }
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            invokes.Add(new Invocation { target = target, method = method, due = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(i => i.target == target && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return invokes.Exists(i => i.target == target && (method == null || i.method == method));
        }

        private static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (!i.target)
                {
                    invokes.Remove(i);
                    continue;
                }
                if (i.due > Time.time || !invokes.Contains(i))
                {
                    continue;
                }
                if (i.repeat > 0f)
                {
                    i.due += i.repeat;
                }
                else
                {
                    invokes.Remove(i);
                }
                if (i.target.go.activeSelfFlag && i.target.enabledFlag)
                {
                    Messages.CallByName(i.target, i.method, null, false);
                }
            }
        }

        // ---- Destroy ----

        internal static void ScheduleDestroy(Object target, float t)
        {
            destroys.Add(new PendingDestroy { target = target, due = Time.time + t });
        }

        internal static void DestroyNow(Object target)
        {
            if (target.destroyed)
            {
                return;
            }
            // A Transform passed on its own matches none of the branches below and is left as it
            // is, whereas Unity refuses to destroy a Transform and logs an error.
            GameObject go = target as GameObject;
            Component component = target as Component;
            if (go != null)
            {
                foreach (Transform child in go.transform.ChildList())
                {
                    DestroyNow(child.gameObject);
                }
                // Every behaviour hears OnDisable and OnDestroy before the components are removed.
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour && !c.destroyed)
                    {
                        EndBehaviour((MonoBehaviour)c);
                    }
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is Transform))
                    {
                        c.destroyed = true;
                        go.components.Remove(c);
                    }
                }
                go.transform.destroyed = true;
                go.destroyed = true;
                go.transform.AttachTo(null);
                objects.Remove(go);
            }
            else if (component != null && !(component is Transform))
            {
                if (component is MonoBehaviour)
                {
                    EndBehaviour((MonoBehaviour)component);
                }
                component.destroyed = true;
                component.go.components.Remove(component);
            }
            else if (component == null)
            {
                target.destroyed = true;
            }
        }

        private static void EndBehaviour(MonoBehaviour b)
        {
            if (b.onEnableCalled)
            {
                b.onEnableCalled = false;
                Messages.Call(b, "OnDisable");
            }
            if (b.awakened)
            {
                Messages.Call(b, "OnDestroy");
            }
            StopCoroutines(b, null);
            CancelInvoke(b, null);
        }

        // ---- scenes and the application ----

        internal static AsyncOperation RequestLevel(string name, bool additive)
        {
            pendingLevel = name;
            pendingAdditive = additive;
            pendingOperation = new AsyncOperation();
            return pendingOperation;
        }

        private static void LoadPendingLevel()
        {
            string name = pendingLevel;
            AsyncOperation operation = pendingOperation;
            pendingLevel = null;
            if (!pendingAdditive)
            {
                foreach (GameObject go in LiveObjects())
                {
                    if (go.transform.parent == null && !go.keptOnLoad)
                    {
                        DestroyNow(go);
                    }
                }
            }
            if (!levels.Contains(name))
            {
                levels.Add(name);
            }
            // Level indices here follow the order in which levels are first loaded, starting at 0
            // (a first load of "Menu" gives 0, a later first load of "Race" gives 1), and this
            // number is passed to OnLevelWasLoaded; Unity takes the index from the build settings
            // instead.
            int index = levels.IndexOf(name);
            Application.SetLevel(name, index);
            Time.timeSinceLevelLoad = 0f;
            Debug.Log("Loaded level " + name);
            Action build;
            if (SceneBuilders.TryGetValue(name, out build))
            {
                build();
            }
            foreach (MonoBehaviour b in Running())
            {
                Messages.Call(b, "OnLevelWasLoaded", index, true);
            }
            operation.isDone = true;
        }

        internal static void Quit()
        {
            foreach (MonoBehaviour b in Running())
            {
                Messages.Call(b, "OnApplicationQuit");
            }
            QuitRequested = true;
        }

        // The phone pauses or resumes the game.
        public static void ApplicationPause(bool paused)
        {
            foreach (MonoBehaviour b in Running())
            {
                Messages.Call(b, "OnApplicationPause", paused, true);
            }
        }
    }
}
