/*
 * Persistent controller that drives navigation through the configured scene order. Start waits for
 * the eye tracker to connect, derives design-guide and device flags, and loads the first
 * configured scene; from then on _currentSceneIndex is the single position in SceneOrder that
 * ChangeScene, PreviousScene and ChangeSceneByName move and that GetCurrentSceneName reads. Update
 * turns key presses into delayed scene changes, bubble and theme toggles, the configuration
 * shortcut and quitting. After every navigation and every finished scene load but the configuration
 * shortcut's, HandleNaviPaneAndGazeBubbleVisibility shows or hides the navigation pane and marks whether the
 * scene draws its own gaze bubble, and statistics are recorded throughout.
 */
using System;
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Carries the new SceneOrder index to listeners; Serializable so it can be wired in the Inspector.
/// </summary>
[Serializable]
public class SceneChangeEvent : UnityEvent<int>
{
}

/// <summary>
/// As the Singleton instance it persists across scene loads, so its fields keep their values while
/// demo scenes come and go.
/// </summary>
public class SceneHandler : Singleton<SceneHandler>
{
    public KeyCode QuitApplicationKeyCode = KeyCode.Escape;
    public KeyCode NextSceneKeyCode = KeyCode.N;
    public KeyCode PreviousSceneKeyCode = KeyCode.P;
    /// <summary>
    /// Either configuration key, held together with ModifierKeyCode, loads the configuration scene
    /// at build index 0.
    /// </summary>
    public KeyCode ConfigurationKeyCode1 = KeyCode.K;
    public KeyCode ConfigurationKeyCode2 = KeyCode.J;
    /// <summary>
    /// Modifier for the next, previous and configuration shortcuts only; the G, Q and L shortcuts
    /// accept either control key, and U tests left control.
    /// </summary>
    public KeyCode ModifierKeyCode = KeyCode.LeftControl;

    public SceneChangeEvent OnSceneChange = new SceneChangeEvent();
    public UnityEvent OnNewSceneLoaded = new UnityEvent();

    /// <summary>
    /// Set only by CalibrateOnly and never cleared here; while true, every navigation method lands
    /// on the Gaze Calibration entry.
    /// </summary>
    private bool _isOnlyCalibrate;
    /// <summary>
    /// Set in Start when Accuracy And Precision is the first or second configured scene; the pane
    /// is then hidden in calibration and in that scene.
    /// </summary>
    public bool isUIDesignGuide = false;
    /// <summary>
    /// Same rule as isUIDesignGuide, for a Design Guide entry.
    /// </summary>
    public bool isSimpleDesignGuide = false;
    /// <summary>
    /// Name of the scene left by the most recent navigation; Start seeds it with the first
    /// configured scene.
    /// </summary>
    public string previousSceneName = "";
    /// <summary>
    /// Position in SceneOrder of the current or target scene; starts at 0, which matches the first
    /// scene Start loads.
    /// </summary>
    private int _currentSceneIndex;

    public GameObject noTrackerFoundWarningCanvas;

    public RectTransform naviPane;

    /// <summary>
    /// SmoothDamp time in seconds for easing smoothedNaviPaneY towards targetNaviPaneY.
    /// </summary>
    private float smoothingNaviPaneY = 0.05f;
    /// <summary>
    /// The pane's resting local Y, captured once in Start; every visibility update resets the
    /// target to it.
    /// </summary>
    float saveNaviPaneY;
    float targetNaviPaneY;
    float smoothedNaviPaneY;
    float refNaviPaneY;

    private StreamEngineDevice _streamEngineDevice;

    public G2OMHandler g2omHandler;

    public GazeBubbleHandler gazeBubbleHandlerBlue;
    public GazeBubbleHandler gazeBubbleHandlerGreen;

    private bool isNexus = false;
    /// <summary>
    /// True from the configuration shortcut until a navigation method clears it; blocks the
    /// arrow-key shortcuts while set.
    /// </summary>
    private bool configSceneIsOpen = false;

    /// <summary>
    /// Raised just before the configuration shortcut loads build index 0.
    /// </summary>
    public bool dontDestroyStreamEngineDevice = false;

    /// <summary>
    /// Raised by FullScreen with the requested state, and only when a navigation pane is assigned.
    /// </summary>
    public UnityEvent<bool> OnFullScreen;

