/*
 * Keeps a fixation count for one plotted spot and resizes its ring and fill images to match.
 * Increment(true) raises the count and grows both images by growRate. Increment(false) lowers the
 * count and shrinks them, and a call made when the count is already zero destroys the spot
 * instead.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PlotPoint : MonoBehaviour
{
    [SerializeField] private TMP_Text count;
    [SerializeField] private Image spotImageRing;
    [SerializeField] private Image spotImageFill;
    public float growRate = 3f;
    public bool showFixationCount = true;
    private int cnt = 0;
    public bool isMarkedForDestruction = false;
    
    public void Increment(bool up)
    {
        if (up)
        {
            cnt++;
            count.text = showFixationCount ? cnt.ToString() : "";
            // The test uses the count after it has changed. With growRate 3, a 20-unit ring
            // reaches 35 after five raises.
            if (cnt < 99)
            {
                spotImageRing.rectTransform.sizeDelta = new Vector2(spotImageRing.rectTransform.sizeDelta.x + growRate, spotImageRing.rectTransform.sizeDelta.y + growRate);
                spotImageFill.rectTransform.sizeDelta = new Vector2(spotImageFill.rectTransform.sizeDelta.x + growRate, spotImageFill.rectTransform.sizeDelta.y + growRate);
            }
        }
        else
        {
            // A fresh spot starts at zero, so its first Increment(false) destroys it.
            if (cnt == 0)
            {
                Destroy(gameObject);
                // Destroy only takes effect at the end of the frame, so this flag lets callers see
                // that the spot is going before it disappears.
                isMarkedForDestruction = true;
                return;
            }
            cnt--;
            count.text = showFixationCount ? cnt.ToString() : "";
            // The growth is skipped from 99 on, so the shrink is too.
            if (cnt < 98)
            {
                spotImageRing.rectTransform.sizeDelta = new Vector2(spotImageRing.rectTransform.sizeDelta.x - growRate, spotImageRing.rectTransform.sizeDelta.y - growRate);
                spotImageFill.rectTransform.sizeDelta = new Vector2(spotImageFill.rectTransform.sizeDelta.x - growRate, spotImageFill.rectTransform.sizeDelta.y - growRate);
            }
        }
    }
}
