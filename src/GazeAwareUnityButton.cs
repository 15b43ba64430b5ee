/*
 * Makes a Unity UI button respond to gaze: focus highlights and enlarges it and raises an optional
 * hint. It then either fills a dwell indicator that clicks automatically or shows a "press space"
 * text for a manual press. Both routes set commit, which holds the button pressed and freezes the
 * animations until ButtonRaise restores the scale and invokes onClick. GazeFocusChanged sets the
 * targets and reports focus through gazedUpon, and Update eases everything each frame.
 */
using UnityEngine;
using Tobii.G2OM;
using UnityEngine.UI;
using UnityEngine.Events;

public class GazeAwareUnityButton : MonoBehaviour, IGazeFocusable
{
    public bool HasFocus;

    public float gazeScale = 1.1f;
    public Button button;

    private Color _saveNormalColour;
    private Vector3 _saveLocalScale;
    private Vector3 _targetScale;
    private Vector3 _scaleRef;


    private float _targetOriginalTextOpacity;
    private float _targetPressSpaceTextOpacity;
    private float _saveTextOpacity;
    private float _origOpacityRef;
    private float _pressSpaceOpacityRef;

    public Transform popupMessage;
    private Vector3 _saveOriginalPopupMessagePos;
    private Vector3 _targetPopupMessagePos;
    private Vector3 _PopupMessagePosRef;

    public bool naviBtn;

    public bool dwell = true;
    public float dwellTime = 0.5f;
    public Image dwellImage;
    private float _targetDwellImageWidth;
    private float _dwellImageWidthRef;
    private float _targetDwellImageOpacity = 0.1f;
    private float _dwellImageOpacityRef;
    private float _buttonWidth;
    private float _buttonHeight;

    bool commit;
    AudioSource audioSource;

    Material mat;

    public bool isEnabled = true;

    public UnityEvent<bool> gazedUpon;

    // Start is called before the first frame update
    void Start()
    {
        _saveNormalColour = button.colors.normalColor;

        // The saved scale is the rest size; the pressed look divides it by 1.05, about 95%.
        _saveLocalScale = _targetScale = button.transform.localScale;

        //text stuff
        _saveTextOpacity = GetComponentsInChildren<Text>()[0].color.a;

        if (popupMessage != null)
            _saveOriginalPopupMessagePos = popupMessage.localPosition;

        //dwell image
        _buttonWidth = button.GetComponent<RectTransform>().sizeDelta.x;
        _buttonHeight = button.GetComponent<RectTransform>().sizeDelta.y;

        audioSource = GetComponent<AudioSource>();
        //fix for image not affected by animation - create instance of it;
        mat = Material.Instantiate(dwellImage.material);
    }

    /// <summary>
    /// Called by name through Invoke once the press delay has passed.
    /// </summary>
    void ButtonRaise()
    {
        button.transform.localScale = _saveLocalScale;

        GetComponent<Button>().onClick.Invoke();

        commit = false;
    }

