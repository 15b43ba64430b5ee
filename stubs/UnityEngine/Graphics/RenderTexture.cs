// Stand-in for UnityEngine.RenderTexture: a render target's size, depth buffer and format; nothing is rendered into it.
namespace UnityEngine
{
    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }

    public class RenderTexture : Texture
    {
        readonly int w, h;

        RenderTexture() : this(2, 2, 0) { }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            w = width;
            h = height;
            this.depth = depth;
            this.format = format;
        }

        public override int width => w;
        public override int height => h;
        public int depth { get; }
        public RenderTextureFormat format { get; }
    }
}
