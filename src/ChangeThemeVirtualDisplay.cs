/*
 * Applies light or dark colours to the virtual display. Corners and masks get opposite black and
 * white, the camera background follows the mask colour, and exactly one of the two background
 * images is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ChangeThemeVirtualDisplay : MonoBehaviour
{
    [SerializeField] new Camera camera;
    [SerializeField] private Image[] cornerImages;
    [SerializeField] private Image[] maskImages;
    [SerializeField] Image shineImage;
    [SerializeField] Image measureImage;
    [SerializeField] TMP_Text measureText;
    [SerializeField] Image BGlight;
    [SerializeField] Image BGDark;

    // This method is called when the theme is changed
    public void OnThemeChange(bool light)
    {
        // Iterate over cornerImages and assign the color
        foreach (var image in cornerImages)
        {
            image.color = light ? Color.black : Color.white;
        }
        // Iterate over maskImages and assign the color
        foreach (var image in maskImages)
        {
            image.color = light ? Color.white : Color.black;
        }

        camera.backgroundColor = light ? Color.white : Color.black;
        // Chained assignment gives the measure image and text the same colour: opaque black in
        // light mode, white at 25% alpha in dark mode.
        measureImage.color = measureText.color = light ? new Color(0, 0, 0, 1) : new Color(1, 1, 1, 0.25f);

        // Only the shine's alpha changes: full in light mode and 0.03 in dark mode.
        shineImage.color = new Color(1, 1, 1, light ? 1 : 0.03f);

        BGDark.enabled = !light;
        BGlight.enabled = light;
    }
}
