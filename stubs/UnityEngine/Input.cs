// Stand-in for Unity's legacy UnityEngine.Input (with Touch); not Unity API: SetKey, SetMouseButton, SetMousePosition, SetTouches let tests and the player set the state.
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
        public static bool mousePresent { get; set; } = true;
        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index) => touches[index];

        public static bool GetKey(KeyCode key) => keysDown.ContainsKey(key);
        public static bool GetKeyUp(KeyCode key) => keysUp.TryGetValue(key, out int frame) && frame == Time.frameCount;

        public static bool GetMouseButton(int button) => buttonsDown.ContainsKey(button);
        public static bool GetMouseButtonDown(int button) => buttonsDown.TryGetValue(button, out int frame) && frame == Time.frameCount;

        /// <summary>Presses or releases a key; GetKeyUp reports a release during the current frame.</summary>
        public static void SetKey(KeyCode key, bool pressed) => Set(keysDown, keysUp, key, pressed);

        /// <summary>Presses or releases a mouse button (0 left, 1 right, 2 middle).</summary>
        public static void SetMouseButton(int button, bool pressed) => Set(buttonsDown, buttonsUp, button, pressed);

        public static void SetMousePosition(Vector3 position) => mousePosition = position;

        public static void SetTouches(params Touch[] current) => touches = current ?? new Touch[0];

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

        private static void Set<T>(Dictionary<T, int> down, Dictionary<T, int> up, T key, bool pressed)
        {
            if (pressed && !down.ContainsKey(key))
            {
                down[key] = Time.frameCount;
                up.Remove(key);
            }
            else if (!pressed && down.Remove(key))
            {
                up[key] = Time.frameCount;
            }
        }
    }
}
