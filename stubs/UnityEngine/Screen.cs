// Stand-in for UnityEngine.Screen, Display and Cursor: one window on one display, its size set
// by SetResolution (the player and the tests), nothing shown.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }


    public static class Screen
    {
        static int screenWidth = 1920, screenHeight = 1080;

        public static int width => screenWidth;
        public static int height => screenHeight;
        /// <summary>
        /// Settable in this stub, unlike Unity, where Screen.dpi is read-only.
        /// </summary>
        public static float dpi { get; set; } = 96f;
        public static bool fullScreen { get; set; } = true;
        public static Resolution currentResolution => new Resolution { width = screenWidth, height = screenHeight, refreshRate = 60 };
        public static Resolution[] resolutions => new[] { currentResolution };
        /// <summary>
        /// The new size applies at once here, unlike Unity, where the switch happens when the
        /// current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            screenWidth = width;
            screenHeight = height;
            fullScreen = fullscreen;
        }
    }

    public class Display
    {
        public static Display[] displays { get; } = { new Display() };
        public static Display main => displays[0];
        public int renderingWidth => Screen.width;
        public int renderingHeight => Screen.height;
        public int systemWidth => Screen.currentResolution.width;
        public int systemHeight => Screen.currentResolution.height;
        public bool active => true;
    }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }
}
