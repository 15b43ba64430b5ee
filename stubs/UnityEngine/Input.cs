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
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
        static float scroll;

        public static Vector3 mousePosition { get; private set; }
        public static Vector2 mouseScrollDelta => new Vector2(0f, scroll);
        public static bool anyKey => held.Count > 0 || Array.IndexOf(mouseHeld, true) >= 0;
        public static bool anyKeyDown => down.Count > 0 || Array.IndexOf(mouseDown, true) >= 0;

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetKey(string name) => GetKey(Parse(name));
        public static bool GetKeyDown(string name) => GetKeyDown(Parse(name));
        public static bool GetKeyUp(string name) => GetKeyUp(Parse(name));
        public static bool GetMouseButton(int button) => mouseHeld[button];
        public static bool GetMouseButtonDown(int button) => mouseDown[button];
        public static bool GetMouseButtonUp(int button) => mouseUp[button];


        static KeyCode Parse(string name) => (KeyCode)Enum.Parse(typeof(KeyCode), name, true);

        /// <summary>Presses the keys for the next frame: down and held during it, up in the frame after.</summary>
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
            up.Clear();
            foreach (KeyCode k in held) up.Add(k);
            held.Clear();
            down.Clear();
            for (int i = 0; i < 3; i++)
            {
                mouseUp[i] = mouseHeld[i];
                mouseHeld[i] = mouseDown[i] = false;
            }
            scroll = 0f;
        }

        internal static void Reset()
        {
            EndFrame();
            up.Clear();
            Array.Clear(mouseUp, 0, 3);
            mousePosition = Vector3.zero;
        }
    }
}
