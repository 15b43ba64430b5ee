// Stand-in for TMPro.TMP_InputField: the input field stand-in with a TextMeshPro label.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : InputFieldBase<TMP_Text> { }
}
