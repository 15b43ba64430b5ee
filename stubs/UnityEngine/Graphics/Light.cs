// Stand-in for UnityEngine.Light: keeps its color; nothing is lit.
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
        [SerializeField] Color m_Color = Color.white;

        public Color color { get => m_Color; set => m_Color = value; }
    }
}
