/*
 * Drives the analytics side panel, the grid and the two gaze overlays by easing each toward a
 * target value every frame. The toggle callbacks, the Left Alt shortcuts and Open only change
 * flags and targets (isAnalyticsPanelOpen, targetHeatMapAlpha, targetGazePlotAlpha). Update then
 * moves the panel position, the grid position and the overlay CanvasGroup alphas toward those
 * targets with SmoothDamp. Start copies the current HeatMap, GazePlot and PlayRecordHandler
 * settings into the sliders, and the slider callbacks write changes back to those components.
 */
using SimpleFileBrowser;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;

public class AnalyticsOverlayHandler : MonoBehaviour
{
    
    [SerializeField]
    RectTransform analyticsPanel;
    public float openAnchor = -100f;
    bool isAnalyticsPanelOpen = false;

    /// <summary>
    /// Recomputed in every Update: 0 when the panel is open, and the panel's starting x
    /// (saveAnchor) when it is closed.
    /// </summary>
    private float targetPosition;
    
    /// <summary>
    /// SmoothDamp keeps the panel's current speed here between frames, so it must persist across
    /// Update calls or the motion would restart from rest each frame.
    /// </summary>
    float velocity;
    float smoothing = 0.1f;
    float openCloseSpeed = 0.1f;
    float saveAnchor;
    /// <summary>
    /// Never assigned here, so it stays at its default 0; the grid slides to this x whenever it is
    /// not parked at saveGridAnchor.
    /// </summary>
    float gridAnchor;
    float saveGridAnchor;
    public bool ShowGrid = true;
    public bool SlideIn = true;
    /// <summary>
    /// Alphas the overlays fade to when switched on; CanvasAnalyticsHandler.OnInit overwrites both.
    /// </summary>
    public float gazePlotAlpha = 0.5f;
    public float heatMapAlpha = 0.5f;
    float fadeSpeed = 0.1f;

    private float targetGridPosition;

    float gridVelocity;
    [SerializeField]
    GameObject Grid;


    [Header("Overlays")]
    [SerializeField]
    GameObject heatMapOverlay;
    [SerializeField]
    GameObject gazePlotOverlay;
    [SerializeField]
    GameObject circadiumRhythmOverlay;

    [Header("Components")]
    [SerializeField]
    HeatMap heatMap;
    [SerializeField]
    GazePlot gazePlot;
    [SerializeField]
    PlayRecordHandler playRecHandler;

    [Header("Gaze Plot UI elements")]
    [SerializeField]
    Toggle gazePlotToggle;
    [SerializeField]
    Slider sliderGazePlotFixationRadiusInPx;
    [SerializeField]
    TMP_Text textGazePlotFixationRadiusInPx;
    [SerializeField]
    Image imageGreyOutGazePlotControls;

    [Header("Heat Map UI elements")]
    [SerializeField]
    Toggle heatMapToggle;
    [SerializeField]
    Slider sliderHeatMapTemperature;
    [SerializeField]
    TMP_Text textHeatMapTemperature;
    [SerializeField]
    Image imageGreyOutHeatMapControls;

    [Header("Record/play UI elements")]
    [SerializeField]
    Slider sliderPlotFrequency;
    [SerializeField]
    TMP_Text textPlotFrequency;

    [Header("Circadium Rhythm filter UI elements")]
    [SerializeField]
    Toggle circadiumRhythmToggle;
    [SerializeField]
    Slider sliderCircadianTimeOfDay;
    [SerializeField]
    Slider sliderCircadianFoveaScale;
    [SerializeField]
    Slider sliderCircadianFilterAlpha;
    [SerializeField]
    Image imageGreyOutCircadianControls;

    [SerializeField]
    GameObject gridPattern;
    public UnityEvent<bool> OnDisableMainContent;

    /// <summary>
    /// Set by the toggle callbacks; both start at 0, so each overlay fades out until its toggle
    /// turns it on.
    /// </summary>
    float targetGazePlotAlpha;
    float targetHeatMapAlpha;

    /// <summary>
    /// SmoothDamp velocity state for the two fades, kept between frames like velocity.
    /// </summary>
    float refGazePlotAlpha;
    float refHeatMapAlpha;
    void Start()
    {
        gridPattern.SetActive(ShowGrid);
        // The panel's x as laid out in the scene is taken as its closed position.
        saveAnchor = analyticsPanel.anchoredPosition.x;
        circadiumRhythmOverlay.SetActive(false);

        // Sets the grid's x to its parent's width and records that as the parked position the grid
        // returns to when SlideIn is true.
        Grid.GetComponent<RectTransform>().anchoredPosition = new Vector2(Grid.transform.parent.GetComponent<RectTransform>().sizeDelta.x, Grid.GetComponent<RectTransform>().anchoredPosition.y);
        saveGridAnchor = Grid.GetComponent<RectTransform>().anchoredPosition.x;

        sliderGazePlotFixationRadiusInPx.value = gazePlot.fixationRadiusInPixels;
        // The temperature slider is the inverse of burn rate: with maxValue 100 and burnRate 80
        // the slider shows 20, and SetHeatMapBurnRate reverses the same mapping.
        sliderHeatMapTemperature.value = sliderHeatMapTemperature.maxValue - heatMap.burnRate;
        sliderPlotFrequency.value = playRecHandler.updateRate;
    }

