// Stand-in for UnityEngine.GUIStyle (and GUIStyleState, TextAnchor): the style values an OnGUI method sets; nothing is drawn.
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public sealed class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public sealed class GUIStyle
    {
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }
}
