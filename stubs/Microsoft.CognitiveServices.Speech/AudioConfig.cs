// Stand-in for Microsoft.CognitiveServices.Speech.Audio.AudioConfig: the synthesizer is given none; there is no device.
namespace Microsoft.CognitiveServices.Speech.Audio
{
    public sealed class AudioConfig { }
}