    private IEnumerator Start()
    {
        // Statistics are started first so the startup event below can be recorded.
        StatisticsRecorder.Initialize();

        _streamEngineDevice = StreamEngineDevice.Instance;

        // Yields one frame at a time until the device reports a connection; nothing below runs,
        // and no scene is loaded, until then.
        while (!_streamEngineDevice.IsConnected)
        {
            yield return null;
        }

        // The null-conditional passes null as the detail when no device info comes back.
        StatisticsRecorder.Record("startup.done", _streamEngineDevice.GetDeviceInfoForStatistics()?[7]);

        // First throws on an empty SceneOrder, so at least one scene must be configured.
        var firstScene = ConfigurationManager.Instance.LoadedConfig.SceneOrder.First();
        previousSceneName = firstScene;

        Scene scene = SceneManager.GetActiveScene();

        // Only the first two entries are checked; a design guide later in the order does not set
        // the flag.
        if ((firstScene == "Accuracy And Precision") || ((ConfigurationManager.Instance.LoadedConfig.SceneOrder.Count > 1) && (ConfigurationManager.Instance.LoadedConfig.SceneOrder[1] == "Accuracy And Precision")))
        {
            isUIDesignGuide = true;
        }
        if ((firstScene == "Design Guide") || ((ConfigurationManager.Instance.LoadedConfig.SceneOrder.Count > 1) && (ConfigurationManager.Instance.LoadedConfig.SceneOrder[1] == "Design Guide")))
        {
            isSimpleDesignGuide = true;
        }

        string name = "";

        _streamEngineDevice.GetTobiiDeviceName(out name);
                
        // The device counts as Nexus only when a name is returned and it equals SENSE or NEXUS;
        // otherwise isNexus stays false.
        if (_streamEngineDevice.GetTobiiDeviceName(out name))
        {
            isNexus = (name == "SENSE") || (name == "NEXUS");          
        }

        if (naviPane != null)
        {
            naviPane.GetComponent<NaviPane>().SetForNexus(isNexus);
        }

        if (naviPane != null)
        {
            // Saved, target and smoothed values all begin at the pane's current Y, so the
            // smoothing starts at rest.
            saveNaviPaneY = smoothedNaviPaneY = targetNaviPaneY = naviPane.localPosition.y;
        }

        // When the active scene already is the first configured one, nothing is loaded here.
        if (firstScene != scene.name)
        {
            // Canvases outside this object's hierarchy are disabled so the current scene's UI is
            // hidden while the first scene loads.
            foreach (Canvas canvas in FindObjectsOfType<Canvas>())
            {
                if (canvas.transform.root != transform)
                {
                    canvas.enabled = false;
                }
            }

            yield return null;

            // _currentSceneIndex is still 0 here, so visibility is set for the first scene before
            // it loads.
            HandleNaviPaneAndGazeBubbleVisibility();
            SceneManager.LoadScene(firstScene);
        }
        // Subscribed only after the initial load is requested; OnDestroy removes the handler.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void Update()
    {
        // Arrow keys need no modifier but are ignored while the configuration scene is open; the
        // change runs 0.11 s later through Invoke.
        if (Input.GetKeyDown(KeyCode.RightArrow) && configSceneIsOpen == false)
        {
            Invoke(nameof(ChangeScene), 0.11f);
        }
        if (Input.GetKeyDown(KeyCode.LeftArrow) && configSceneIsOpen == false)
        {
            Invoke(nameof(PreviousScene), 0.11f);
        }

        // These shortcuts are gated instead by the current SceneOrder entry not being Config
        // Scene, which needs _currentSceneIndex to be in range.
        if (Input.GetKeyDown(NextSceneKeyCode) && (Input.GetKey(ModifierKeyCode) &&
                                                   ConfigurationManager.Instance.LoadedConfig.SceneOrder[_currentSceneIndex] !=
                                                   "Config Scene"))
        {
            Invoke(nameof(ChangeScene), 0.11f);
        }
        if (Input.GetKeyDown(PreviousSceneKeyCode) && (Input.GetKey(ModifierKeyCode) &&
                                                       ConfigurationManager.Instance.LoadedConfig.SceneOrder[
                                                           _currentSceneIndex] != "Config Scene"))
        {
            Invoke(nameof(PreviousScene), 0.11f);
        }

        // Wipes every PlayerPrefs key for this application.
        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.U))
        {
            PlayerPrefs.DeleteAll();
        }

