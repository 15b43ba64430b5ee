// Stand-in for UnityEngine.WebCamDevice and WebCamTexture: the one webcam of this machine is the
// media capture library's simulated webcam; a webcam texture keeps its playing state only.
using Tobii.MediaCaptureClientLib;

namespace UnityEngine
{
    public struct WebCamDevice
    {
        string deviceName;

        internal WebCamDevice(string name) { deviceName = name; }

        public string name => deviceName;
    }

    public sealed class WebCamTexture : Texture
    {
        public WebCamTexture() { }

        public override int width => 16;
        public override int height => 16;

        public static WebCamDevice[] devices => new[] { new WebCamDevice(MediaCaptureClient.SimulatedWebcamName) };

        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;
    }
}
