// Stand-in for Microsoft.CognitiveServices.Speech.Audio.AudioConfig: names the device; there is none, words come from SpeechInput.Say.
using System;

namespace Microsoft.CognitiveServices.Speech.Audio
{
    public sealed class AudioConfig : IDisposable
    {
        AudioConfig() { }
        public static AudioConfig FromDefaultMicrophoneInput() => new AudioConfig();
        public static AudioConfig FromDefaultSpeakerOutput() => new AudioConfig();
        public void Dispose() { }
    }
}
