// Stand-in for UnityEngine.CanvasRenderer: the colour, alpha and material a UI graphic is drawn with; nothing is drawn.
namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
        Color color = Color.white;
        Material material;
        Texture texture;

        public Color GetColor() => color;
        public void SetColor(Color value) => color = value;
        public float GetAlpha() => color.a;
        public void SetAlpha(float alpha) => color.a = alpha;
        public Material GetMaterial() => material;
        public void SetMaterial(Material value, Texture texture)
        {
            material = value;
            this.texture = texture;
        }
    }
}
