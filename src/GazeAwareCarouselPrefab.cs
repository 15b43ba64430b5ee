/*
 * A carousel item that grows while gazed at and raises OnSelect with its index once gaze has
 * stayed on it for selectDelay seconds. The focus callback only records focus. Update does the
 * scaling, the timing and the selection, and drops focus when isEnabled is turned off.
 */
using Tobii.G2OM;
using UnityEngine;
using UnityEngine.Events;

public class GazeAwareCarouselPrefab : MonoBehaviour, IGazeFocusable
{
    public UnityEvent<int> OnSelect;

    public int index;
    [SerializeField]
    GameObject panel;
    [SerializeField]
    GameObject slider;
    [SerializeField]
    float scaleFactor = 1.1f;
    [SerializeField]
    float scaleTime = 0.1f;
    [SerializeField]
    float selectDelay = 0.2f;
    float selectTimer = 0;
    public bool useSlider = true;
    public bool isEnabled = true;
    public Vector3 coreScale;
    Vector3 refScale;
    bool _hasFocus = false;

    void Start()
    {
        // The base scale is captured once; the focused size is always coreScale times scaleFactor.
        coreScale = transform.localScale;
        panel.SetActive(useSlider);
        slider.SetActive(useSlider);
    }

    void Update()
    {
        // a caller may disable the item while it has focus
        _hasFocus = _hasFocus && isEnabled;
        transform.localScale = Vector3.SmoothDamp(transform.localScale, _hasFocus ? coreScale * scaleFactor : coreScale, ref refScale, scaleTime);

        if(_hasFocus)
        {
           selectTimer += Time.deltaTime;
        }
        else
        {
            selectTimer = 0;
        }

        // With the defaults, the event fires after 0.2 s of steady focus, the timer resets, and it
        // fires again every further 0.2 s while gaze stays.
        if(selectTimer >= selectDelay)
        {
            selectTimer = 0;
            OnSelect.Invoke(index);
        }
    }

    public void GazeFocusChanged(bool hasFocus)
    {
        _hasFocus = hasFocus && isEnabled;
    }
}
