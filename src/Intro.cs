/*
 * Runs the intro screen. Start applies the intro configuration to the headings, logo, theme and
 * gaze bubble, then loads carousel images from a StreamingAssets subfolder, one per frame. Update
 * waits briefly for the eye tracker, swaps the disabled begin button for the live one once
 * connected, and advances the carousel on a timer or the N key. The begin handler can record a
 * one-point calibration offset before changing scene, and OnDestroy restores the saved gaze bubble
 * state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;


public class Intro : MonoBehaviour
{
    [SerializeField]
    private CarouselScrollView scrollView;
    [SerializeField]
    private GameObject helpPopupPrefab;
    public GazeAwareUnityButton beginButton;
    public GameObject disabledBeginButton;
    public GameObject warningText;
    public TMP_Text licenseExpiryDays;
    public GameObject TobiiLogo;
    public GameObject DimPanel;
    public Text headingText;
    public Text subHeadingText;

    float _progressTimer;
    /// <summary>
    /// Seconds that Update waits for a connection before going on with the buttons and the
    /// carousel; it is never reset.
    /// </summary>
    float connectionTimeOut = 2f;

    IntroConfiguration _config;
    StreamEngineDevice _streamEngineDevice;
    bool saveGazeBubbleOnOffState;

    public DeviceOverridesUI deviceOverridesUI;

    private IEnumerator Start()
    {
        if (_streamEngineDevice == null)
            _streamEngineDevice = Singleton<StreamEngineDevice>.Instance;

        _config = Singleton<ConfigurationManager>.Instance.LoadedConfig.IntroConfiguration;

        headingText.text = _config.SceneHeadingText;
        subHeadingText.text = _config.SceneSubHeadingText;

        TobiiLogo.SetActive(_config.ShowTobiiLogo);
        DimPanel.SetActive(_config.DimBackground);

        // Light and Dark force a theme; any other value falls back to the global light-theme
        // setting.
        if (_config.Theme == "Light")
        {
            GetComponent<ChangeTheme>().SetOverrideTheme(true);
        }
        else if (_config.Theme == "Dark")
        {
            GetComponent<ChangeTheme>().SetOverrideTheme(false);
        }
        else
        {
            GetComponent<ChangeTheme>().SetTheme(Singleton<ConfigurationManager>.Instance.LoadedConfig.ConfigConfiguration.UseLightTheme); 
        }

        saveGazeBubbleOnOffState = Singleton<SceneHandler>.Instance.GetGazeBubbleState();

        // A false default leaves the bubble as it was rather than turning it off.
        if (_config.DefaultGazeBubbleState)
        {
            Singleton<SceneHandler>.Instance.ShowGazeBubble(_config.DefaultGazeBubbleState);
        }

        licenseExpiryDays.text = _streamEngineDevice.tobiiLicenseReader.text_Expiry + " tobii.showcase.health.assessment. v" + Application.version;

        if (_config.ImageFolderPath == "")
        {
            Debug.LogError("Intro scene. No image folder path set in configuration file, using default graphic.");
        }
        else
        { 
            // The extension match is case-sensitive, so only all-lowercase or all-uppercase
            // endings are accepted; a file ending in .Jpg is skipped.
            IEnumerable<string> imageFiles = Directory.EnumerateFiles(System.IO.Path.Combine(Application.streamingAssetsPath, _config.ImageFolderPath), "*.*").Where(f => f.EndsWith(".jpeg") 
            || f.EndsWith(".jpg") 
            || f.EndsWith(".gif") 
            || f.EndsWith(".png")
            || f.EndsWith(".JPEG")
            || f.EndsWith(".JPG")
            || f.EndsWith(".GIF")
            || f.EndsWith(".PNG"));

            List<ScrollCell> cellData = new List<ScrollCell>(); 

            foreach (string file in imageFiles)
            {
                cellData.Add(new ScrollCell { Message = System.IO.Path.GetFileName(file), Texture = ConfigurationManager.LoadTexture(file)});
                // Yields after each file so that one texture loads per frame. The carousel stays
                // empty until the loop ends.
                yield return null;
            }

            scrollView.UpdateData(cellData); 
            scrollView.enabled = true;
        }     
    }

    void Update()
    {
        // During the first two seconds without a connection, Update returns early, so the carousel
        // does not advance. After that, the log line below repeats every frame while the tracker
        // is still disconnected.
        if (!_streamEngineDevice.IsConnected && connectionTimeOut > 0f) // wait for a few seconds
        {
            connectionTimeOut -= Time.deltaTime;
            return;
        }
        
        if (!_streamEngineDevice.IsConnected && connectionTimeOut <= 0f)
        {
            Debug.Log("Intro scene failed to find connection to eye tracker.");
        }

        
        bool connecting = !_streamEngineDevice.IsConnected;

        disabledBeginButton.SetActive(connecting);
        warningText.SetActive(connecting);
        beginButton.gameObject.SetActive(!connecting);
        beginButton.isEnabled = _config.GazeResponsiveStartBtn;
        _progressTimer += Time.deltaTime;

        // The N key, or ProgressDelay seconds passing, moves to the next item, passes the Loop
        // setting along and restarts the timer.
        if (Input.GetKeyDown(KeyCode.N) || _progressTimer > _config.ProgressDelay)
        {
            scrollView.ScrollToNext(_config.Loop);

            _progressTimer = 0;
        }
    }

    public void HandleBeginButton()
    {
        if (_config.OnePointCalibration)
        {
            Vector3 temp = Camera.main.WorldToScreenPoint(beginButton.transform.position);
            // Converts to 0 to 1 coordinates with the origin at the top left. For example, a
            // button at pixel (960, 270) on a 1920x1080 screen gives (0.5, 0.75).
            Vector2 pos = new Vector2(temp.x / Screen.width, (Screen.height - temp.y) / Screen.height);
            Singleton<StreamEngineDevice>.Instance.SetOnePointCalibrationOffset(pos);
        }

        Singleton<SceneHandler>.Instance.ChangeScene();        
    }

    public void OnHelpButtonPressed()
    {
        deviceOverridesUI.ToggleDeviceOverridesUI();
    }

    private void OnDestroy()
    {
        if (Singleton<SceneHandler>.Instance != null && Singleton<SceneHandler>.IsInitialized)
            Singleton<SceneHandler>.Instance.ShowGazeBubble(saveGazeBubbleOnOffState);
    }

    public void OnThemeChange(bool light)
    {
        GetComponent<ChangeTheme>().SetTheme(light);       
    }
}
