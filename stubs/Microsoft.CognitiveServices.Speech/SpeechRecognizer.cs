// Stand-in for the Azure speech recognizer: while it runs it hears the words given to SpeechInput.Say (partial results for growing prefixes, then the sentence); no microphone, no network.
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.CognitiveServices.Speech.Audio;

namespace Microsoft.CognitiveServices.Speech
{
    public sealed class SpeechRecognizer : IDisposable
    {
        readonly string refusal;
        readonly string sessionId = Guid.NewGuid().ToString("N");
        readonly Action<string> hear;
        bool continuous;
        TaskCompletionSource<SpeechRecognitionResult> once;

        public event EventHandler<SpeechRecognitionEventArgs> Recognizing;
        public event EventHandler<SpeechRecognitionEventArgs> Recognized;
        public event EventHandler<SpeechRecognitionCanceledEventArgs> Canceled;
        public event EventHandler<SessionEventArgs> SessionStarted;
        public event EventHandler<SessionEventArgs> SessionStopped;

        public SpeechRecognizer(SpeechConfig speechConfig)
        {
            if (speechConfig == null) throw new ArgumentNullException(nameof(speechConfig));
            refusal = speechConfig.Refusal;
            hear = Hear;
        }

        public SpeechRecognizer(SpeechConfig speechConfig, AudioConfig audioConfig) : this(speechConfig) { }

        public Task StartContinuousRecognitionAsync()
        {
            if (!continuous && Open()) continuous = true;
            return Task.CompletedTask;
        }

        public Task StopContinuousRecognitionAsync()
        {
            if (continuous)
            {
                continuous = false;
                if (once == null) Close(true);
            }
            return Task.CompletedTask;
        }

        // Completes with the next sentence said (or a refusal without a key).
        public Task<SpeechRecognitionResult> RecognizeOnceAsync()
        {
            if (once != null) return once.Task;
            if (!continuous && !Open())
                return Task.FromResult(new SpeechRecognitionResult(ResultReason.Canceled, "", refusal));
            once = new TaskCompletionSource<SpeechRecognitionResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            return once.Task;
        }

        public void Dispose()
        {
            continuous = false;
            once = null;
            Close(false);
        }

        // Starts a session; without a key the service refuses it.
        bool Open()
        {
            Raise(SessionStarted, new SessionEventArgs(sessionId));
            if (refusal != null)
            {
                var refused = new SpeechRecognitionResult(ResultReason.Canceled, "", refusal);
                Raise(Canceled, new SpeechRecognitionCanceledEventArgs(sessionId, refused));
                Raise(SessionStopped, new SessionEventArgs(sessionId));
                return false;
            }
            SpeechInput.Listen(hear);
            return true;
        }

        void Close(bool raise)
        {
            SpeechInput.StopListening(hear);
            if (raise) Raise(SessionStopped, new SessionEventArgs(sessionId));
        }

        void Hear(string words)
        {
            string[] w = words.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 1; i <= w.Length; i++)
                Raise(Recognizing, new SpeechRecognitionEventArgs(sessionId,
                    new SpeechRecognitionResult(ResultReason.RecognizingSpeech, string.Join(" ", w.Take(i)), null)));
            var result = w.Length == 0
                ? new SpeechRecognitionResult(ResultReason.NoMatch, "", null)
                : new SpeechRecognitionResult(ResultReason.RecognizedSpeech, string.Join(" ", w), null);
            Raise(Recognized, new SpeechRecognitionEventArgs(sessionId, result));
            TaskCompletionSource<SpeechRecognitionResult> pending = once;
            if (pending == null) return;
            once = null;
            if (!continuous) Close(true);
            pending.SetResult(result);
        }

        // Events come on the thread that says the words; a failing handler is logged, as the SDK's thread would not rethrow it.
        void Raise<T>(EventHandler<T> handler, T args)
        {
            if (handler == null) return;
            foreach (EventHandler<T> h in handler.GetInvocationList())
            {
                try { h(this, args); }
                catch (Exception e) { UnityEngine.Debug.LogException(e); }
            }
        }
    }

    public sealed class SpeechRecognitionResult
    {
        internal readonly string errorDetails;

        internal SpeechRecognitionResult(ResultReason reason, string text, string errorDetails)
        {
            Reason = reason;
            Text = text;
            this.errorDetails = errorDetails;
        }

        public string ResultId { get; } = Guid.NewGuid().ToString("N");
        public ResultReason Reason { get; }
        public string Text { get; }
    }

    public class SessionEventArgs : EventArgs
    {
        internal SessionEventArgs(string sessionId) { SessionId = sessionId; }
        public string SessionId { get; }
    }

    public class SpeechRecognitionEventArgs : SessionEventArgs
    {
        internal SpeechRecognitionEventArgs(string sessionId, SpeechRecognitionResult result) : base(sessionId) { Result = result; }
        public SpeechRecognitionResult Result { get; }
    }

    public sealed class SpeechRecognitionCanceledEventArgs : SpeechRecognitionEventArgs
    {
        internal SpeechRecognitionCanceledEventArgs(string sessionId, SpeechRecognitionResult result) : base(sessionId, result) { }
        public CancellationReason Reason => CancellationReason.Error;
        public CancellationErrorCode ErrorCode => CancellationErrorCode.AuthenticationFailure;
        public string ErrorDetails => Result.errorDetails;
    }

    public class CancellationDetails
    {
        public CancellationReason Reason { get; private set; }
        public CancellationErrorCode ErrorCode { get; private set; }
        public string ErrorDetails { get; private set; }

        public static CancellationDetails FromResult(SpeechRecognitionResult result) =>
            result.errorDetails == null
                ? new CancellationDetails { Reason = CancellationReason.CancelledByUser, ErrorCode = CancellationErrorCode.NoError, ErrorDetails = "" }
                : new CancellationDetails { Reason = CancellationReason.Error, ErrorCode = CancellationErrorCode.AuthenticationFailure, ErrorDetails = result.errorDetails };
    }
}
