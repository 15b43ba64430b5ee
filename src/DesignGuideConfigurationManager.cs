/*
 * Defines the design guide settings and a UI component that shows them and saves edits. Start
 * copies the loaded configuration into the image path field, the text fields, the duration slider
 * and its label, and five toggles. Each public handler sets one field and calls Save at once, so
 * every edit is persisted immediately. The handlers cover the title, the text and the five
 * toggles.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Path = System.IO.Path;

[Serializable]
public class DesignGuideConfiguration
{
    public string ImageFolderPath;
    public string InformationScreenTitle;
    public string InformationScreenText;
    public float InformationScreenDuration;
    public bool UseAdvancedMode;
    public bool UseResponsiveGazePoint;
    public bool ShowVirtualDisplayBounds;
    public bool MirrorSettingsInAllViews;
    public bool PersistentSceneSettings;
    public float WebCamFov;

}

public class DesignGuideConfigurationUI : MonoBehaviour
{
    [SerializeField] private InputField _imageFolderPathInput;
    [SerializeField] private Text _errorMsg;
    [SerializeField] private InputField _informationTitle;
    [SerializeField] private InputField _informationText;
    [SerializeField] private Slider _durationSlider;
    [SerializeField] private Text _durationValue;
    [SerializeField] private Toggle _useAdvancedModeToggle;
    [SerializeField] private Toggle _useResponsiveGazePointToggle;
    [SerializeField] private Toggle _showVirtualDisplayBoundsToggle;
    [SerializeField] private Toggle _mirrorSettingsInAllViewsToggle;
    [SerializeField] private Toggle _persistentSceneSettingsToggle;

    void Start()
    {
        DesignGuideConfiguration config = ConfigurationManager.Instance.LoadedConfig.DesignGuideConfiguration;
        // An empty stored path leaves the field as the scene set it. Otherwise the relative folder
        // is shown joined onto the streaming assets folder.
        if (!string.IsNullOrEmpty(config.ImageFolderPath))
        {
            _imageFolderPathInput.text = Path.Combine(Application.streamingAssetsPath, config.ImageFolderPath);
        }
        _informationTitle.text = config.InformationScreenTitle;
        _informationText.text = config.InformationScreenText;
        _durationSlider.value = config.InformationScreenDuration;
        // The label uses the float's default string, e.g. 5 gives "5s".
        _durationValue.text = config.InformationScreenDuration.ToString() + "s";
        // Assigning isOn raises a toggle's value-changed event when the value differs, so any
        // handler bound to it runs during Start.
        _useAdvancedModeToggle.isOn = config.UseAdvancedMode;
        _useResponsiveGazePointToggle.isOn = config.UseResponsiveGazePoint;
        _showVirtualDisplayBoundsToggle.isOn = config.ShowVirtualDisplayBounds;
        _mirrorSettingsInAllViewsToggle.isOn = config.MirrorSettingsInAllViews;
        _persistentSceneSettingsToggle.isOn = config.PersistentSceneSettings;
    }
    private void OnCancel() {}
    public void OnInformationTitleChanged(string s)
    {
        ConfigurationManager.Instance.LoadedConfig.DesignGuideConfiguration.InformationScreenTitle = s;
        ConfigurationManager.Instance.Save();
    }

    public void OnInformationTextChanged(string s)
    {
        ConfigurationManager.Instance.LoadedConfig.DesignGuideConfiguration.InformationScreenText = s;
        ConfigurationManager.Instance.Save();
    }

    /// <summary>
    /// Each toggle handler receives the toggle's new state, stores it in the matching field, and
    /// saves.
    /// </summary>
    public void OnUseAdvancedMode(bool state)
    {
        ConfigurationManager.Instance.LoadedConfig.DesignGuideConfiguration.UseAdvancedMode = state;
        ConfigurationManager.Instance.Save();
    }

    public void OnUseResponsiveGazePoint(bool state)
    {
        ConfigurationManager.Instance.LoadedConfig.DesignGuideConfiguration.UseResponsiveGazePoint = state;
        ConfigurationManager.Instance.Save();
    }

    public void OnShowVirtualDisplayBounds(bool state)
    {
        ConfigurationManager.Instance.LoadedConfig.DesignGuideConfiguration.ShowVirtualDisplayBounds = state;
        ConfigurationManager.Instance.Save();
    }

    public void OnMirrorSettingsInAllViews(bool state)
    {
        ConfigurationManager.Instance.LoadedConfig.DesignGuideConfiguration.MirrorSettingsInAllViews = state;
        ConfigurationManager.Instance.Save();
    }

    public void OnPersistentSceneSettings(bool state)
    {
        ConfigurationManager.Instance.LoadedConfig.DesignGuideConfiguration.PersistentSceneSettings = state;
        ConfigurationManager.Instance.Save();
    }
}
