// Stand-in for UnityEngine.Input: key and mouse state per frame, set from outside by the player
// and the tests (Press, SetMousePosition, Click, Scroll) and cleared at the end of each frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3];
        static float scroll;

        public static Vector3 mousePosition { get; private set; }
        public static Vector2 mouseScrollDelta => new Vector2(0f, scroll);
        public static bool anyKey => held.Count > 0 || Array.IndexOf(mouseHeld, true) >= 0;
        public static bool anyKeyDown => down.Count > 0 || Array.IndexOf(mouseDown, true) >= 0;

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButtonDown(int button) => mouseDown[button];

        /// <summary>Presses the keys for the next frame: down and held during it.</summary>
        public static void Press(params KeyCode[] keys)
        {
            foreach (KeyCode k in keys)
            {
                down.Add(k);
                held.Add(k);
            }
        }

        public static void SetMousePosition(Vector3 position) => mousePosition = position;

        /// <summary>Clicks a mouse button in the next frame.</summary>
        public static void Click(int button = 0)
        {
            mouseDown[button] = mouseHeld[button] = true;
        }

        public static void Scroll(float amount) => scroll = amount;

        internal static void EndFrame()
        {
            held.Clear();
            down.Clear();
            for (int i = 0; i < 3; i++)
                mouseHeld[i] = mouseDown[i] = false;
            scroll = 0f;
        }

        internal static void Reset()
        {
            EndFrame();
            mousePosition = Vector3.zero;
        }
    }
}