        // The configuration shortcut is ignored in calibrate-only mode as flagged by
        // ConfigurationManager.
        if (!ConfigurationManager.Instance.bIsCalibrateOnly)
        {
            if (Input.GetKeyDown(ConfigurationKeyCode1) || Input.GetKeyDown(ConfigurationKeyCode2))
            {
                if (Input.GetKey(ModifierKeyCode))
                {
                    dontDestroyStreamEngineDevice = true;
                    // Loads build index 0 synchronously, replacing the current scene;
                    // _currentSceneIndex is left as it was, and the next navigation clears
                    // configSceneIsOpen.
                    SceneManager.LoadScene(0);

                    configSceneIsOpen = true;

                    // deactivate navi pane when changing to config scene
                    if (naviPane != null)
                    {
                        naviPane.transform.parent.gameObject.SetActive(false);
                    }
                }
            }
        }

        // G toggles the blue bubble and Q the green one, flipping its state on every press.
        if (Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl))
        {
            if (Input.GetKeyDown(KeyCode.G))
            {
                if (gazeBubbleHandlerBlue != null)
                {
                    gazeBubbleHandlerBlue.bEnabled = !gazeBubbleHandlerBlue.bEnabled;
                }
            }
        }

        if (Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl))
        {
            if (Input.GetKeyDown(KeyCode.Q))
            {
                if (gazeBubbleHandlerGreen != null)
                {
                    gazeBubbleHandlerGreen.bEnabled = !gazeBubbleHandlerGreen.bEnabled;
                }
            }
        }

        // Statistics are recorded and closed before QuitApp, which may load the Quit scene instead
        // of exiting.
        if (Input.GetKeyDown(QuitApplicationKeyCode))
        {
            //record quitting event
            StatisticsRecorder.Record("quitting.app", "quit");
            //close main stats csv
            StatisticsRecorder.Close();
            QuitApp();
        }

        if (Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl))
        {
            if (Input.GetKeyDown(KeyCode.L))
            {
                // Flips the theme flag in the loaded configuration and pushes it to every
                // SceneThemeChangeHandler found in loaded scenes.
                ConfigurationManager.Instance.LoadedConfig.ConfigConfiguration.UseLightTheme = !ConfigurationManager.Instance.LoadedConfig.ConfigConfiguration.UseLightTheme;
                var sceneThemeHandler = FindObjectsOfType<SceneThemeChangeHandler>();
                foreach (var themeHandler in sceneThemeHandler)
                {
                    themeHandler.ChangeTheme(ConfigurationManager.Instance.LoadedConfig.ConfigConfiguration.UseLightTheme);
                }
            }
        }

        // Runs every frame, so a new target is reached in roughly smoothingNaviPaneY seconds.
        smoothedNaviPaneY = Mathf.SmoothDamp(smoothedNaviPaneY, targetNaviPaneY, ref refNaviPaneY, smoothingNaviPaneY);
    }

    /// <summary>
    /// Turns on calibrate-only mode for the rest of this object's life; no method here turns it
    /// off.
    /// </summary>
    public void CalibrateOnly()
    {
        _isOnlyCalibrate = true;
    }

    /// <summary>
    /// Advances to the next SceneOrder entry with wrap-around, e.g. with five scenes index 4
    /// becomes 0; in calibrate-only mode it jumps to Gaze Calibration, where IndexOf yields -1 if
    /// that entry is missing and the lookup below throws.
    /// </summary>
    public void ChangeScene()
    {
        //save the last scene
        previousSceneName = GetCurrentSceneName();

        //reset noise
        _streamEngineDevice.SetPercentileNoise(0.0f);

        Debug.Log("_currentSceneIndex: " + _currentSceneIndex.ToString());

        if (_isOnlyCalibrate)
        {
            _currentSceneIndex = ConfigurationManager.Instance.LoadedConfig.SceneOrder.IndexOf("Gaze Calibration");
        }
        else
        {
            _currentSceneIndex = (_currentSceneIndex + 1) % ConfigurationManager.Instance.LoadedConfig.SceneOrder.Count;
        }

        // The load is asynchronous, so the event and visibility update below run for the target
        // index before the scene has finished loading; OnSceneLoaded repeats the visibility update
        // once it has.
        SceneManager.LoadSceneAsync(ConfigurationManager.Instance.LoadedConfig.SceneOrder[_currentSceneIndex]);

        OnSceneChange?.Invoke(_currentSceneIndex);

        HandleNaviPaneAndGazeBubbleVisibility();

        configSceneIsOpen = false;
    }

    /// <summary>
    /// Runs for every scene load after Start subscribes, including the configuration scene, and
    /// records the loaded scene's name rather than a SceneOrder entry.
    /// </summary>
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // The configuration shortcut keeps the pane hidden; _currentSceneIndex still names the scene left.
        if (!configSceneIsOpen)
            HandleNaviPaneAndGazeBubbleVisibility();
        //record change scene event
        StatisticsRecorder.Record("changing.scene", scene.name);
        OnNewSceneLoaded.Invoke();
    }

    /// <summary>
    /// Steps back with wrap-around: with five scenes index 0 is raised to 5, then 5 - 1 gives 4;
    /// index 3 simply gives 2.
    /// </summary>
    public void PreviousScene()
    {
        //save the last scene
        previousSceneName = GetCurrentSceneName();

        //reset noise
        _streamEngineDevice.SetPercentileNoise(0.0f);

        if (_currentSceneIndex == 0)
        {
            _currentSceneIndex = ConfigurationManager.Instance.LoadedConfig.SceneOrder.Count;
        }
        _currentSceneIndex = (_currentSceneIndex - 1) % ConfigurationManager.Instance.LoadedConfig.SceneOrder.Count;

        // Calibrate-only mode overrides the step, as in ChangeScene.
        if (_isOnlyCalibrate)
        {
            _currentSceneIndex = ConfigurationManager.Instance.LoadedConfig.SceneOrder.IndexOf("Gaze Calibration");
        }

        //record change scene event
        StatisticsRecorder.Record("changing.scene", ConfigurationManager.Instance.LoadedConfig.SceneOrder[_currentSceneIndex]);

        SceneManager.LoadSceneAsync(ConfigurationManager.Instance.LoadedConfig.SceneOrder[_currentSceneIndex]);

        OnSceneChange?.Invoke(_currentSceneIndex);

        HandleNaviPaneAndGazeBubbleVisibility();

        configSceneIsOpen = false;
    }



    /// <summary>
    /// Looks up sceneName in SceneOrder; with duplicates the last match wins, and with no match the
    /// index stays put so the current entry is reloaded.
    /// </summary>
    public void ChangeSceneByName(string sceneName)
    {
        //save the last scene
        previousSceneName = GetCurrentSceneName();

        //reset noise
        _streamEngineDevice.SetPercentileNoise(0.0f);

        //exit app
        if (sceneName == "Quit")
        {
            // Quit is handled before the lookup, so the index, events and visibility stay
            // untouched.
            SceneManager.LoadSceneAsync("Quit");
            return; // stop here
        }

        //load the normal scenes
        for (int i = 0; i < ConfigurationManager.Instance.LoadedConfig.SceneOrder.Count; i++)
        {
            if (ConfigurationManager.Instance.LoadedConfig.SceneOrder[i] == sceneName)
            {
                // configSceneIsOpen is cleared only when a match is found.
                configSceneIsOpen = false;
                _currentSceneIndex = i;
            }
        }

        if (_isOnlyCalibrate)
        {
            _currentSceneIndex = ConfigurationManager.Instance.LoadedConfig.SceneOrder.IndexOf("Gaze Calibration");
        }

        //record change scene event
        StatisticsRecorder.Record("changing.scene", ConfigurationManager.Instance.LoadedConfig.SceneOrder[_currentSceneIndex]);

        SceneManager.LoadSceneAsync(ConfigurationManager.Instance.LoadedConfig.SceneOrder[_currentSceneIndex]);

        OnSceneChange?.Invoke(_currentSceneIndex);

        HandleNaviPaneAndGazeBubbleVisibility();
    }

    /// <summary>
    /// Returns the entry at _currentSceneIndex, or No scene found when the index is out of range,
    /// e.g. -1 after a failed IndexOf; that text matches no named case in the visibility switch.
    /// </summary>
    public string GetCurrentSceneName()
    {
        for (int i = 0; i < ConfigurationManager.Instance.LoadedConfig.SceneOrder.Count; i++)
        {
            if (_currentSceneIndex == i)
            {
                return ConfigurationManager.Instance.LoadedConfig.SceneOrder[i];
            }
        }

        return "No scene found";
    }

    /// <summary>
    /// From Gaze Calibration the app goes to the Quit scene instead of exiting directly.
    /// </summary>
    public void QuitApp()
    {
        if (GetCurrentSceneName() == "Gaze Calibration")
        {
            ChangeSceneByName("Quit");
            return;
        }

        Application.Quit();
    }

    /// <summary>
    /// Works from the index, not the active scene, so it reflects the target of a pending load.
    /// </summary>
    private void HandleNaviPaneAndGazeBubbleVisibility()
    {
        // The target is reset to the saved resting Y on every call.
        targetNaviPaneY = saveNaviPaneY;

        // Configure NaviPane and GazeBubble visibility depending on the currently loaded scene
        switch (GetCurrentSceneName())
        {
            case "Intro":
            case "Outro":
                // no Navi Pane in Intro and Outro
                if (naviPane != null)
                {
                    naviPane.transform.parent.gameObject.SetActive(false);
                }
                break;

            case "Display Setup":
                // no Navi Pane in Display Setup
                if (naviPane != null)
                {
                    naviPane.transform.parent.gameObject.SetActive(false);
                }
                break;

            // Without a design guide this case changes nothing, so the pane keeps whatever state
            // it had.
            case "Gaze Calibration":
                // no Navi Pane in Gaze Calibration when a design guide is used
                if ((isUIDesignGuide || isSimpleDesignGuide) && naviPane != null)
                {
                    naviPane.transform.parent.gameObject.SetActive(false);
                }
                break;

            // Here and in Design Guide the blue handler is told the scene draws its own bubble;
            // only the default branch clears that again.
            case "Accuracy And Precision":
                // handle UI Design Guide
                if (gazeBubbleHandlerBlue != null)
                    gazeBubbleHandlerBlue.bSceneHasOwnGazeBubble = true;
                if (isUIDesignGuide && naviPane != null)
                {
                    naviPane.transform.parent.gameObject.SetActive(false);
                }
                break;

            case "Design Guide":
                // handle simple Design Guide
                if (gazeBubbleHandlerBlue != null)
                    gazeBubbleHandlerBlue.bSceneHasOwnGazeBubble = true;
                if (isSimpleDesignGuide && naviPane != null)
                {
                    naviPane.transform.parent.gameObject.SetActive(false);
                }
                break;

            // Only this branch shows the pane; the named cases above can only hide it.
            default:
                // default behaviour: have Navi Pane & gaze bubbles in other scenes
                if (naviPane != null)
                {
                    naviPane.transform.parent.gameObject.SetActive(true);
                }
                if (gazeBubbleHandlerBlue != null)
                    gazeBubbleHandlerBlue.bSceneHasOwnGazeBubble = false;
                break;
        }

        // have no Navi Pane if there is only one game scene
        if (ConfigurationManager.Instance.LoadedConfig.SceneOrder.Count <= 1)
        {
            // A SceneOrder with one entry or none hides the pane whatever the switch decided.
            if (naviPane != null)
            {
                naviPane.transform.parent.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Full screen means hiding the pane's parent; with no pane assigned nothing happens and
    /// OnFullScreen is not raised.
    /// </summary>
    public void FullScreen(bool state)
		{
            if (naviPane != null)
            {
                naviPane.transform.parent.gameObject.SetActive(!state);
                OnFullScreen?.Invoke(state);
            }
		}

        /// <summary>
        /// Reports full screen whenever the pane's parent is inactive, which also holds in scenes
        /// where the visibility rules hid it.
        /// </summary>
        public bool GetFullScreenState()
        {
            if (naviPane != null)
            {
				return !naviPane.transform.parent.gameObject.activeSelf;
			}
			return false;
        }

        /// <summary>
        /// Sets the blue bubble to a given state, unlike the toggle in Update.
        /// </summary>
        public void ShowGazeBubble(bool state)
        {
            if (gazeBubbleHandlerBlue != null)
            {
                gazeBubbleHandlerBlue.bEnabled = state;
            }
        }

        /// <summary>
        /// Reports false when no blue handler is assigned.
        /// </summary>
        public bool GetGazeBubbleState()
        {
            if (gazeBubbleHandlerBlue != null)
            {
                return gazeBubbleHandlerBlue.bEnabled;
            }
            else
                return false;
        }

        public void ShowSystemGazeBubble(bool state)
        {
            if (gazeBubbleHandlerGreen != null)
            {
                gazeBubbleHandlerGreen.bEnabled = state;
            }
        }

        public bool GetSystemGazeBubbleState()
        {
            if (gazeBubbleHandlerGreen != null)
            {
                return gazeBubbleHandlerGreen.bEnabled;
            }
            else
                return false;
        }

        void OnDestroy()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;//unsubscribe from scene event
            // stopping recording and closing stats file in case App terminates 
            // gracefully without quitting event 
            // but this does not happen when forcibly closed through "Stop" in Unity Editor
            StatisticsRecorder.Close();
        }
    }
