/*
 * Holds analytics settings in public fields and pushes them into the overlay handler, the gaze
 * plot, the heat map and the play/record handler. OnInit applies them and starts recording. It
 * runs from Start and again from OnOpen, and GazeAnalyticsSceneHandler calls it after filling the
 * fields from the configuration. Left Alt+7 and Left Alt+8 toggle the scrub bar and the panel at
 * run time.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasAnalyticsHandler : MonoBehaviour
{
    [SerializeField]
    AnalyticsOverlayHandler analyticsOverlayHandler;
    [SerializeField]
    GameObject analyticsOverlayButton;
    [SerializeField]
    GameObject analyticsPanel;
    [SerializeField]
    GameObject scrubBar;
    [SerializeField]
    CanvasGroup gazePlotCanvasGroup;
    [SerializeField]
    CanvasGroup heatMapCanvasGroup;
    [SerializeField]
    GazePlot gazePlot;
    [SerializeField]
    PlayRecordHandler playRecordHandler;
    [SerializeField]
    HeatMap heatMap;
    public bool DisplayAnalyticsTab = true;
    public bool ShowAnalyticsPanel = true;
    public bool ShowScrubBar = true;
    public bool ShowGrid = true;
    public bool SlideIn = true;
    public bool ShowFixationCount = true;
    public float fixationRadiusInPixels = 15;
    public float gazePointRecordFrequency = 30;
    public int recordBufferLengthInSeconds = 10;
    public float gazePlotAlpha = 0.5f;
    public float heatMapAlpha = 0.5f;
    public float heatMapHeat = 20;

    // Start is called before the first frame update
    void Start()
    {
        OnInit();
    }

    /// <summary>
    /// Chooses which overlay to show from a name, and any other string turns both off. The settings
    /// are then reapplied and the panel is flipped, so a second call while the panel is open closes
    /// it.
    /// </summary>
    public void OnOpen(string strMap)
    {
        if (strMap == "HeatMap")
        {
            analyticsOverlayHandler.OnToggleHeatMap(true);
            analyticsOverlayHandler.OnToggleGazePlot(false);
        }
        else if (strMap == "GazePlot")
        {
            analyticsOverlayHandler.OnToggleHeatMap(false);
            analyticsOverlayHandler.OnToggleGazePlot(true);
        }
        else
        {
            analyticsOverlayHandler.OnToggleHeatMap(false);
            analyticsOverlayHandler.OnToggleGazePlot(false);
        }
        OnInit();
        analyticsOverlayHandler.Open();

    }

    public void OnInit()
    {
        analyticsOverlayButton.SetActive(DisplayAnalyticsTab);
        analyticsPanel.SetActive(ShowAnalyticsPanel);
        scrubBar.SetActive(ShowScrubBar);

        gazePlot.showFixationCount = ShowFixationCount;
        gazePlot.fixationRadiusInPixels = fixationRadiusInPixels;

        playRecordHandler.BackLogTimeInSeconds = recordBufferLengthInSeconds;
        playRecordHandler.updateRate = gazePointRecordFrequency;
        // Recording is restarted each time OnInit runs, after the buffer length and rate are set.
        playRecordHandler.OnRecord();

        // The overlay handler reads ShowGrid only in its Start; SlideIn and the two alphas are
        // read when the panel moves or a toggle fires.
        analyticsOverlayHandler.ShowGrid = ShowGrid;
        analyticsOverlayHandler.SlideIn = SlideIn;
        analyticsOverlayHandler.gazePlotAlpha = gazePlotAlpha;
        analyticsOverlayHandler.heatMapAlpha = heatMapAlpha;

        // Heat becomes burn rate as 100 minus heat, so the default 20 gives 80.
        heatMap.burnRate = 100 - heatMapHeat;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKeyDown(KeyCode.Alpha7))
        {
            ShowScrubBar = !ShowScrubBar;
            scrubBar.SetActive(ShowScrubBar);    
        }
        
        if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKeyDown(KeyCode.Alpha8))
        {
            ShowAnalyticsPanel = !ShowAnalyticsPanel;
            analyticsPanel.SetActive(ShowAnalyticsPanel);
        }
    }

}
