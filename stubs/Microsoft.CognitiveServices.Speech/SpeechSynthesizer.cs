// Stand-in for the Azure speech synthesizer: 16-bit mono PCM, 60 ms per character of the text (a quiet tone per letter, silence between words); no voice engine, no network.
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.CognitiveServices.Speech.Audio;

namespace Microsoft.CognitiveServices.Speech
{
    public sealed class SpeechSynthesizer : IDisposable
    {
        readonly string voice, refusal;
        readonly int sampleRate;

        public event EventHandler<SpeechSynthesisEventArgs> SynthesisCanceled;

        // There is no speaker: the audio is only had through the result (AudioDataStream).
        public SpeechSynthesizer(SpeechConfig speechConfig, AudioConfig audioConfig)
        {
            if (speechConfig == null) throw new ArgumentNullException(nameof(speechConfig));
            voice = speechConfig.SpeechSynthesisVoiceName ?? "";
            sampleRate = speechConfig.SampleRate;
            refusal = speechConfig.Refusal;
        }

        // Returns when synthesis has started; the audio is then streamed through AudioDataStream.FromResult.
        public Task<SpeechSynthesisResult> StartSpeakingTextAsync(string text)
        {
            var result = new SpeechSynthesisResult(text ?? "", voice, sampleRate, refusal);
            if (refusal != null) SynthesisCanceled?.Invoke(this, new SpeechSynthesisEventArgs(result));
            return Task.FromResult(result);
        }

        public void Dispose() { }
    }

    public sealed class SpeechSynthesisResult : IDisposable
    {
        const short Amplitude = 1500;
        readonly string text;
        readonly int sampleRate, samplesPerChar, baseHz;

        internal readonly string errorDetails;
        internal long ByteLength => errorDetails == null ? 2L * samplesPerChar * text.Length : 0;

        internal SpeechSynthesisResult(string text, string voice, int sampleRate, string errorDetails)
        {
            this.text = text;
            this.sampleRate = sampleRate;
            this.errorDetails = errorDetails;
            samplesPerChar = sampleRate * 60 / 1000;
            baseHz = 110 + voice.Sum(c => c) % 90; // each voice its own pitch
        }

        // Writes 'count' bytes of the little-endian PCM from byte offset 'from'.
        internal void Fill(byte[] buffer, long from, int count)
        {
            for (int i = 0; i < count; i++)
            {
                long n = (from + i) / 2;
                char c = text[(int)(n / samplesPerChar)];
                short sample = char.IsLetterOrDigit(c)
                    ? (short)(Amplitude * Math.Sin(2 * Math.PI * (baseHz + char.ToLowerInvariant(c) % 32 * 12) * n / sampleRate))
                    : (short)0;
                buffer[i] = (from + i) % 2 == 0 ? (byte)(sample & 0xff) : (byte)((sample >> 8) & 0xff);
            }
        }

        public void Dispose() { }
    }

    public class SpeechSynthesisEventArgs : EventArgs
    {
        internal SpeechSynthesisEventArgs(SpeechSynthesisResult result) { Result = result; }
        public SpeechSynthesisResult Result { get; }
    }

    public class SpeechSynthesisCancellationDetails
    {
        public CancellationReason Reason { get; private set; }
        public CancellationErrorCode ErrorCode { get; private set; }
        public string ErrorDetails { get; private set; }

        public static SpeechSynthesisCancellationDetails FromResult(SpeechSynthesisResult result) =>
            result.errorDetails == null
                ? new SpeechSynthesisCancellationDetails { Reason = CancellationReason.CancelledByUser, ErrorCode = CancellationErrorCode.NoError, ErrorDetails = "" }
                : new SpeechSynthesisCancellationDetails { Reason = CancellationReason.Error, ErrorCode = CancellationErrorCode.AuthenticationFailure, ErrorDetails = result.errorDetails };
    }

    // Reads the result's audio from the start, as much as the buffer holds; 0 at the end.
    public sealed class AudioDataStream : IDisposable
    {
        readonly SpeechSynthesisResult result;
        long position;

        AudioDataStream(SpeechSynthesisResult result) { this.result = result; }

        public static AudioDataStream FromResult(SpeechSynthesisResult result) => new AudioDataStream(result);

        public uint ReadData(byte[] buffer)
        {
            lock (this)
            {
                int count = (int)Math.Min(buffer.Length, result.ByteLength - position);
                if (count <= 0) return 0;
                result.Fill(buffer, position, count);
                position += count;
                return (uint)count;
            }
        }

        public void Dispose() { }
    }
}
