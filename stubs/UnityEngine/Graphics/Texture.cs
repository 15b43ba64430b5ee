// Stand-in for UnityEngine.Texture: the size and sampling settings shared by all textures.
namespace UnityEngine
{
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

    public enum FilterMode { Point, Bilinear, Trilinear }

    public abstract class Texture : Object
    {
        public abstract int width { get; }
        public abstract int height { get; }
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }
}
