/*
 * Shows a help popup with the display size and webcam settings in use, and lets the user create,
 * open or delete a JSON file that overrides them. Start waits for the StreamEngineDevice singleton
 * to connect and fills the labels with detected values. If the device holds a parsed override,
 * those values replace the detected ones and the raw JSON is shown. The button handlers create or
 * delete the file in StreamingAssets and switch between the same overlay and instruction panels
 * that Start sets. They also show the restart-required label.
 */
using System.Collections;
using System.Diagnostics;
using System.IO;
using TMPro;
using Tobii.XR.Examples;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class DesignGuideHelpPopup : MonoBehaviour
{
    [SerializeField] GameObject JSONScrollViewOverrideOverlay;
    [SerializeField] GameObject JSONScrollViewOverrideInstructions;
    [SerializeField] TMP_Text Text_RestartRequired;
    [SerializeField] TMP_InputField JsonStringTextField;
    [SerializeField] TMP_Text Text_DisplayWidthVal;
    [SerializeField] TMP_Text Text_DisplayHeightVal;
    [SerializeField] TMP_Text CameraFOVVal;
    [SerializeField] TMP_Text CameraAspectRatioVal;
    [SerializeField] TMP_Text CameraPlacementVal;
    [SerializeField] TMP_Text Text_AutoDetected;

    private StreamEngineDevice _streamEngineDevice = null;
    /// <summary>
    /// Set only when the device name can be read. It also picks the defaults written into a newly
    /// created JSON file.
    /// </summary>
    bool _isNexus = false; // Flag to check if the user is on a Tobii device
    private const string JsonFileName = "display_and_camera_config_override.json";

    /// <summary>
    /// Runs as a coroutine so the labels are filled only after the device is connected, since every
    /// value below is read from it.
    /// </summary>
    IEnumerator Start()
    {
        _streamEngineDevice = Singleton<StreamEngineDevice>.Instance;

        //Wait till stream engine is connected
        yield return new WaitUntil(() => _streamEngineDevice != null && _streamEngineDevice.IsConnected);
        
        JSONScrollViewOverrideOverlay.SetActive(false);
        JSONScrollViewOverrideInstructions.SetActive(true);
        Text_RestartRequired.gameObject.SetActive(false);

        Text_AutoDetected.text = "Auto Detected";
        // The device reports size in centimetres. Width and height come from two separate calls.
        Text_DisplayWidthVal.text = _streamEngineDevice.GetDisplaySizeInCMFromDPI().x.ToString();
        Text_DisplayHeightVal.text = _streamEngineDevice.GetDisplaySizeInCMFromDPI().y.ToString();

        string deviceName = ""; // empty string to be populated with actual device name
        _streamEngineDevice.GetTobiiDeviceName(out deviceName);

        // Any other name, or a failed lookup, leaves the non-Nexus defaults.
        if (_streamEngineDevice.GetTobiiDeviceName(out deviceName))
        {
            _isNexus = (deviceName == "SENSE" || deviceName == "NEXUS");
        }

        // The non-Nexus values (40 degrees, 1:1, bottom centre) match those the override
        // constructor writes for a non-Nexus device.
        CameraFOVVal.text = _isNexus ? Singleton<ConfigurationManager>.Instance.LoadedConfig.ConfigConfiguration.NexusWebCamFov.ToString() : "40";
        CameraAspectRatioVal.text = _isNexus ? Singleton<ConfigurationManager>.Instance.LoadedConfig.ConfigConfiguration.NexusWebCamAspectRatio.ToString() : "1:1";
        CameraPlacementVal.text = _isNexus ? "Top Center" : "Bottom Center";

        // An override replaces every detected value. Size is derived from corner distances in
        // millimetres times 0.1 to give centimetres. For example, corners at x = -150 and x = 150
        // are 300 mm apart, which shows as 30.
        if (_streamEngineDevice.displayAndCameraConfigOverride != null)
        {
            Text_DisplayWidthVal.text = (Vector3.Distance(_streamEngineDevice.displayAndCameraConfigOverride.top_left_mm_xyz.ToUnityVector3(), 
                                                          _streamEngineDevice.displayAndCameraConfigOverride.top_right_mm_xyz.ToUnityVector3()) * 0.1f).ToString();

            Text_DisplayHeightVal.text = (Vector3.Distance(_streamEngineDevice.displayAndCameraConfigOverride.top_left_mm_xyz.ToUnityVector3(), 
                                                           _streamEngineDevice.displayAndCameraConfigOverride.bottom_left_mm_xyz.ToUnityVector3()) * 0.1f).ToString();

            CameraFOVVal.text = _streamEngineDevice.displayAndCameraConfigOverride.camera_fov.ToString();
            // Joins the two floats as "width:height". For example, 16 and 9 give "16:9".
            CameraAspectRatioVal.text = _streamEngineDevice.displayAndCameraConfigOverride.camera_aspect_ratio_width.ToString() + ":" +
                _streamEngineDevice.displayAndCameraConfigOverride.camera_aspect_ratio_height.ToString();
            CameraPlacementVal.text = "See JSON";

            // The overlay shows the JSON text while the instructions are hidden. Both button
            // handlers toggle the same pair.
            JSONScrollViewOverrideOverlay.SetActive(true);
            JSONScrollViewOverrideInstructions.SetActive(false);

            Text_AutoDetected.text = "Values From JSON";

            JsonStringTextField.text = _streamEngineDevice.displayAndCameraConfigOverrideJSONString;
        }
    }

    public void OnCloseButtonPressed()
    {
        // destroy self 
        Destroy(gameObject);
    }

    /// <summary>
    /// Opens the JSON config file for display and camera override in the default text editor (Notepad).
    /// This allows users to manually edit the configuration values.
    /// </summary>
    public void OnJSONButtonPressed()
    {
        string streamingAssetsPath = Path.Combine(Application.streamingAssetsPath, JsonFileName);

        // The file is written only when missing, so an existing file with user edits is opened as
        // it stands rather than overwritten.
        if (!File.Exists(streamingAssetsPath))
        {
            // Ensures StreamingAssets exists before writing. Nothing happens if it already does.
            Directory.CreateDirectory(Application.streamingAssetsPath);

            string jsonContent = JsonUtility.ToJson(new DisplayAndCameraConfigOverride(_isNexus), true);
            File.WriteAllText(streamingAssetsPath, jsonContent);

            Debug.Log("Created new JSON config file at: " + streamingAssetsPath);

            JsonStringTextField.text = jsonContent;
        }

        try
        {
            // Depends on notepad.exe being on the path. Any failure is caught and logged.
            Process.Start("notepad.exe", streamingAssetsPath);
            Text_RestartRequired.gameObject.SetActive(true); // Show restart required text            
            Debug.Log("Opened JSON file in Notepad");
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Failed to open Notepad: " + ex.Message);
        }

        // Runs even when Notepad failed to start, so the overlay shows whenever the button is
        // pressed.
        JSONScrollViewOverrideOverlay.SetActive(true);
        JSONScrollViewOverrideInstructions.SetActive(false);
    }

    /// <summary>
    /// Deletes the JSON config file for display and camera overrides from the StreamingAssets folder.
    /// </summary>
    public void OnDeleteJsonButtonPressed()
    {
        string streamingAssetsPath = Path.Combine(Application.streamingAssetsPath, JsonFileName);

        // When there is no file, only a warning is logged and the panels stay as they are.
        if (File.Exists(streamingAssetsPath))
        {
            File.Delete(streamingAssetsPath);
            Debug.Log("Deleted JSON config file at: " + streamingAssetsPath);
            Text_RestartRequired.gameObject.SetActive(true);
            JSONScrollViewOverrideOverlay.SetActive(false);
            JSONScrollViewOverrideInstructions.SetActive(true);
            return;
        }

        Debug.LogWarning("JSON config file does not exist at: " + streamingAssetsPath);
    }

    void Update()
    {
    }
}
