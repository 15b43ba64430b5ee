// Stand-in for UnityEngine.CanvasRenderer: the colour and material a UI graphic is drawn with; nothing is drawn.
namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
        Color color = Color.white;
        Material material;
        Texture texture;

        public Color GetColor() => color;
        public void SetColor(Color value) => color = value;
        public void SetMaterial(Material value, Texture texture)
        {
            material = value;
            this.texture = texture;
        }
    }
}
