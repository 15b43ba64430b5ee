// Stand-in for TMPro.TMP_Text and TextMeshProUGUI: the text a TextMesh Pro label shows; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic, UnityEngine.UI.ITextLabel
    {
        [SerializeField] protected string m_text = "";

        public virtual string text
        {
            get => m_text;
            set => m_text = value ?? "";
        }

        public void SetText(string sourceText) => text = sourceText;
    }

    public class TextMeshProUGUI : TMP_Text { }
}
