// Stand-in for Unity's legacy UnityEngine.Input (with Touch): keys, buttons and touches read from a state that Reset clears.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        private static readonly Dictionary<KeyCode, int> keysDown = new Dictionary<KeyCode, int>();
        private static readonly Dictionary<KeyCode, int> keysUp = new Dictionary<KeyCode, int>();
        private static readonly Dictionary<int, int> buttonsDown = new Dictionary<int, int>();
        private static readonly Dictionary<int, int> buttonsUp = new Dictionary<int, int>();
        private static Touch[] touches = new Touch[0];

        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Settable here and set back to true by Reset, unlike Unity, where mousePresent is
        /// read-only.
        /// </summary>
        public static bool mousePresent { get; set; } = true;
        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index) => touches[index];

        public static bool GetKey(KeyCode key) => keysDown.ContainsKey(key);
        public static bool GetKeyUp(KeyCode key) => keysUp.TryGetValue(key, out int frame) && frame == Time.frameCount;

        public static bool GetMouseButton(int button) => buttonsDown.ContainsKey(button);
        public static bool GetMouseButtonDown(int button) => buttonsDown.TryGetValue(button, out int frame) && frame == Time.frameCount;

        internal static void Reset()
        {
            keysDown.Clear();
            keysUp.Clear();
            buttonsDown.Clear();
            buttonsUp.Clear();
            touches = new Touch[0];
            mousePosition = Vector3.zero;
            mousePresent = true;
        }
    }
}
