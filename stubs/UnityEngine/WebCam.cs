// Stand-in for UnityEngine.WebCamDevice and WebCamTexture: this machine has no webcam, so the
// device list is empty and a webcam texture never starts playing.
namespace UnityEngine
{
    public struct WebCamDevice
    {
        string deviceName;

        public string name => deviceName;
    }

    public sealed class WebCamTexture : Texture
    {
        public WebCamTexture() { }

        public override int width => 16;
        public override int height => 16;

        public static WebCamDevice[] devices => new WebCamDevice[0];

        public bool isPlaying { get; private set; }

        public void Play()
        {
            if (devices.Length == 0)
            {
                Debug.LogError("WebCamTexture: could not start the webcam, no webcam device was found.");
                return;
            }
            isPlaying = true;
        }

        public void Stop() => isPlaying = false;
    }
}
