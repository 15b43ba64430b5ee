/*
 * A gaze-focusable button that grows while looked at and shows a selected colour according to the
 * global interaction mode. GazeFocusChanged records focus, and Update works from that flag every
 * frame: it tracks how long the button has been looked at, smooths the graphic's scale toward its
 * target, and decides bDwellOn, which ButtonGraphicsHandler uses to colour the button. In Dwell
 * mode a dwell image shrinks toward zero while the button is looked at, and selection with a sound
 * comes once it is below 0.01. In Key mode a key pressed and held while looking selects, and Voice
 * mode selects while a timer set by OnClickSaid is positive.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Tobii.G2OM;

public class ImageSequenceButtonHandler : MonoBehaviour, IGazeFocusable
{
    [Header("Button Graphics")]
    public string text;
    private bool beingLookedAt = false;

    public Transform buttonGraphic;
    private Vector3 _saveButtonLocalPosition;
    private Vector3 _refLocalScale = Vector3.zero;
    private Vector3 _targetLocalScale;
    private Vector3 _saveLocalScale;
    private Vector3 _smoothedLocalScale;

    [Header("Scaling")]
    public float _lookAtGrowScale = 1.1f;
    private float _smoothingLocalScale = 0.03f;
    private float smoothingDownLocalScale = 0.03f;
    private float iconScale = 1f;

    public Color selectedColor;

    [Header("Dwell Image")]
    public Transform dwellImage;
    public AnimationCurve dwellTransparencyCurve;
    private float _smoothingDwellScale = 0.5f;
    private Vector3 _refDwellScale = Vector3.zero;
    private Vector3 _smoothedDwellScale;
    private Color _saveDwellImageColor;

    private float voiceClickedTimer = 0;
    private float voiceClickHighlightTime = 1.0f;

    [SerializeField]
    private AudioSource audioDown;
    private float timeSoundStarted;
    private bool soundPlaying = false;

    [System.Serializable]
    public class OnFocusChangedEvent : UnityEvent<bool> { }

    public OnFocusChangedEvent focusChanged;

    private void Start()
    {

        // An empty label gets a single random letter from this alphabet string.
        if (text == null || text == "")
        {
            string alphabet = "abcdefghiklmnopqrstuvwxyz";
            int randomInt = ExtensionMethods.GenerateUniqueRandomInteger(0, alphabet.Length);
            text = alphabet.Substring(randomInt, 1);
        }

        // The position and scale are saved once, and later spread and scale changes multiply these
        // saved values. For example, a saved position of (2,1,0) with a spread of 1.5 gives
        // (3,1.5,0).
        _saveButtonLocalPosition = transform.localPosition;
        _saveLocalScale = buttonGraphic.localScale;
        _saveDwellImageColor = dwellImage.GetComponent<Image>().color;
        _targetLocalScale = _saveLocalScale * iconScale;

        buttonGraphic.GetComponent<ButtonGraphicsHandler>().SetIconText(text);
    }

    private bool keyDownOnThis;

    /// <summary>
    /// Seconds of gaze. It rises while focused, falls at the same rate when not and is floored at
    /// 0, and it drives the dwell transparency curve.
    /// </summary>
    private float beingLookedAtTime = 0;
    private bool bDwellOn = false;
    private bool bHasFocus = false;

    private void Update()
    {
        beingLookedAt =  bHasFocus;


        bDwellOn = false;
        if (beingLookedAt)
        {
            beingLookedAtTime += Time.deltaTime;
        }
        else
        {
            beingLookedAtTime -= Time.deltaTime;
        }
        if (beingLookedAtTime < 0)
        {
            beingLookedAtTime = 0;
        }

        if (dwellImage.localScale.x > 1.0f)
        {
            dwellImage.localScale = Vector3.one;
        }
        // Counts down while positive. Once at or below -0.1 it is reset to 0, so when idle it
        // stays near zero, and Voice mode only checks for a value above 0.
        voiceClickedTimer = voiceClickedTimer > -0.1f ? (voiceClickedTimer -= Time.deltaTime) : 0;

        buttonGraphic.GetComponent<ButtonGraphicsHandler>().LookedAt(beingLookedAt);

        // The smoothed scale starts at zero, so the button grows in from nothing at start. The
        // target is updated after this step, so a focus change reaches the scale one frame later.
        _smoothedLocalScale = Vector3.SmoothDamp(_smoothedLocalScale, _targetLocalScale, ref _refLocalScale, beingLookedAt ? _smoothingLocalScale : smoothingDownLocalScale);


        if (beingLookedAt)
        {
            _targetLocalScale = _saveLocalScale * iconScale * _lookAtGrowScale;
        }
        else
        {
            _targetLocalScale = _saveLocalScale * iconScale;
        }
        buttonGraphic.localScale = _smoothedLocalScale;

        // Dwell
        switch (HandleAcuuracyAndPrecisionUI.interactionMode)
        {
            case HandleAcuuracyAndPrecisionUI.InteractionMode.Default:
                {
                    dwellImage.gameObject.SetActive(false);
                    keyDownOnThis = false;
                    break;
                }
            case HandleAcuuracyAndPrecisionUI.InteractionMode.Dwell:
                {
                    dwellImage.gameObject.SetActive(beingLookedAt);
                    keyDownOnThis = false;

                    // While looked at, the dwell image shrinks toward zero over about 0.5 s.
                    // Without focus it snaps back to full size almost at once, so every new look
                    // restarts the dwell.
                    _smoothedDwellScale = Vector3.SmoothDamp(_smoothedDwellScale, beingLookedAt ? Vector3.zero : Vector3.one, ref _refDwellScale, beingLookedAt ? _smoothingDwellScale : 0.01f);

                    dwellImage.localScale = _smoothedDwellScale;

                    // The image's saved alpha is scaled by the curve value at the current
                    // looked-at time. Without focus the alpha is 0.
                    var targetImageAlpha = beingLookedAt ? _saveDwellImageColor.a * dwellTransparencyCurve.Evaluate(beingLookedAtTime) : 0.0f;
                    dwellImage.GetComponent<Image>().color = new Color(_saveDwellImageColor.r, _saveDwellImageColor.g, _saveDwellImageColor.b, targetImageAlpha);

                    // Selection holds on each frame while the image stays below 0.01. PlaySound
                    // plays once per focus period, because soundPlaying is cleared only on focus
                    // loss, and never within 0.1 s of the last start.
                    if (beingLookedAt && dwellImage.localScale.x < 0.01f)
                    {
                        PlaySound();
                        bDwellOn = true;
                    }

                    break;
                }
            case HandleAcuuracyAndPrecisionUI.InteractionMode.Key:
                {
                    dwellImage.gameObject.SetActive(false);

                    // A new key press other than the left mouse button while looking starts the
                    // selection. It lasts while any key is held and the gaze stays, and releasing
                    // or looking away clears it.
                    if (beingLookedAt && Input.anyKeyDown && !Input.GetMouseButtonDown(0))
                    {
                        keyDownOnThis = true;

                        audioDown.Play();
                    }

                    if (keyDownOnThis && Input.anyKey && beingLookedAt)
                    {
                        bDwellOn = true;
                    }
                    else
                    {
                        keyDownOnThis = false;
                    }

                    break;
                }
            case HandleAcuuracyAndPrecisionUI.InteractionMode.Voice:
                {
                    dwellImage.gameObject.SetActive(false);
                    // Selected only for the highlight time after a spoken click.
                    if (voiceClickedTimer > 0)
                    {
                        bDwellOn = true;

                    }
                    break;
                }
        }

        buttonGraphic.GetComponent<ButtonGraphicsHandler>().SetSelectedColor(bDwellOn, selectedColor);
    }

    private void PlaySound()
    {
        if (!soundPlaying && Time.time > timeSoundStarted + 0.1f)
        {
            audioDown.Play();
            soundPlaying = true;
            timeSoundStarted = Time.time;
        }
    }

    /// <summary>
    /// Stores focus for Update and passes it on to focusChanged listeners. Losing focus re-arms the
    /// dwell sound.
    /// </summary>
    public void GazeFocusChanged(bool hasFocus)
    {
        bHasFocus = hasFocus;
        focusChanged.Invoke(hasFocus);

        if (!hasFocus) // reset
        {
            soundPlaying = false;
        }
    }

    public void SetIconScale(float scale)
    {
        iconScale = scale;
    }

    public void SetButtonSpreadPosition(float scale)
    {
        transform.localPosition = _saveButtonLocalPosition * scale;
    }

    /// <summary>
    /// Counts only while the button is looked at in Voice mode, and sets the highlight timer to 1
    /// s.
    /// </summary>
    private void OnClickSaid(HandleAcuuracyAndPrecisionUI ui)
    {
        if (beingLookedAt && HandleAcuuracyAndPrecisionUI.interactionMode == HandleAcuuracyAndPrecisionUI.InteractionMode.Voice)
        {
            voiceClickedTimer = voiceClickHighlightTime;
        }
    }
}
