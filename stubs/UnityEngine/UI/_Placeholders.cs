// Placeholder for UnityEngine.Sprite until the graphics stand-ins come in (the merge drops this file).
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
        public Rect rect { get; set; }
    }
}
