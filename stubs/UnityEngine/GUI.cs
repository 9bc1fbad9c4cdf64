// Stand-in for the Unity engine's immediate GUI: GUI, GUILayout, GUIStyle and Gizmos. Nothing is drawn; controls answer what a host or test set as the user's input.
using System.Collections.Generic;

namespace UnityEngine
{
    // Click, SetSlider and SetTextField are the stand-in's own: each sets the user's input for
    // the next control that matches it, which answers it once. Without one nothing is clicked
    // and every value comes back unchanged.
    public static class GUI
    {
        private static readonly List<string> clicks = new List<string>();
        private static readonly List<KeyValuePair<Rect, float>> sliders = new List<KeyValuePair<Rect, float>>();
        private static readonly Dictionary<string, string> textFields = new Dictionary<string, string>();
        internal static string lastLabel = "";

        public static bool changed { get; set; }

        public static bool Button(Rect position, string text)
        {
            return Clicked(text);
        }

        public static void Label(Rect position, string text)
        {
        }

        public static bool Toggle(Rect position, bool value, string text)
        {
            return Toggled(value, text);
        }

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
        {
            for (int i = 0; i < sliders.Count; i++)
            {
                Rect r = sliders[i].Key;
                if (r.x == position.x && r.y == position.y && r.width == position.width && r.height == position.height)
                {
                    float set = sliders[i].Value;
                    sliders.RemoveAt(i);
                    float min = System.Math.Min(leftValue, rightValue);
                    float max = System.Math.Max(leftValue, rightValue);
                    set = System.Math.Min(System.Math.Max(set, min), max);
                    changed |= set != value;
                    return set;
                }
            }
            return value;
        }

        // The user taps the button, toggle or selection-grid cell showing this text.
        public static void Click(string text)
        {
            clicks.Add(text);
        }

        // The user drags the horizontal slider drawn at this position to this value.
        public static void SetSlider(Rect position, float value)
        {
            sliders.Add(new KeyValuePair<Rect, float>(position, value));
        }

        // The user types this text into the GUILayout text field that follows the
        // GUILayout.Label showing label.
        public static void SetTextField(string label, string value)
        {
            textFields[label] = value;
        }

        internal static void ClearAnswers()
        {
            clicks.Clear();
            sliders.Clear();
            textFields.Clear();
            lastLabel = "";
            changed = false;
        }

        internal static bool TakeClick(string text)
        {
            return clicks.Remove(text);
        }

        // A clicked button reports a change, as the engine's does.
        internal static bool Clicked(string text)
        {
            bool clicked = TakeClick(text);
            changed |= clicked;
            return clicked;
        }

        internal static bool Toggled(bool value, string text)
        {
            if (TakeClick(text))
            {
                changed = true;
                return !value;
            }
            return value;
        }

        internal static string TakeText(string text)
        {
            string typed;
            if (textFields.TryGetValue(lastLabel, out typed))
            {
                textFields.Remove(lastLabel);
                changed |= typed != text;
                return typed;
            }
            return text;
        }
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        public static void BeginHorizontal()
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void BeginVertical()
        {
        }

        public static void EndVertical()
        {
        }

        public static void Space(float pixels)
        {
        }

        public static void Label(string text)
        {
            GUI.lastLabel = text;
        }

        public static bool Button(string text)
        {
            return GUI.Clicked(text);
        }

        public static bool Toggle(bool value, string text)
        {
            return GUI.Toggled(value, text);
        }

        public static string TextField(string text)
        {
            return GUI.TakeText(text);
        }

        public static int SelectionGrid(int selected, string[] texts, int xCount, GUIStyle style)
        {
            for (int i = 0; i < texts.Length; i++)
            {
                if (GUI.TakeClick(texts[i]))
                {
                    GUI.changed |= i != selected;
                    return i;
                }
            }
            return selected;
        }
    }

    public class GUIStyle
    {
        public string name { get; set; }

        public static implicit operator GUIStyle(string str)
        {
            return new GUIStyle { name = str };
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}
