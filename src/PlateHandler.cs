/*
 * Lays out a grid of button prefabs under this object and lets sliders retune it. Start saves the
 * size and computes each spread as the slider spread times spreadFactor. It then places gridSize.x
 * by gridSize.y buttons centred on the origin and raised by 45 units, adds them to buttons and
 * sets their icon scale. The slider handlers store their new value and push derived scales or
 * spread positions to child components. The collider handlers rely on the factored spreads set by
 * Start or by the spread handlers.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlateHandler : MonoBehaviour
{
    public List<AdvancedButtonHandler> buttons;
    public float buttonScale;
    public float colliderXScale;
    public float colliderYScale;
    public float buttonXSpread;
    public float buttonYSpread;
    public float spreadFactor = 10.0f;
    public Vector2 gridSize;

    public GameObject buttonPrefab;
    public bool bUseDotGraphic;
    public bool KeyPressSelection = true;

    Vector2 _saveSizeDelta;

    public bool bCarousel;

    /// <summary>
    /// Slider spreads multiplied by spreadFactor. They are the actual distances between buttons and
    /// feed the collider and carousel sizes.
    /// </summary>
    float _factoredXButtonSpread;
    float _factoredYButtonSpread;

    void Start ()
    {
        _saveSizeDelta = GetComponent<RectTransform> ().sizeDelta;

        _factoredXButtonSpread = buttonXSpread * spreadFactor;
        _factoredYButtonSpread = buttonYSpread * spreadFactor;

        // The loops compare an int with a float, so a fractional gridSize rounds up; for example,
        // 2.5 gives 3 columns.
        for (int ix = 0; ix < gridSize.x; ix++)
        {
            for (int iy = 0; iy < gridSize.y; iy++)
            {
                GameObject newButton = Instantiate (buttonPrefab, transform);
                // Centres the columns. For example, 3 columns with buttonXSpread 10 and
                // spreadFactor 10 give a spread of 100, an offset of 100, and x positions -100, 0
                // and 100.
                float offsetX = (gridSize.x - 1) * _factoredXButtonSpread / 2.0f;
                // Subtracting 45 from the offset raises every row by 45 units.
                float offsetY = ((gridSize.y - 1) * _factoredYButtonSpread / 2.0f) - 45.0f;
                newButton.transform.localPosition = new Vector3 (ix * _factoredXButtonSpread - offsetX, iy * _factoredYButtonSpread - offsetY, 0);

                // New buttons are appended, so any entries already in the list are kept and also
                // get the icon scale below.
                buttons.Add (newButton.GetComponent<AdvancedButtonHandler> ());
            }
        }

        foreach (AdvancedButtonHandler button in buttons)
        {
            button.SetIconScale (buttonScale);
        }
    }

    public void OnSliderColliderXScaleChanged (float scale)
    {
        colliderXScale = scale;
        // For example, a scale of 1 with a factored spread of 75 gives a collider scale of 1.
        float factoredXScale = colliderXScale * _factoredXButtonSpread / 75.0f;

        foreach (HandleButtonCollider allComponent in gameObject.GetComponentsInChildren<HandleButtonCollider> ())
        {
            allComponent.SetColliderXScale (factoredXScale);
        }
    }

    public void OnSliderColliderYScaleChanged (float scale)
    {
        colliderYScale = scale;
        float factoredYScale = colliderYScale * _factoredYButtonSpread / 75.0f;

        foreach (HandleButtonCollider allComponent in gameObject.GetComponentsInChildren<HandleButtonCollider> ())
        {
            allComponent.SetColliderYScale (factoredYScale);
        }
    }

    public void OnSliderIconScaleChanged (float scale)
    {
        buttonScale = scale;
        // Icon scale goes to both handler types found among the children.
        foreach (ImageSequenceButtonHandler allComponent in gameObject.GetComponentsInChildren<ImageSequenceButtonHandler> ())
        {
            allComponent.SetIconScale (scale);
        }
        foreach (AdvancedButtonHandler allComponent in gameObject.GetComponentsInChildren<AdvancedButtonHandler> ())
        {
            allComponent.SetIconScale (scale);
        }
    }

    public void OnSliderXButtonSpreadChanged (float xScale)
    {
        buttonXSpread = xScale;
        _factoredXButtonSpread = buttonXSpread * spreadFactor;

        float factoredColliderXScale = colliderXScale * _factoredXButtonSpread / 50.0f;

        foreach (AdvancedButtonHandler allComponent in gameObject.GetComponentsInChildren<AdvancedButtonHandler> ())
        {
            // Each button gets the factored spread divided by 90.
            allComponent.SetButtonXSpreadPosition (_factoredXButtonSpread / 90);
        }

        if (bCarousel)
        {
            // For a carousel, the width follows the spread. For example, a factored spread of 100
            // gives 600 + 180 = 780, and the height is kept.
            GetComponent<RectTransform> ().sizeDelta = new Vector2 (600 + _factoredXButtonSpread * 1.8f, GetComponent<RectTransform> ().sizeDelta.y);
        }
    }

    public void OnSliderYButtonSpreadChanged (float yScale)
    {
        buttonYSpread = yScale;
        _factoredYButtonSpread = buttonYSpread * spreadFactor;

        float factoredColliderYScale = colliderYScale * _factoredYButtonSpread / 50.0f;
        foreach (AdvancedButtonHandler allComponent in gameObject.GetComponentsInChildren<AdvancedButtonHandler> ())
        {
            allComponent.SetButtonYSpreadPosition (_factoredYButtonSpread / 90);
        }


        if (bCarousel)
        {
            // Same rule for the height, with the width kept.
            GetComponent<RectTransform> ().sizeDelta = new Vector2 (GetComponent<RectTransform> ().sizeDelta.x, 600 + _factoredYButtonSpread * 1.8f);
        }
    }
}