    void Update()
    {
        targetPosition = isAnalyticsPanelOpen ? 0 : saveAnchor;


        analyticsPanel.anchoredPosition = new Vector2(Mathf.SmoothDamp(analyticsPanel.anchoredPosition.x, targetPosition, ref velocity, smoothing), analyticsPanel.anchoredPosition.y);
        // When the panel is open the grid targets gridAnchor; when it is closed the grid returns
        // to saveGridAnchor only if SlideIn is set, and otherwise stays at gridAnchor.
        targetGridPosition = isAnalyticsPanelOpen ? gridAnchor : SlideIn ? saveGridAnchor : gridAnchor;
        Grid.GetComponent<RectTransform>().anchoredPosition = new Vector2(Mathf.SmoothDamp(Grid.GetComponent<RectTransform>().anchoredPosition.x, targetGridPosition, ref gridVelocity, openCloseSpeed), Grid.GetComponent<RectTransform>().anchoredPosition.y);

        // Each overlay object needs a CanvasGroup; the fades take roughly fadeSpeed seconds.
        gazePlotOverlay.GetComponent<CanvasGroup>().alpha = Mathf.SmoothDamp(gazePlotOverlay.GetComponent<CanvasGroup>().alpha, targetGazePlotAlpha, ref refGazePlotAlpha, fadeSpeed);
        heatMapOverlay.GetComponent<CanvasGroup>().alpha = Mathf.SmoothDamp(heatMapOverlay.GetComponent<CanvasGroup>().alpha, targetHeatMapAlpha, ref refHeatMapAlpha, fadeSpeed);

        // Left Alt must be held while the digit key goes down in this frame; the callback is
        // called directly, so the grey-out image and the fade target follow the flipped toggle.
        if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKeyDown(KeyCode.Alpha1))
        {
            heatMapToggle.isOn = !heatMapToggle.isOn;
            OnToggleHeatMap(heatMapToggle.isOn);
        }

        if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKeyDown(KeyCode.Alpha2))
        {
            gazePlotToggle.isOn = !gazePlotToggle.isOn;
            OnToggleGazePlot(gazePlotToggle.isOn);
        }

        if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKeyDown(KeyCode.Alpha3))
        {
            // Flips the grid pattern directly and leaves ShowGrid unchanged.
            gridPattern.SetActive(!gridPattern.activeSelf);
        }

        if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKeyDown(KeyCode.Alpha4))
        {
            // Flips the panel without raising OnDisableMainContent, unlike
            // OnAnalyticsButtonPressed.
            isAnalyticsPanelOpen = !isAnalyticsPanelOpen;
        }
    }

    /// <summary>
    /// Flips the panel, then tells listeners whether to disable the main content: true when the
    /// panel is now open. On opening, it also resets the gaze plot fade target from the toggle's
    /// current state.
    /// </summary>
    public void OnAnalyticsButtonPressed()
    {
        Open();


        if (isAnalyticsPanelOpen)
        {
            targetGazePlotAlpha = gazePlotToggle.isOn ? gazePlotAlpha : 0;
            OnDisableMainContent.Invoke(true);
        }
        else
        {
            OnDisableMainContent.Invoke(false);
        }

    }
    /// <summary>
    /// Only flips the flag; Update performs the actual slide.
    /// </summary>
    public void Open()
    {
        isAnalyticsPanelOpen = !isAnalyticsPanelOpen;
    }

    /// <summary>
    /// The grey-out image covers the controls while the overlay is off; the overlay fades to
    /// heatMapAlpha or 0 and is never deactivated.
    /// </summary>
    public void OnToggleHeatMap(bool state)
    {
        imageGreyOutHeatMapControls.gameObject.SetActive(!state);
        targetHeatMapAlpha = state ? heatMapAlpha : 0;
    }

    public void OnToggleGazePlot(bool state)
    {
        imageGreyOutGazePlotControls.gameObject.SetActive(!state);
        targetGazePlotAlpha = state ? gazePlotAlpha : 0;
    }

    /// <summary>
    /// Unlike the other two overlays, this one is shown or hidden at once with SetActive, with no
    /// fade.
    /// </summary>
    public void OnToggleCircadiumRhythm(bool state)
    {
        imageGreyOutCircadianControls.gameObject.SetActive(!state);
        circadiumRhythmOverlay.SetActive(state);
    }

    public void OnMapsReset()
    {
        playRecHandler.OnReset();
    }

    public void SetFixationRadius(float value)
    {
        gazePlot.fixationRadiusInPixels = value;
        textGazePlotFixationRadiusInPx.text = value.ToString() + "px";
    }
    /// <summary>
    /// Inverse of the mapping in Start: a slider value of 30 with maxValue 100 gives burnRate 70,
    /// so a higher temperature means a lower burn rate.
    /// </summary>
    public void SetHeatMapBurnRate(float value)
    {
        heatMap.burnRate = sliderHeatMapTemperature.maxValue - value;
        textHeatMapTemperature.text = value.ToString();
    }

    /// <summary>
    /// The rate change itself is delegated to PlayRecordHandler; the label only adds Hz.
    /// </summary>
    public void SetRecPlyFrequency(float value)
    {
        playRecHandler.OnPlotFrequencyChanged(value);
        textPlotFrequency.text = value.ToString() + "Hz";
    }


}
