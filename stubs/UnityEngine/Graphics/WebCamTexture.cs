// Stand-in for UnityEngine.WebCamTexture and WebCamDevice: no camera is attached here, so the texture
// only keeps its playing state and stays at Unity's 16x16 size before the first frame.
namespace UnityEngine
{
    public struct WebCamDevice
    {
        public string name { get; internal set; }
    }

    public class WebCamTexture : Texture
    {
        public override int width => 16;
        public override int height => 16;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
}
