// Stand-in for IMGUI (GUI, GUILayout, GUILayoutUtility, GUIUtility): controls record their labels and answer what the host queued.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class GUI
    {
        /// <summary>Stand-in hook: labels of the controls drawn in the last OnGUI pass.</summary>
        public static readonly List<string> drawn = new List<string>();

        static readonly List<string> clicks = new List<string>();
        static readonly List<(string label, string text)> texts = new List<(string, string)>();
        static readonly List<(string label, float value)> sliders = new List<(string, float)>();
        internal static int depth;
        internal static int controlID;

        public static Color color = Color.white;
        public static Color contentColor = Color.white;
        public static Color backgroundColor = Color.white;
        public static Matrix4x4 matrix = Matrix4x4.identity;

        /// <summary>Stand-in hook: the next Button or Toggle drawn with this label is clicked once.</summary>
        public static void QueueClick(string label)
        {
            clicks.Add(label);
        }

        /// <summary>Stand-in hook: the next TextField or TextArea drawn after a Label with this text,
        /// or holding this text, answers text once.</summary>
        public static void QueueText(string label, string text)
        {
            texts.Add((label, text));
        }

        /// <summary>Stand-in hook: the next slider drawn after a control with this label answers value once.</summary>
        public static void QueueSlider(string label, float value)
        {
            sliders.Add((label, value));
        }

        /// <summary>Stand-in hook: the engine calls this before the OnGUI pass of a frame.</summary>
        public static void BeginFrame()
        {
            drawn.Clear();
            color = contentColor = backgroundColor = Color.white;
            matrix = Matrix4x4.identity;
            Event.current = new Event();
            depth = 0;
            controlID = 0;
        }

        /// <summary>Stand-in hook: the engine calls this after the OnGUI pass of a frame.</summary>
        public static void EndFrame()
        {
            if (depth != 0)
                Debug.LogError("GUILayout: Begin and End calls are not balanced (" + depth + " left open)");
        }

        internal static void Draw(string label)
        {
            if (!string.IsNullOrEmpty(label))
                drawn.Add(label);
        }

        internal static bool Clicked(string label)
        {
            Draw(label);
            return clicks.Remove(label);
        }

        internal static string Text(string text)
        {
            string before = drawn.LastOrDefault();
            int i = texts.FindIndex(t => t.label == before || t.label == text);
            if (i >= 0)
            {
                text = texts[i].text;
                texts.RemoveAt(i);
            }
            Draw(text);
            return text;
        }

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
        {
            string before = drawn.LastOrDefault();
            int i = sliders.FindIndex(s => s.label == before);
            if (i >= 0)
            {
                value = Mathf.Clamp(sliders[i].value, leftValue, rightValue);
                sliders.RemoveAt(i);
            }
            return value;
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Draw(text);
        }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            // Answers true only when a click for this text was queued with QueueClick, and uses
            // that click up; Unity answers from real mouse input.
            return Clicked(text);
        }

        public static void Box(Rect position, string text)
        {
            Draw(text);
        }

        public static void Box(Rect position, string text, GUIStyle style)
        {
            Draw(text);
        }

        /// <summary>
        /// Draws nothing and adds no label to drawn, where Unity draws the texture into the rect.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image)
        {
        }
    }

    public sealed class GUILayoutOption
    {
    }

    public static class GUILayout
    {
        /// <summary>
        /// These option factories ignore their argument and return a bare option, where Unity's
        /// option carries the size for the layout pass.
        /// </summary>
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
        public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption(); }
        public static GUILayoutOption MaxHeight(float maxHeight) { return new GUILayoutOption(); }
        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
        public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(); }

        public static void BeginHorizontal(params GUILayoutOption[] options) { GUI.depth++; }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { GUI.depth++; }
        public static void EndHorizontal() { GUI.depth--; }
        public static void BeginVertical(params GUILayoutOption[] options) { GUI.depth++; }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { GUI.depth++; }
        public static void EndVertical() { GUI.depth--; }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            GUI.depth++;
            // Gives back the position unchanged, since no input scrolls here; Unity returns the
            // position moved by the user's scrolling.
            return scrollPosition;
        }

        public static void EndScrollView() { GUI.depth--; }

        public static void FlexibleSpace() { }
        public static void Space(float pixels) { }

        public static void Label(string text, params GUILayoutOption[] options) { GUI.Draw(text); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Draw(text); }
        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { GUI.Draw(content.text); }
        public static void Box(string text, params GUILayoutOption[] options) { GUI.Draw(text); }

        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Clicked(text); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Clicked(text); }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Clicked(text) ? !value : value; }
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Clicked(text) ? !value : value; }

        public static string TextField(string text, params GUILayoutOption[] options) { return GUI.Text(text); }
        public static string TextArea(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Text(text); }
    }

    /// <summary>There is no layout pass, so layout rects are the asked size at the origin.</summary>
    public static class GUILayoutUtility
    {
        public static Rect GetRect(float width, float height, params GUILayoutOption[] options)
        {
            return new Rect(0, 0, width, height);
        }

        public static Rect GetLastRect()
        {
            // Always an empty rect here, where Unity gives the rect of the last control the layout
            // placed.
            return new Rect();
        }
    }

    public static class GUIUtility
    {
        public static int GetControlID(FocusType focus, Rect position)
        {
            return ++GUI.controlID;
        }
    }
}
