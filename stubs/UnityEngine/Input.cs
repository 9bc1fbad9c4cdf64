// Stand-in for the Unity engine's input: Input holds the keys, buttons, axes, touches and sensors that a host or test sets (none by default).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Home = 278,
        Menu = 319
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public enum DeviceOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        FaceUp = 5,
        FaceDown = 6
    }

    public struct Touch
    {
        public Vector2 position { get; set; }

        public TouchPhase phase { get; set; }
    }

    // The Set* methods, EndFrame and Reset are the stand-in's own. A press counts as "Down" from
    // when it is set until the end of the frame that follows (EndFrame, which HostLoop calls),
    // even if it is released before then.
    public static class Input
    {
        private static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static readonly HashSet<string> buttons = new HashSet<string>();
        private static readonly HashSet<string> buttonsDown = new HashSet<string>();
        private static readonly HashSet<int> mouseButtons = new HashSet<int>();
        private static readonly HashSet<int> mouseButtonsDown = new HashSet<int>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly List<Touch> touches = new List<Touch>();

        public static Vector3 mousePosition { get; private set; }

        public static Vector3 acceleration { get; private set; }

        public static DeviceOrientation deviceOrientation { get; private set; }

        public static bool multiTouchEnabled { get; set; } = true;

        public static int touchCount
        {
            get { return touches.Count; }
        }

        public static bool GetKey(KeyCode key)
        {
            return keys.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        public static float GetAxis(string axisName)
        {
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static bool GetButton(string buttonName)
        {
            return buttons.Contains(buttonName);
        }

        public static bool GetButtonDown(string buttonName)
        {
            return buttonsDown.Contains(buttonName);
        }

        public static bool GetMouseButton(int button)
        {
            return mouseButtons.Contains(button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return mouseButtonsDown.Contains(button);
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        public static void SetKey(KeyCode key, bool pressed)
        {
            Press(keys, keysDown, key, pressed);
        }

        public static void SetButton(string buttonName, bool pressed)
        {
            Press(buttons, buttonsDown, buttonName, pressed);
        }

        public static void SetMouseButton(int button, bool pressed)
        {
            Press(mouseButtons, mouseButtonsDown, button, pressed);
        }

        public static void SetMousePosition(Vector3 position)
        {
            mousePosition = position;
        }

        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        // The fingers on the screen now. After each frame a Began or Moved touch becomes
        // Stationary and an Ended or Canceled one is lifted.
        public static void SetTouches(params Touch[] current)
        {
            touches.Clear();
            touches.AddRange(current);
        }

        public static void SetAcceleration(Vector3 value)
        {
            acceleration = value;
        }

        public static void SetDeviceOrientation(DeviceOrientation orientation)
        {
            deviceOrientation = orientation;
        }

        // End of a frame: the presses of this frame are no longer "Down", touches move on, and
        // GUI.changed is cleared for the next OnGUI.
        public static void EndFrame()
        {
            keysDown.Clear();
            buttonsDown.Clear();
            mouseButtonsDown.Clear();
            touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < touches.Count; i++)
            {
                Touch t = touches[i];
                t.phase = TouchPhase.Stationary;
                touches[i] = t;
            }
            GUI.changed = false;
        }

        // Back to no input at all: also drops the GUI answers and the on-screen keyboard that a
        // host or test had set.
        public static void Reset()
        {
            keys.Clear();
            keysDown.Clear();
            buttons.Clear();
            buttonsDown.Clear();
            mouseButtons.Clear();
            mouseButtonsDown.Clear();
            axes.Clear();
            touches.Clear();
            mousePosition = Vector3.zero;
            acceleration = Vector3.zero;
            deviceOrientation = DeviceOrientation.Unknown;
            multiTouchEnabled = true;
            GUI.ClearAnswers();
            TouchScreenKeyboard.Close();
        }

        private static void Press<T>(HashSet<T> held, HashSet<T> down, T key, bool pressed)
        {
            if (pressed)
            {
                if (held.Add(key))
                {
                    down.Add(key);
                }
            }
            else
            {
                held.Remove(key);
            }
        }
    }
}
