/*
 * The visible part of an ImageSequenceButtonHandler button: the icon character, a highlight shown
 * while the button is looked at, and the button image, which takes the selected colour while the
 * button is selected and its own colour otherwise.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ButtonGraphicsHandler : MonoBehaviour
{
    [SerializeField]
    private TMP_Text iconText;

    [SerializeField]
    private Image lookedAtImage;

    [SerializeField]
    private Image buttonImage;

    private Color _saveButtonColor;

    private void Awake()
    {
        _saveButtonColor = buttonImage.color;
    }

    public void SetIconText(string text)
    {
        iconText.text = text;
    }

    public void LookedAt(bool lookedAt)
    {
        lookedAtImage.enabled = lookedAt;
    }

    public void SetSelectedColor(bool selected, Color selectedColor)
    {
        buttonImage.color = selected ? selectedColor : _saveButtonColor;
    }
}
