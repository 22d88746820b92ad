// Part of the Unity engine stand-in: UnityEngine.Input, fed by the host (keys, axes, mouse, tilt; no touches), KeyCode, Touch.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<int> buttons = new HashSet<int>(), buttonsDown = new HashSet<int>(), buttonsUp = new HashSet<int>();

        public static Vector3 mousePosition { get; private set; }

        public static Vector3 acceleration { get; private set; }

        /// <summary>
        /// Always empty, since the host feeds no touches, whereas Unity fills it with the touches
        /// of the current frame.
        /// </summary>
        public static Touch[] touches { get; } = new Touch[0];

        /// <summary>Host hook: a key held or released; down/up show for the next frame.</summary>
        public static void SetKey(KeyCode key, bool isHeld)
        {
            if (isHeld ? held.Add(key) : held.Remove(key))
                (isHeld ? down : up).Add(key);
        }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

        public static float GetAxisRaw(string axisName)
        {
            // An axis that was never set gives 0 here, while Unity throws an ArgumentException for
            // an axis that is not set up in the input settings.
            axes.TryGetValue(axisName, out float value);
            return value;
        }

        public static void SetMouseButton(int button, bool isHeld)
        {
            if (isHeld ? buttons.Add(button) : buttons.Remove(button))
                (isHeld ? buttonsDown : buttonsUp).Add(button);
        }

        public static bool GetMouseButtonDown(int button) { return buttonsDown.Contains(button); }

        public static bool GetMouseButtonUp(int button) { return buttonsUp.Contains(button); }

        public static void SetMousePosition(Vector3 position) { mousePosition = position; }

        public static Touch GetTouch(int index) { return touches[index]; }

        public static void SetAcceleration(Vector3 value) { acceleration = value; }

        /// <summary>After each frame: the down/up flags clear.</summary>
        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            buttonsDown.Clear();
            buttonsUp.Clear();
        }

        internal static void Clear()
        {
            EndFrame();
            held.Clear();
            buttons.Clear();
            axes.Clear();
            mousePosition = acceleration = Vector3.zero;
        }
    }

    public struct Touch
    {
        public Vector2 position { get; }

        public TouchPhase phase { get; }
    }

    public enum TouchPhase
    {
        Began = 0,
        Ended = 3
    }

    public enum KeyCode
    {
        Backspace = 8,
        Escape = 27,
        Space = 32,
        D = 100,
        R = 114,
        F1 = 282
    }
}
