// Stand-in for Microsoft.CognitiveServices.Speech.SpeechConfig: key, region, voice and output format; nothing is sent anywhere.
using System;

namespace Microsoft.CognitiveServices.Speech
{
    /// <summary>
    /// Only three raw PCM formats exist here, while the SDK's enum has many more, RIFF and
    /// compressed formats among them.
    /// </summary>
    public enum SpeechSynthesisOutputFormat { Raw16Khz16BitMonoPcm, Raw24Khz16BitMonoPcm, Raw48Khz16BitMonoPcm }

    public class SpeechConfig
    {
        internal string Key { get; private set; }
        internal string Region { get; private set; }
        internal int SampleRate { get; private set; } = 16000;

        public string SpeechSynthesisVoiceName { get; set; } = "";

        public static SpeechConfig FromSubscription(string subscriptionKey, string region) =>
            new SpeechConfig { Key = subscriptionKey?.Trim() ?? "", Region = region ?? "" };

        public void SetSpeechSynthesisOutputFormat(SpeechSynthesisOutputFormat format) =>
            SampleRate = format switch
            {
                SpeechSynthesisOutputFormat.Raw24Khz16BitMonoPcm => 24000,
                SpeechSynthesisOutputFormat.Raw48Khz16BitMonoPcm => 48000,
                _ => 16000,
            };

        // The service refuses a connection without a key at the WebSocket upgrade.
        internal string Refusal => Key.Length > 0 ? null
            : "Refused (401): no key for region " + Region + ".";
    }

    public enum ResultReason
    {
        NoMatch = 0, Canceled = 1, RecognizingSpeech = 2, RecognizedSpeech = 3,
        SynthesizingAudio = 8, SynthesizingAudioCompleted = 9, SynthesizingAudioStarted = 12,
    }

    public enum CancellationReason { Error = 1, EndOfStream = 2, CancelledByUser = 3 }

    public enum CancellationErrorCode
    {
        NoError = 0, AuthenticationFailure = 1, BadRequest = 2, TooManyRequests = 3, Forbidden = 4,
        ConnectionFailure = 5, ServiceTimeout = 6, ServiceError = 7, ServiceUnavailable = 8, RuntimeError = 9,
    }
}
