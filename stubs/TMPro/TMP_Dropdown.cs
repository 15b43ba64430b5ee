// Stand-in for TMPro.TMP_Dropdown: the dropdown stand-in with a TextMeshPro caption.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : DropdownBase<TMP_Text> { }
}
