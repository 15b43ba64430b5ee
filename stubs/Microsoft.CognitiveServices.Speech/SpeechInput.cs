// Stand-in for the microphone: what the player says reaches every running recognizer (Azure and Windows dictation).
using System;
using System.Collections.Generic;

namespace Microsoft.CognitiveServices.Speech
{
    public static class SpeechInput
    {
        static readonly List<Action<string>> listeners = new List<Action<string>>();

        // Windows' online speech recognition privacy setting; while it is off, dictation fails to start.
        public static bool PrivacyPolicyAccepted { get; set; } = true;

        // The words go to each listening recognizer, which raises its events on the calling thread
        // (Azure recognizers) or on the engine's next frame (dictation).
        public static void Say(string words)
        {
            Action<string>[] now;
            lock (listeners) now = listeners.ToArray();
            foreach (Action<string> hear in now) hear(words ?? "");
        }

        internal static void Listen(Action<string> hear)
        {
            lock (listeners) if (!listeners.Contains(hear)) listeners.Add(hear);
        }

        internal static void StopListening(Action<string> hear)
        {
            lock (listeners) listeners.Remove(hear);
        }
    }
}
