/*
 * Plays an image sequence forward while the UI image has gaze focus and backward otherwise,
 * clamped to the first and last frames. It also eases the rect size toward focusScale times its
 * starting size. Frames advance at framerate per second, and a smoothed frame index picks which
 * sprite texture goes onto a per-instance copy of the image material. A random clip from the list
 * plays when the smoothed frame reaches 45 during focus and nothing is playing.
 */
using System.Collections.Generic;
using Tobii.G2OM;
using UnityEngine;
using UnityEngine.UI;

public class ImageSequenceOnGaze : MonoBehaviour, IGazeFocusable
{
    public bool _hasFocus;

    public Sprite[] imageSequence;
    public int framerate = 60;
    public float focusScale = 1.1f;
    public AnimationCurve animationCurve;
    public float smoothTime = 0.06f;

    Image image;
    public int iFrameNo;

    [SerializeField] private List<AudioClip> clip = new List<AudioClip>();

    Material mat;

    Vector2 targetSize;
    Vector2 targetFocusedSize;
    Vector2 savedRectSize;
    Vector2 currentVelocity = Vector2.zero;

    float smoothDampTime = 0.2f;

    RectTransform imageRect;


    AudioSource moo;
    float fr;
    int frameSync;
    void Start()
    {
        image = GetComponent<Image>();

        // Copying the material lets each instance set its own texture without changing a shared
        // material.
        mat = Instantiate(image.material);
        image.material = mat;

        imageRect = GetComponent<RectTransform>();

        targetSize = savedRectSize = imageRect.rect.size;
        targetFocusedSize = savedRectSize * focusScale;

        moo = GetComponent<AudioSource>();
    }
    float currentFN;
    float refFN;
    void Update()
    {
        fr += Time.deltaTime;
        frameSync = 0; 
        if (fr > (1f / framerate))
        {
            // Elapsed time becomes whole frames once it exceeds one frame's length. For example,
            // at 60 fps, 0.035 s gives round(2.1) = 2 frames. The leftover time is dropped when fr
            // resets.
            frameSync = (int)Mathf.Round(fr * framerate);
            fr = 0;
        }

        iFrameNo += ((_hasFocus ? 1 : -1) * frameSync);

        if (iFrameNo > imageSequence.Length - 1)
            iFrameNo = imageSequence.Length - 1;
        else if (iFrameNo <= 0)
            iFrameNo = 0;

        // Smoothing over 0.2 s makes direction changes ease instead of jumping. Rounding then
        // picks the frame that is displayed.
        currentFN = Mathf.SmoothDamp(currentFN , iFrameNo, ref refFN, smoothDampTime);

        int ifn = (int)Mathf.Round(currentFN);
        // Frame 45 is fixed, so a sequence shorter than 46 frames never reaches it.
        if (ifn == 45 && _hasFocus && !moo.isPlaying)
        {
            int r = Random.Range(0, clip.Count);
            Debug.Log("RQNDOM NUMBER: r" + r);
            moo.clip = clip[r];
            moo.Play();
        }
        mat.SetTexture("_BaseMap", imageSequence[ifn].texture);
        mat.SetColor("_BaseColor", new Color(1, 1, 1, 1));

        imageRect.sizeDelta = Vector2.SmoothDamp(imageRect.sizeDelta, targetSize, ref currentVelocity, smoothTime);
    }

    /// <summary>
    /// Only the size target changes here. The frame direction follows _hasFocus in Update.
    /// </summary>
    public void GazeFocusChanged(bool hasFocus)
    {
        _hasFocus = hasFocus;
        if (_hasFocus)
        {
            targetSize = targetFocusedSize;
            return;
        }

        targetSize = savedRectSize;
    }
}
