/*
 * Gaze-operated button that plays a sprite sequence as a dwell timer. While it has focus, frames
 * advance at framerate; reaching the last frame latches toggledOn, fires OnDown with this button
 * and plays the beep. A toggle button that is latched and gets focus again plays backward to frame
 * 0 and fires OnUp. Each frame writes the current sprite and the enabled alpha into a per-button
 * material, and eases the rect size toward the focused or normal size.
 */
using Tobii.G2OM;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using static ImageSequenceButton;

/// <summary>
/// Serializable so the inspector can wire handlers that receive the button that fired.
/// </summary>
[System.Serializable]
public class OnDownImgSeqBtnEvent : UnityEvent<ImageSequenceButton>
{
}

public class ImageSequenceButton : MonoBehaviour, IGazeFocusable
{
    public bool isEnabled = true;

    public Sprite[] imageSequence;

    public bool _hasFocus = false;

    public int framerate = 60;
    public float focusScale = 1.1f;
    public float smoothTime = 0.06f;

    // we want to invoke them and we want to pass also the ImageSequenceButton so that the CoffeeMachineUI can switch on/off buttons
    public OnDownImgSeqBtnEvent OnDown;
    public OnDownImgSeqBtnEvent OnUp;

    public bool isToggleButton;

    public bool toggledOn;

    private bool bDoneAnimating = true;

    private Image image;

    private int iFrameNo = 0;

    private Material mat;

    private Vector2 targetSize;
    private Vector2 targetFocusedSize;
    private Vector2 savedRectSize;
    private Vector2 currentVelocity;

    private RectTransform imageRect;

    private AudioSource beep;

    private float fr;

    private int frameSync = 0;
    void Start()
    {
        image = GetComponent<Image>();

        //THIS IS VERY IMPORTANT TO NOT BREAK!!!
        //mat holds a link of texture for this image
        mat = Instantiate(image.material);
        // The frame texture is set on this material every Update, and a shared material would
        // change every Image using it, so the copy keeps each button's frame its own.
        image.material = mat;

        imageRect = GetComponent<RectTransform>();
        targetSize = savedRectSize = imageRect.rect.size;
        // With focusScale 1.1, a 100x40 rect grows toward 110x44 while it has focus.
        targetFocusedSize = savedRectSize * focusScale;
        beep = GetComponent<AudioSource>();
    }

    void Update()
    {
        fr += Time.deltaTime;
        frameSync = 0;

        // Playback follows elapsed time, not the Update count. At framerate 60 the threshold is
        // about 0.0167 s; if 0.034 s has built up, frameSync becomes round(2.04) = 2, and the
        // sequence moves two frames.
        if (fr > 1.0f / framerate)
        {
            frameSync = (int)Mathf.Round(fr * framerate);
            fr = 0;
        }

        if (!bDoneAnimating)
        {
            if (_hasFocus)
            {
                // A non-toggle button, once latched, stays on under focus until RadioOff clears
                // it.
                if (!toggledOn)
                {
                    iFrameNo += frameSync;

                    if (iFrameNo > imageSequence.Length - 1)
                    {
                        iFrameNo = imageSequence.Length - 1;
                        bDoneAnimating = true;
                        toggledOn = true;
                        OnDown.Invoke(GetComponent<ImageSequenceButton>());
                        beep.Play();
                    }
                }
                else
                {
                    // if toggleable do an animation back to the normal state
                    if (isToggleButton)
                    {
                        iFrameNo -= frameSync;

                        if (iFrameNo <= 0)
                        {
                            iFrameNo = 0;
                            bDoneAnimating = true;
                            toggledOn = false;
                            OnUp.Invoke(GetComponent<ImageSequenceButton>());
                        }
                    }
                }
            }
            else
            {
                // Losing focus after the latch holds the last frame; losing it earlier rewinds
                // toward frame 0 without firing OnUp.
                if (toggledOn)
                {
                    iFrameNo += frameSync;

                    if (iFrameNo > imageSequence.Length - 1)
                    {
                        iFrameNo = imageSequence.Length - 1;
                        bDoneAnimating = true;
                        toggledOn = true;
                    }
                }
                else
                {
                    iFrameNo -= frameSync;

                    if (iFrameNo <= 0)
                    {
                        iFrameNo = 0;
                        bDoneAnimating = true;
                        toggledOn = false;
                    }
                }
            }
        }

        mat.SetTexture("_BaseMap", imageSequence[iFrameNo].texture);
        mat.SetColor("_BaseColor", new Color(1, 1, 1, isEnabled ? 1 : 0.1f));

        imageRect.sizeDelta = Vector2.SmoothDamp(imageRect.sizeDelta, targetSize, ref currentVelocity, smoothTime);
    }

    public void GazeFocusChanged(bool hasFocus)
    {
        // A disabled button drops focus and starts no animation; its size target stays as it was.
        if (!isEnabled)
        {
            _hasFocus = false;
            return;
        }

        // Playback restarts only when focus actually changes, so repeated reports of the same
        // state do nothing.
        if (_hasFocus != hasFocus)
        {
            bDoneAnimating = false;
        }

        _hasFocus = hasFocus;

        if (_hasFocus)
        {
            targetSize = targetFocusedSize;
        }
        else
        {
            targetSize = savedRectSize;
        }
    }

    /// <summary>
    /// Returns to frame 0 and off at once, with no animation and no OnUp event.
    /// </summary>
    public void RadioOff()
    {
        iFrameNo = 0;
        toggledOn = false;
    }

    public void click()
    {
    }

    /// <summary>
    /// Linear map from one range to another; for example, Remap(5, 0, 10, 0, 100) gives 50.
    /// </summary>
    public static float Remap(float value, float from1, float to1, float from2, float to2)
    {
        return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
    }
}
