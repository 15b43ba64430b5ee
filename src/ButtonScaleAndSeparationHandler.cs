/*
 * Lays out the answer buttons once in Start from the DisplayMatrix object's local scale. A small
 * matrix gets two buttons and the third is hidden. A larger one gets three evenly spaced buttons.
 * All buttons share one height and are scaled uniformly by the matrix's x scale.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonScaleAndSeparationHandler : MonoBehaviour
{
    public RectTransform button1;
    public RectTransform button2;
    public RectTransform button3;
    public GameObject DisplayMatrix;

    public float buttonSeparationFactor = 900;
    public float buttonScaleFactor = 3;

    private float buttonHeightFactor = 350;
    // Start is called before the first frame update
    private void Start()
    {
        var scale_x = DisplayMatrix.transform.localScale.x;
        var scale_y = DisplayMatrix.transform.localScale.y;
        // The height follows the y scale, e.g. scale_y 0.8 gives 0.8 / 8 * 350 = 35.
        var button_height = (scale_y / 8.0f) * buttonHeightFactor;

        //break point for three buttons
        if (Mathf.Sqrt(scale_x * scale_x + scale_y * scale_y) < 0.3556f)
        {
            // Reached when the x/y scale diagonal is below 0.3556, e.g. 0.2 by 0.2 gives 0.283;
            // then scale_x 0.2 gives ±0.2 / 4 * 900 = ±45.
            var button_offset = (scale_x / 4.0f) * buttonSeparationFactor;
            button1.anchoredPosition = new Vector2(-button_offset, button_height);
            button2.anchoredPosition = new Vector2(button_offset, button_height);
            button3.gameObject.SetActive(false);
        }
        else
        {
            // e.g. scale_x 0.4 gives 0.4 / 5 * 900 = 72, so the buttons sit at x = -144, 0 and
            // 144.
            var button_offset = (scale_x / 5.0f) * buttonSeparationFactor;
            button1.anchoredPosition = new Vector2(-button_offset * 2f, button_height);
            button2.anchoredPosition = new Vector2(0f, button_height);
            button3.anchoredPosition = new Vector2(button_offset * 2f, button_height);
            button3.gameObject.SetActive(true);
        }

        //Add buton scale
        button1.localScale = new Vector3(scale_x, scale_x, scale_x) * buttonScaleFactor;
        // All three buttons are scaled, including a hidden third, e.g. scale_x 0.4 with factor 3
        // gives 1.2 on every axis.
        button2.localScale = new Vector3(scale_x, scale_x, scale_x) * buttonScaleFactor;
        button3.localScale = new Vector3(scale_x, scale_x, scale_x) * buttonScaleFactor;
    }

    // Update is called once per frame
    private void Update()
    {
    }
}
