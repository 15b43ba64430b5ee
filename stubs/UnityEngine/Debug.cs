// Stand-in for UnityEngine.Debug: writes the log to the process's standard output (not through
// Console.Out, which the app's ConsoleToUnity may redirect back here) and raises
// Application.logMessageReceived.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly TextWriter output = new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true };
        static readonly object gate = new object();

        static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            lock (gate)
            {
                output.WriteLine(type == LogType.Log ? text : type + ": " + text);
            }
            // Handlers always get an empty stack trace here, whereas Unity passes the call stack.
            Application.RaiseLog(text, type);
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
    }
}
