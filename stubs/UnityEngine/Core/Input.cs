// Stands in for UnityEngine.Input: keys, mouse and touches. There is no device: a test or the
// player sets a key with Input.SetKey (stand-in only), which takes effect at the next frame, so
// GetKeyDown/GetKeyUp hold for exactly that one frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Tab = 9, Return = 13, Escape = 27, Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Mouse0 = 323
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Up = new HashSet<KeyCode>();
        private static readonly Dictionary<KeyCode, bool> Pending = new Dictionary<KeyCode, bool>();

        /// <summary>Stand-in only: presses (true) or releases (false) a key from the next frame on.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            lock (Pending) Pending[key] = down;
        }

        internal static void NextFrame()
        {
            Down.Clear();
            Up.Clear();
            lock (Pending)
            {
                foreach (var pair in Pending)
                {
                    if (pair.Value && Held.Add(pair.Key)) Down.Add(pair.Key);
                    if (!pair.Value && Held.Remove(pair.Key)) Up.Add(pair.Key);
                }
                Pending.Clear();
            }
        }

        internal static void ResetState()
        {
            Held.Clear();
            Down.Clear();
            Up.Clear();
            lock (Pending) Pending.Clear();
            mousePosition = Vector3.zero;
            mouseScrollDelta = Vector2.zero;
            touches = new Touch[0];
        }

        public static bool GetKey(KeyCode key) => Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => Up.Contains(key);
        public static bool GetKeyDown(string name) => GetKeyDown(ToKeyCode(name));
        public static bool GetKeyUp(string name) => GetKeyUp(ToKeyCode(name));

        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        /// <summary>Settable by a test or the player, standing in for the pointer.</summary>
        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];

        // The engine's key names that the code uses: "a".."z" and "space".
        private static KeyCode ToKeyCode(string name)
        {
            name = name.ToLowerInvariant();
            if (name.Length == 1 && char.IsLetter(name[0])) return (KeyCode)name[0];
            if (name == "space") return KeyCode.Space;
            throw new ArgumentException($"Input Key named: {name} is unknown");
        }
    }
}
