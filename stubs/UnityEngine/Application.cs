// Stand-in for UnityEngine.Application: the player's folders and product name (set by the player
// and the tests), the quit request that ends the frame loop, and the log hook.
using System;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public static string streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "player-data");
        public static string dataPath = AppContext.BaseDirectory;
        public static string productName = "Demo";
        public static string version = "1.0";
        public static bool isPlaying = true;
        public static bool isEditor => false;

        /// <summary>Set by Quit; the frame loop stops when it sees it.</summary>
        public static bool quitRequested;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            quitRequested = true;
        }

        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

        internal static void RaiseLog(string message, LogType type) => logMessageReceived?.Invoke(message, "", type);
    }
}
