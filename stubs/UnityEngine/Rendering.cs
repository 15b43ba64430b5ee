// Stand-in for UnityEngine's rendering objects: textures, materials and renderers hold their values;
// nothing is drawn.
namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture { }

    public class RenderTexture : Texture { }

    public class Shader : Object { }

    public class Material : Object
    {
        public Material(Shader shader) { }
    }

    public class MeshFilter : Component { }

    public class MeshRenderer : Component
    {
        public Material material { get; set; }
    }
}
