/*
 * Holds the accuracy-and-precision module's settings: an image folder relative to StreamingAssets,
 * information screen texts and duration, four display flags and a webcam field of view. The panel
 * loads stored values into its inputs and toggles in Start. Each handler writes its one field into
 * the shared ConfigurationManager.LoadedConfig and saves straight away.
 */
using CoreComponents.Utilities;
using SimpleFileBrowser;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class AccuracyAndPrecisionConfiguration
{
    /// <summary>
    /// Stored relative to StreamingAssets; Start joins it back to a full path for display.
    /// </summary>
    public string ImageFolderPath;
    
    public string InformationScreenTitle;
    public string InformationScreenText;
    public float InformationScreenDuration;
    
    /// <summary>
    /// These four flags map one-to-one to the panel toggles and are saved as soon as a toggle
    /// changes.
    /// </summary>
    public bool UseResponsiveGazePoint;
    public bool ShowVirtualDisplayBounds;
    public bool MirrorSettingsInAllViews;
    public bool PersistentSceneSettings;
    
    public float WebCamFov;
}

//if you have UI stuff
public class AccuracyAndPrecisionConfigurationUI : MonoBehaviour
{
    [SerializeField] private InputField _imageFolderPathInput;
    [SerializeField] private Text _errorMsg;
    [SerializeField] private InputField _informationTitle;
    [SerializeField] private InputField _informationText;
    [SerializeField] private Slider _durationSlider;
    [SerializeField] private Text _durationValue;
    [SerializeField] private Toggle _useResponsiveGazePointToggle;
    [SerializeField] private Toggle _showVirtualDisplayBoundsToggle;
    [SerializeField] private Toggle _mirrorSettingsInAllViewsToggle;
    [SerializeField] private Toggle _persistentSceneSettingsToggle;

    private void Start()
    {
        var config = Singleton<ConfigurationManager>.Instance.LoadedConfig.AccuracyAndPrecisionConfiguration;
        // An empty stored path leaves the input as authored in the scene.
        if(!string.IsNullOrEmpty(config.ImageFolderPath))
        {
            _imageFolderPathInput.text = System.IO.Path.Combine(Application.streamingAssetsPath, config.ImageFolderPath);
        }
        _informationTitle.text = config.InformationScreenTitle;
        _informationText.text = config.InformationScreenText;
        _durationSlider.value = config.InformationScreenDuration;
        _durationValue.text = config.InformationScreenDuration.ToString() + "s";
        // Toggle.isOn raises onValueChanged when the state differs, so wired handlers fire and
        // save during Start.
        _useResponsiveGazePointToggle.isOn = config.UseResponsiveGazePoint;
        _showVirtualDisplayBoundsToggle.isOn = config.ShowVirtualDisplayBounds;
        _mirrorSettingsInAllViewsToggle.isOn = config.MirrorSettingsInAllViews;
        _persistentSceneSettingsToggle.isOn = config.PersistentSceneSettings;
    }
    
    private void OnCancel() { }
    /// <summary>
    /// Each text change triggers a Save, so a handler bound to per-keystroke changes saves once per
    /// character typed.
    /// </summary>
    public void OnInformationTitleChanged(string s)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.AccuracyAndPrecisionConfiguration.InformationScreenTitle = s;
        Singleton<ConfigurationManager>.Instance.Save();
    }
    public void OnInformationTextChanged(string s)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.AccuracyAndPrecisionConfiguration.InformationScreenText = s;
        Singleton<ConfigurationManager>.Instance.Save();
    }
    /// <summary>
    /// Each bool handler matches a Toggle's onValueChanged signature.
    /// </summary>
    public void OnUseResponsiveGazePoint(bool state)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.AccuracyAndPrecisionConfiguration.UseResponsiveGazePoint = state;
        Singleton<ConfigurationManager>.Instance.Save();
    }
    public void OnShowVirtualDisplayBounds(bool state)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.AccuracyAndPrecisionConfiguration.ShowVirtualDisplayBounds = state;
        Singleton<ConfigurationManager>.Instance.Save();
    }
    public void OnMirrorSettingsInAllViews(bool state)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.AccuracyAndPrecisionConfiguration.MirrorSettingsInAllViews = state;
        Singleton<ConfigurationManager>.Instance.Save();
    }
    public void OnPersistentSceneSettings(bool state)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.AccuracyAndPrecisionConfiguration.PersistentSceneSettings = state;
        Singleton<ConfigurationManager>.Instance.Save();
    }
}
