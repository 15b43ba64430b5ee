/*
 * Redirects standard output, standard error and Trace output into the Unity console before the
 * first scene loads. Console writes go through a line-buffering writer that logs one Unity entry
 * per completed line, at Log level for stdout and Error level for stderr. Trace messages are
 * logged as they arrive. If setup throws, a warning containing the exception is logged instead.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using UnityEngine;

public static class ConsoleToUnity
{
    // Runs automatically BEFORE any scene loads / MonoBehaviours execute
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void Init()
    {
        try
        {
            // Hook stdout/stderr
            Console.SetOut(new UnityLogTextWriter(LogType.Log));
            Console.SetError(new UnityLogTextWriter(LogType.Error));

            // Hook System.Diagnostics.Trace/Debug (on .NET, Debug writes to Trace.Listeners)
            Trace.Listeners.Clear();
            // Clearing first removes the default listener, so Trace output reaches Unity only
            // through this listener.
            Trace.Listeners.Add(new UnityTraceListener());

            UnityEngine.Debug.Log("[ConsoleToUnity] Console/Trace redirected to Unity Console.");
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogWarning(string.Format("[ConsoleToUnity] Failed to redirect console: {0}", e));
        }
    }

    // Converts Console.WriteLine(...) -> Unity Console (buffers until newline)
    private sealed class UnityLogTextWriter : TextWriter
    {
        /// <summary>
        /// Chooses which Unity log call Emit uses for this writer.
        /// </summary>
        private readonly LogType _type;
        private readonly StringBuilder _line = new StringBuilder();
        /// <summary>
        /// One lock per writer stops characters written from different threads from mixing inside
        /// the shared _line buffer.
        /// </summary>
        private readonly object _lock = new object();

        public UnityLogTextWriter(LogType type)
        {
            _type = type;
        }

        public override Encoding Encoding => Encoding.UTF8;

        public override void Write(char value)
        {
            lock (_lock)
            {
                // A newline ends the buffered line, and an empty line is dropped rather than
                // logged. Carriage returns are discarded, so "\r\n" counts as a single break.
                if (value == '\n')
                {
                    if (_line.Length > 0)
                        Emit(_line.ToString());
                    _line.Length = 0;
                }
                else if (value != '\r')
                {
                    _line.Append(value);
                }
            }
        }

        public override void Write(string value)
        {
            if (value == null) return;

            lock (_lock)
            {
                // This uses the same splitting as Write(char), but under one lock for the whole
                // string. For example, "a\nb" logs "a" and leaves "b" buffered until the next
                // newline.
                for (int i = 0; i < value.Length; i++)
                {
                    char c = value[i];
                    if (c == '\n')
                    {
                        if (_line.Length > 0)
                            Emit(_line.ToString());
                        _line.Length = 0;
                    }
                    else if (c != '\r')
                    {
                        _line.Append(c);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the newline path in Write, this always emits, even an empty line, and puts in
        /// front any text still buffered from earlier Write calls.
        /// </summary>
        public override void WriteLine(string value)
        {
            lock (_lock)
            {
                if (!string.IsNullOrEmpty(value))
                    _line.Append(value);

                Emit(_line.ToString());
                _line.Length = 0;
            }
        }

        /// <summary>
        /// Error, Exception and Assert go to LogError, Warning goes to LogWarning, and every other
        /// type goes to Log.
        /// </summary>
        private void Emit(string msg)
        {
            switch (_type)
            {
                case LogType.Error:
                case LogType.Exception:
                case LogType.Assert:
                    UnityEngine.Debug.LogError(msg);
                    break;
                case LogType.Warning:
                    UnityEngine.Debug.LogWarning(msg);
                    break;
                default:
                    UnityEngine.Debug.Log(msg);
                    break;
            }
        }
    }

    // Converts Trace.WriteLine / Debug.WriteLine -> Unity Console
    private sealed class UnityTraceListener : TraceListener
    {
        /// <summary>
        /// Each Write call becomes its own log entry, so consecutive Trace.Write calls are not
        /// joined into one line.
        /// </summary>
        public override void Write(string message) => UnityEngine.Debug.Log(message);
        public override void WriteLine(string message) => UnityEngine.Debug.Log(message);

        /// <summary>
        /// Failed assertions are logged as errors with both message parts.
        /// </summary>
        public override void Fail(string message, string detailMessage)
            => UnityEngine.Debug.LogError("TRACE FAIL: " + message + " " + detailMessage);
    }
}
