// Stand-in for UnityEngine.Windows.Speech.DictationRecognizer (Windows dictation): it hears the words given to SpeechInput.Say and raises its events on the engine's main thread, a frame later; while SpeechInput.PrivacyPolicyAccepted is off, Start fails with the privacy policy error.
using System;
using System.Collections.Concurrent;
using Microsoft.CognitiveServices.Speech;

namespace UnityEngine.Windows.Speech
{
    public enum SpeechSystemStatus { Stopped, Running, Failed }

    public enum ConfidenceLevel { High, Medium, Low, Rejected }

    public enum DictationCompletionCause
    {
        Complete, AudioQualityFailure, Canceled, TimeoutExceeded, PauseLimitExceeded, NetworkFailure, MicrophoneUnavailable, UnknownError,
    }

    // The silence timeouts count in the engine's unscaled time (Time.realtimeSinceStartup), checked each frame.
    public sealed class DictationRecognizer : IDisposable
    {
        public delegate void DictationHypothesisDelegate(string text);
        public delegate void DictationResultDelegate(string text, ConfidenceLevel confidence);
        public delegate void DictationCompletedDelegate(DictationCompletionCause cause);
        public delegate void DictationErrorHandler(string error, int hresult);

        public event DictationHypothesisDelegate DictationHypothesis;
        public event DictationResultDelegate DictationResult;
        public event DictationCompletedDelegate DictationComplete;
        public event DictationErrorHandler DictationError;

        readonly ConcurrentQueue<string> heard = new ConcurrentQueue<string>();
        readonly Action<string> hear;
        float startedAt, lastHeardAt;
        int session;
        bool disposed;

        public float AutoSilenceTimeoutSeconds { get; set; } = 20f;
        public float InitialSilenceTimeoutSeconds { get; set; } = 5f;
        public SpeechSystemStatus Status { get; private set; } = SpeechSystemStatus.Stopped;

        public DictationRecognizer() { hear = heard.Enqueue; }

        public void Start()
        {
            if (disposed || Status == SpeechSystemStatus.Running) return;
            if (!SpeechInput.PrivacyPolicyAccepted)
            {
                Status = SpeechSystemStatus.Failed;
                FramePump.Until(() =>
                {
                    DictationError?.Invoke("Speech privacy policy was not accepted prior to attempting a speech recognition.", unchecked((int)0x80045509));
                    return true;
                });
                return;
            }
            Status = SpeechSystemStatus.Running;
            startedAt = Time.realtimeSinceStartup;
            lastHeardAt = -1f;
            heard.Clear();
            SpeechInput.Listen(hear);
            int current = ++session;
            FramePump.Until(() => current != session || Status != SpeechSystemStatus.Running || Tick());
        }

        public void Stop()
        {
            if (Status != SpeechSystemStatus.Running) return;
            End();
            DictationComplete?.Invoke(DictationCompletionCause.Complete);
        }

        public void Dispose()
        {
            if (Status == SpeechSystemStatus.Running) End();
            disposed = true;
        }

        void End()
        {
            Status = SpeechSystemStatus.Stopped;
            SpeechInput.StopListening(hear);
        }

        // Hypotheses for the growing prefixes of each sentence heard, then its result; true once the session has ended.
        bool Tick()
        {
            float now = Time.realtimeSinceStartup;
            while (heard.TryDequeue(out string words))
            {
                string[] w = words.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (w.Length == 0) continue;
                lastHeardAt = now;
                for (int i = 1; i <= w.Length; i++) DictationHypothesis?.Invoke(string.Join(" ", w, 0, i));
                if (Status != SpeechSystemStatus.Running) return true;
                // Every result in this stub carries ConfidenceLevel.High, whatever was said.
                // Windows dictation in Unity reports the recognizer's actual confidence for each
                // phrase.
                DictationResult?.Invoke(string.Join(" ", w), ConfidenceLevel.High);
                if (Status != SpeechSystemStatus.Running) return true;
            }
            bool timedOut = lastHeardAt < 0f
                ? now - startedAt >= InitialSilenceTimeoutSeconds
                : now - lastHeardAt >= AutoSilenceTimeoutSeconds;
            if (!timedOut) return false;
            End();
            DictationComplete?.Invoke(DictationCompletionCause.TimeoutExceeded);
            return true;
        }
    }
}