    // Update is called once per frame
    void Update()
    {
        // A Space press while focused waits 0.3 s before clicking; none while a click is pending.
        if (HasFocus && !commit && Input.GetKeyDown(KeyCode.Space))
        {
            commit = true;
            Invoke("ButtonRaise", 0.3f);
        }

        if(commit)
            button.transform.localScale = new Vector3(_saveLocalScale.x / 1.05f, _saveLocalScale.y / 1.05f, _saveLocalScale.z / 1.05f);
        else
        {
            button.transform.localScale = Vector3.SmoothDamp(button.transform.localScale, _targetScale, ref _scaleRef, 0.1f);


            // Easing toward 0 or 20 instead of 0 or 1 makes the alpha pass 1 quickly when focus
            // leaves, so the label reappears fast while fading out takes longer. Only the
            // non-dwell branch applies this value.
            _targetOriginalTextOpacity = Mathf.SmoothDamp(_targetOriginalTextOpacity, HasFocus ? 0 : 20, ref _origOpacityRef, HasFocus ? 0.4f : 0.1f);


            if (dwell)
            {
                // While focused, the dwell image shrinks toward zero width and its opacity climbs
                // toward 1; without focus it returns twice as fast.
                _targetDwellImageWidth = Mathf.SmoothDamp(_targetDwellImageWidth, HasFocus ? 0 : _buttonWidth, ref _dwellImageWidthRef, HasFocus ? dwellTime : dwellTime / 2);
                // Height is capped at the button height, so the image never grows taller than the
                // button.
                float dimension = _targetDwellImageWidth > _buttonHeight ? _buttonHeight : _targetDwellImageWidth;
                dwellImage.GetComponent<RectTransform>().sizeDelta = new Vector2(_targetDwellImageWidth, dimension);

                // Text scale follows the image: height/100 at full height and 0.3 at zero. For
                // example, a 40-unit button gives 0.4 at full and 0.35 at half.
                float textSize = Remap(dimension, _buttonHeight , 0, _buttonHeight / 100f, 0.3f);
                GetComponentsInChildren<Text>()[0].transform.localScale = new Vector3(textSize, textSize, textSize);

                Color c = mat.color;

                _targetDwellImageOpacity = Mathf.SmoothDamp(_targetDwellImageOpacity, HasFocus ? 1 : 0.1f, ref _dwellImageOpacityRef, HasFocus ? dwellTime : dwellTime / 2);

                // A disabled button holds the indicator at 0.1 opacity and full size, so dwell can
                // never reach the commit threshold.
                if (!isEnabled)
                {
                    _targetDwellImageOpacity = 0.1f;
                    dwellImage.GetComponent<RectTransform>().sizeDelta = new Vector2(_buttonWidth, _buttonHeight);
                }

                mat.color = new Color(c.r, c.g, c.b, _targetDwellImageOpacity);
                dwellImage.material = mat;

                // Crossing 0.99 clicks after 0.1 s and drops the opacity to 0, so the next dwell
                // starts over.
                if (_targetDwellImageOpacity > 0.99f)
                {
                    commit = true;
                    if(audioSource != null)
                        audioSource.Play();

                    Invoke("ButtonRaise", 0.1f);
                    _targetDwellImageOpacity = 0;
                }
            }
            else
            {
                if (naviBtn)
                {
                    _targetPressSpaceTextOpacity = Mathf.SmoothDamp(_targetPressSpaceTextOpacity, HasFocus ? 1 : 0, ref _pressSpaceOpacityRef, 0.1f);
                }
                else
                {
                    // The unfocused target of -20 drives the hint text below zero alpha quickly;
                    // navigation buttons use 0 and a fixed 0.1 s.
                    _targetPressSpaceTextOpacity = Mathf.SmoothDamp(_targetPressSpaceTextOpacity, HasFocus ? 1 : -20, ref _pressSpaceOpacityRef, HasFocus ? 0.5f : 0.1f);
                }
                  
                // Child text 0 is the label and child text 1 is the hint, so in this mode the
                // button needs at least two Text children.
                GetComponentsInChildren<Text>()[0].color = new Color(GetComponentsInChildren<Text>()[0].color.r, GetComponentsInChildren<Text>()[0].color.g, GetComponentsInChildren<Text>()[0].color.b, _targetOriginalTextOpacity);
                GetComponentsInChildren<Text>()[1].color = new Color(GetComponentsInChildren<Text>()[1].color.r, GetComponentsInChildren<Text>()[1].color.g, GetComponentsInChildren<Text>()[1].color.b, _targetPressSpaceTextOpacity);
            }



            //hint message event
            if (popupMessage != null)
            {
                Vector3 tempV = new Vector3(_saveOriginalPopupMessagePos.x, _saveOriginalPopupMessagePos.y + 20, _saveOriginalPopupMessagePos.z);
                // The hint rises 20 units above its saved position while focused.
                _targetPopupMessagePos = Vector3.SmoothDamp(_targetPopupMessagePos, HasFocus ? tempV : _saveOriginalPopupMessagePos, ref _PopupMessagePosRef, HasFocus ? 0.1f : 0.1f);

                popupMessage.localPosition = _targetPopupMessagePos;
            }
        }
    }

    public void GazeFocusChanged(bool hasFocus)
    {
        // A disabled button never takes focus, but the event still fires with false.
        if (!isEnabled)
        {
            HasFocus = false;
        }
        else
            HasFocus = hasFocus;

        ColorBlock cb = button.colors;
        cb.normalColor = HasFocus ? cb.highlightedColor : _saveNormalColour;

        button.colors = cb;

        // Enlarged by gazeScale while focused.
        _targetScale = _saveLocalScale * (HasFocus ? gazeScale : 1);



        // call on gazedUpon event
        gazedUpon.Invoke(HasFocus);
    }

    /// <summary>
    /// Linear remap; a from1 equal to to1 divides by zero.
    /// </summary>
    public static float Remap(float value, float from1, float to1, float from2, float to2)
    {
        return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
    }
}
