/*
 * Stand-in for the Unity engine's Input: keys, axes and the mouse come from the device state that
 * EngineHost's runner sets before each frame.
 */
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None, Space, C, X, LeftArrow, RightArrow, UpArrow, DownArrow, JoystickButton0, JoystickButton1, JoystickButton2 }

    public static class Input
    {
        /// <summary>What the device holds for the coming frames.</summary>
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static int mouseButton = -1;
        public static Vector3 mousePosition;
        static HashSet<KeyCode> now = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();

        internal static void NextFrame()
        {
            before = now;
            now = new HashSet<KeyCode>(held);
        }

        internal static void Release()
        {
            held.Clear();
            axes.Clear();
            mouseButton = -1;
        }

        public static bool GetKey(KeyCode key) { return now.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return now.Contains(key) && !before.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !now.Contains(key) && before.Contains(key); }
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0; }
        public static bool GetMouseButton(int button) { return button == mouseButton; }
    }
}
