/*
 * A gaze dwell button. While the gaze-focus callback reports focus, the button eases to 110% scale
 * and a dwell image shrinks toward zero. After dwellTime seconds of unbroken focus, OnGazeReveal
 * fires. Losing focus resets the dwell timer and lets both images ease back.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Tobii.G2OM;

public class GazeRevealButton : MonoBehaviour, IGazeFocusable
{
    [SerializeField]
    private Image dwellImageToShrink;
    private Vector3 dwellImageTargetScale;
    private Vector3 dwellImageOriginalScale;
    private Vector3 refDwellImageScale;
    private Vector3 targetScale;
    private Vector3 originalScale;
    private Vector3 refScale;
    private bool bGazeFocused;
    private float timer;
    private float scaleSpeed = 0.03f;
    public float dwellTime = 1.5f;
    private bool bEnabled = true;
    public UnityEvent OnGazeReveal = new UnityEvent();
    public UnityEvent<bool> OnGazeFocusChanged = new UnityEvent<bool>();
    public void GazeFocusChanged(bool hasFocus)
    {
        OnGazeFocusChanged.Invoke(hasFocus);
        bGazeFocused = hasFocus;

        // The target is only set here; Update applies it through SmoothDamp with a 0.03 s
        // smoothing time.
        targetScale = originalScale * (hasFocus ? 1.1f : 1f);
    }

    private void Start()
    {
        targetScale = originalScale = transform.localScale;
        dwellImageTargetScale = dwellImageOriginalScale = dwellImageToShrink.transform.localScale;
    }
    void Update()
    {
        if (bGazeFocused)    
            timer += Time.deltaTime;
        else
            timer = 0;

        if (timer >= dwellTime)
        {
            // Resetting to zero means continued focus fires the event again every dwellTime
            // seconds.
            timer = 0;
            OnGazeReveal.Invoke();
        }

        transform.localScale = Vector3.SmoothDamp(transform.localScale, targetScale, ref refScale, scaleSpeed);
        dwellImageTargetScale = dwellImageOriginalScale * (bGazeFocused == true ? 0 : 1);
        // dwellTime is used as the SmoothDamp smoothing time, so the shrink approaches zero
        // gradually rather than ending exactly when the event fires.
        dwellImageToShrink.transform.localScale = Vector3.SmoothDamp(dwellImageToShrink.transform.localScale, dwellImageTargetScale, ref refDwellImageScale, dwellTime);
    }
}
