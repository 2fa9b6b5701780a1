// Stand-in for the Unity engine's input (not the real one): axes, buttons, keys, mouse buttons and
// touches are what the host sets; a Down form is true only in the frame of the press.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { LeftControl, LeftShift, Space, U, R }

    public enum TouchPhase { Began }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public int fingerId { get; set; }
    }

    public static class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        // Held buttons, keys and mouse buttons, with the frame in which each went down.
        internal static readonly Dictionary<string, int> held = new Dictionary<string, int>();
        internal static Touch[] touches = new Touch[0];

        internal static void Set(string control, bool down)
        {
            if (!down) held.Remove(control);
            else if (!held.ContainsKey(control)) held[control] = Time.frameCount + 1;
        }

        private static bool Held(string control) => held.ContainsKey(control);
        private static bool Down(string control) => held.TryGetValue(control, out int frame) && frame == Time.frameCount;

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0;
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
        public static bool GetButton(string buttonName) => Held("button " + buttonName);
        public static bool GetButtonDown(string buttonName) => Down("button " + buttonName);
        public static bool GetKey(KeyCode key) => Held("key " + key);
        public static bool GetKeyDown(KeyCode key) => Down("key " + key);
        public static bool GetMouseButton(int button) => Held("mouse " + button);
        public static bool GetMouseButtonDown(int button) => Down("mouse " + button);
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
    }
}
