// Stand-in for IMGUI's styles, contents and events (GUIStyle, GUIContent, Event): kept values, nothing rendered.
namespace UnityEngine
{
    public enum TextAnchor
    {
        MiddleCenter = 4
    }

    public enum FontStyle
    {
        Bold = 1
    }

    public enum FocusType
    {
        Passive = 2
    }

    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
        MouseDrag = 3,
        Repaint = 7,
        Used = 12
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public FontStyle fontStyle;
        public float fixedWidth;
        public float fixedHeight;
        public bool wordWrap;
        public bool richText;
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyleState onNormal = new GUIStyleState();

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            alignment = other.alignment;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            fixedWidth = other.fixedWidth;
            fixedHeight = other.fixedHeight;
            wordWrap = other.wordWrap;
            richText = other.richText;
            normal.textColor = other.normal.textColor;
            onNormal.textColor = other.onNormal.textColor;
        }

        /// <summary>A style named in the skin ("button", "textarea"...); the stand-in skin has plain styles.</summary>
        public static implicit operator GUIStyle(string styleName)
        {
            return new GUIStyle();
        }
    }

    public class GUIContent
    {
        public string text;

        public GUIContent(string text, string tooltip)
        {
            this.text = text;
        }
    }

    /// <summary>The one event of each OnGUI pass: a Repaint, since the host queues clicks by label.</summary>
    public class Event
    {
        public static Event current { get; internal set; }

        public EventType type = EventType.Repaint;
        public Vector2 mousePosition;
        public Vector2 delta;

        public bool isMouse
        {
            get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseDrag; }
        }

        public void Use()
        {
            type = EventType.Used;
        }
    }
}
