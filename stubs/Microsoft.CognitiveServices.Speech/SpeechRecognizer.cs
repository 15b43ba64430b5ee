// Stand-in for the Azure speech recognizer: while it runs it hears the words given to SpeechInput.Say (partial results for growing prefixes, then the sentence); no microphone, no network.
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.CognitiveServices.Speech
{
    public sealed class SpeechRecognizer : IDisposable
    {
        readonly bool refused;
        readonly Action<string> hear;
        bool continuous;

        public event EventHandler<SpeechRecognitionEventArgs> Recognizing;
        public event EventHandler<SpeechRecognitionEventArgs> Recognized;

        public SpeechRecognizer(SpeechConfig speechConfig)
        {
            if (speechConfig == null) throw new ArgumentNullException(nameof(speechConfig));
            refused = speechConfig.Refusal != null;
            hear = Hear;
        }

        // Without a key the service refuses the session: nothing is heard.
        public Task StartContinuousRecognitionAsync()
        {
            if (!continuous && !refused)
            {
                continuous = true;
                SpeechInput.Listen(hear);
            }
            return Task.CompletedTask;
        }

        public Task StopContinuousRecognitionAsync()
        {
            continuous = false;
            SpeechInput.StopListening(hear);
            return Task.CompletedTask;
        }

        public void Dispose() => StopContinuousRecognitionAsync();

        void Hear(string words)
        {
            string[] w = words.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 1; i <= w.Length; i++)
                Raise(Recognizing, new SpeechRecognitionEventArgs(
                    new SpeechRecognitionResult(ResultReason.RecognizingSpeech, string.Join(" ", w.Take(i)))));
            var result = w.Length == 0
                ? new SpeechRecognitionResult(ResultReason.NoMatch, "")
                : new SpeechRecognitionResult(ResultReason.RecognizedSpeech, string.Join(" ", w));
            Raise(Recognized, new SpeechRecognitionEventArgs(result));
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
        internal SpeechRecognitionResult(ResultReason reason, string text)
        {
            Reason = reason;
            Text = text;
        }

        public ResultReason Reason { get; }
        public string Text { get; }
    }

    public class SpeechRecognitionEventArgs : EventArgs
    {
        internal SpeechRecognitionEventArgs(SpeechRecognitionResult result) { Result = result; }
        public SpeechRecognitionResult Result { get; }
    }
}
