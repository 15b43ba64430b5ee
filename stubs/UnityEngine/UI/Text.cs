// Stand-in for UnityEngine.UI.Text: the string a label shows; nothing is drawn.
namespace UnityEngine.UI
{
    /// <summary>A graphic that shows a text: the label of an input field or a dropdown.</summary>
    internal interface ITextLabel
    {
        string text { set; }
    }

    public class Text : MaskableGraphic, ITextLabel
    {
        [SerializeField] protected string m_Text = "";

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }
    }
}
