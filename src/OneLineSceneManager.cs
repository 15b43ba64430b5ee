/*
 * Sets up the one-line scene. It applies the saved theme, waits for the tracker to connect, and
 * hides the gaze bubble after recording its previous state. It then creates an analytics overlay
 * configured from OneLineConfiguration and opens it on the heat map. Buttons switch views through
 * OnGazeReveal and themes through OnThemeChange, and OnDestroy puts the gaze bubble back to the
 * state recorded in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OneLineSceneManager : MonoBehaviour
{
    private bool? saveGazeBubbleOnOffState = null; // null until Start has read it after the tracker connected

    [SerializeField]
    private GameObject analyticsOverlayPrefab = null;
    private CanvasAnalyticsHandler canvasAnalyticsHandler = null;

    [SerializeField]
    private GameObject analyticsButtons = null;
    [SerializeField]
    private GameObject nexusButtons = null;
    [SerializeField]
    private GameObject et5Buttons = null;
    [SerializeField] private Camera camera;

    private OneLineConfiguration _config;
    private StreamEngineDevice _streamEngineDevice;
    Vector3 V3degrees;
    Vector3 rotationOffset;

    IEnumerator Start()
    {
        _config = ConfigurationManager.Instance.LoadedConfig.OneLineConfiguration;
        // Runs before the tracker wait, while canvasAnalyticsHandler is still null, so only the
        // theme and the camera colour change here; the overlay's heat is set further down.
        OnThemeChange(ConfigurationManager.Instance.LoadedConfig.ConfigConfiguration.UseLightTheme);

        _streamEngineDevice = StreamEngineDevice.Instance;
        while (_streamEngineDevice.IsConnected == false)
        {
            yield return null;
        }

        // Recorded before hiding so OnDestroy can restore it; if the scene is destroyed before
        // this point, nothing is restored.
        saveGazeBubbleOnOffState = SceneHandler.Instance.GetGazeBubbleState();
        SceneHandler.Instance.ShowGazeBubble(false);

        analyticsButtons.SetActive(true);

        string tobiiDeviceName = new string("");
        _streamEngineDevice.GetTobiiDeviceName(out tobiiDeviceName);
        _streamEngineDevice.GetTobiiDeviceName(out tobiiDeviceName);

        GameObject analyticsOverlay = Instantiate(analyticsOverlayPrefab, transform);

        if (analyticsOverlay != null)
        {
            canvasAnalyticsHandler = analyticsOverlay.GetComponent<CanvasAnalyticsHandler>();
            if (canvasAnalyticsHandler != null)
            {
                canvasAnalyticsHandler.DisplayAnalyticsTab = false;
                canvasAnalyticsHandler.ShowAnalyticsPanel = false;
                canvasAnalyticsHandler.ShowScrubBar = false;
                // The overlay canvas uses the main camera, not the serialized camera field.
                canvasAnalyticsHandler.GetComponent<Canvas>().worldCamera = Camera.main;
                canvasAnalyticsHandler.SlideIn = false;

                canvasAnalyticsHandler.ShowGrid = false;
                canvasAnalyticsHandler.ShowFixationCount = false;
                canvasAnalyticsHandler.gazePlotAlpha = 0.1f;

                canvasAnalyticsHandler.fixationRadiusInPixels = _config.FixationRadiusInPixels;
                canvasAnalyticsHandler.gazePointRecordFrequency = _config.GazePointRecordFrequency;
                canvasAnalyticsHandler.recordBufferLengthInSeconds = _config.RecordBufferLengthInSeconds;
                // The light theme uses a fixed heat of 8 instead of the configured value, the same
                // rule OnThemeChange applies.
                canvasAnalyticsHandler.heatMapHeat = ConfigurationManager.Instance.LoadedConfig.ConfigConfiguration.UseLightTheme ? 8f : _config.HeatMapHeat;
                // Every setting is assigned before OnInit and OnOpen are called, and the heat map
                // is the first view opened.
                canvasAnalyticsHandler.OnInit();
                canvasAnalyticsHandler.OnOpen("HeatMap");
            }
        }
    }

    private void Update()
    {
    }

    void LateUpdate()
    {
    }

    void OnDestroy()
    {
        // Restores the bubble only when SceneHandler is initialized and Start got far enough to
        // record the state; otherwise the bubble is left as it is.
        if (SceneHandler.IsInitialized && saveGazeBubbleOnOffState.HasValue)
        {
            SceneHandler.Instance.ShowGazeBubble(saveGazeBubbleOnOffState.Value);
        }
    }
    public void OnGazeReveal(string strMap)
    {
        // Only the GazeBubble view shows the bubble and every other map name hides it; the name is
        // also passed on to the overlay.
        if (strMap == "GazeBubble")
        {
            SceneHandler.Instance.ShowGazeBubble(true);
        }
        else
        {
            SceneHandler.Instance.ShowGazeBubble(false);
        }
        if (canvasAnalyticsHandler != null)
        {
            canvasAnalyticsHandler.OnOpen(strMap);
        }
    }
    public void OnThemeChange(bool light)
    {
        GetComponent<ChangeTheme>().SetTheme(light);
        if (canvasAnalyticsHandler != null)
        {
            // Keeps the overlay's heat in step with the theme once the overlay exists.
            canvasAnalyticsHandler.heatMapHeat = light ? 8f : _config.HeatMapHeat;
        }
        camera.backgroundColor = light ? Color.white : Color.black;
    }
}
