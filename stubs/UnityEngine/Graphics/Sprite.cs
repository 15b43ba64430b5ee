// Stand-in for UnityEngine.Sprite: a rectangle of a texture with its pivot (in pixels, as Unity reports it).
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        Sprite() : this(CreateBlank(), new Rect(0f, 0f, 2f, 2f), new Vector2(0.5f, 0.5f), 100f) { }

        Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            this.texture = texture;
            this.rect = rect;
            this.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            this.pixelsPerUnit = pixelsPerUnit;
        }

        static Texture2D CreateBlank() => (Texture2D)System.Activator.CreateInstance(typeof(Texture2D), true);

        public Texture2D texture { get; }
        public Rect rect { get; }
        public Vector2 pivot { get; }
        public float pixelsPerUnit { get; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null) throw new System.ArgumentNullException(nameof(texture));
            if (rect.xMin < 0f || rect.yMin < 0f || rect.xMax > texture.width || rect.yMax > texture.height)
                throw new System.ArgumentException("Could not create sprite: the rect lies outside the texture.");
            return new Sprite(texture, rect, pivot, pixelsPerUnit);
        }
    }
}
