using SimpleFileBrowser;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class HeadConfigurationUI : MonoBehaviour
{
    #region --- SERIALIZED MEMBERS ---

    [SerializeField]
    private InputField _imageFolderPathInput;
    [SerializeField]
    private Text _errorMsg;
    [SerializeField]
    private InputField _informationTitle;
    [SerializeField]
    private InputField _informationText;
    [SerializeField]
    private Slider _durationSlider;
    [SerializeField]
    private Text _durationValue;
    [SerializeField]
    private Toggle _useTGIToggle;
    [SerializeField]
    private Toggle _includeAnalyticsToggle;
    [SerializeField]
    private Toggle _defaultGazeBubbleStateToggle;
    [SerializeField]
    private Slider _recordBufferLengthSlider;
    [SerializeField]
    private Text _recordBufferLengthValue;
    [SerializeField]
    private Slider _fixationRadiusInPixelsSlider;
    [SerializeField]
    private Text _fixationRadiusInPixelsValue;
    [SerializeField]
    private Slider _gazePointRecordFrequencySlider;
    [SerializeField]
    private Text _gazePointRecordFrequencyValue;
    [SerializeField]
    private Slider _heatMapHeatSlider;
    [SerializeField]
    private Text _heatMapHeatValue;

    #endregion

    #region --- INITIALIZATION ---

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        HeadConfiguration config = Singleton<ConfigurationManager>.Instance.LoadedConfig.HeadConfiguration;

        if (!string.IsNullOrEmpty(config.ImageFolderPath))
        {
            _imageFolderPathInput.text = Path.Combine(Application.streamingAssetsPath, config.ImageFolderPath);
        }

        _informationTitle.text = config.InformationScreenTitle;
        _informationText.text = config.InformationScreenText;
        _durationSlider.value = config.InformationScreenDuration;
        _useTGIToggle.isOn = config.UseTGI;
        _includeAnalyticsToggle.isOn = config.IncludeAnalytics;
        _defaultGazeBubbleStateToggle.isOn = config.DefaultGazeBubbleState;
        _recordBufferLengthSlider.value = config.RecordBufferLengthInSeconds;
        _recordBufferLengthValue.text = $"{config.RecordBufferLengthInSeconds}s";
        _fixationRadiusInPixelsSlider.value = config.FixationRadiusInPixels;
        _fixationRadiusInPixelsValue.text = $"{config.FixationRadiusInPixels}px";
        _gazePointRecordFrequencySlider.value = config.GazePointRecordFrequency;
        _gazePointRecordFrequencyValue.text = $"{config.GazePointRecordFrequency}Hz";
        _heatMapHeatSlider.value = config.HeatMapHeat;
        _heatMapHeatValue.text = $"{config.HeatMapHeat}";
    }

    #endregion

    #region --- CALLBACKS ---

    /// <summary>
    /// Browses for image folder.
    /// </summary>
    public void BrowseForImageFolder()
    {
        FileBrowser.ShowLoadDialog(OnFolderSelected, OnCancel, true, Application.streamingAssetsPath, "Select Image Folder", "Select");
    }

    /// <summary>
    /// Called when canceled.
    /// </summary>
    private void OnCancel()
    { }

    /// <summary>
    /// Called when folder is selected.
    /// </summary>
    /// <param name="path">Path.</param>
    private void OnFolderSelected(string path)
    {
        _imageFolderPathInput.text = path;
    }

    /// <summary>
    /// Called when image folder path is changed.
    /// </summary>
    /// <param name="path">Path.</param>
    public void OnImageFolderPathChanged(string path)
    {
        path = path.Replace(Application.streamingAssetsPath.Replace('/', '\\'), Application.streamingAssetsPath);
        _errorMsg.enabled = !path.Contains(Application.streamingAssetsPath);

        if (!path.Contains(Application.streamingAssetsPath))
        {
            return;
        }

        path = path.Replace($"{Application.streamingAssetsPath}/", "");
        path = path.Replace($"{Application.streamingAssetsPath}\\", "");
        Singleton<ConfigurationManager>.Instance.LoadedConfig.HeadConfiguration.ImageFolderPath = path;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// Called when information title text is changed.
    /// </summary>
    /// <param name="s">s.</param>
    public void OnInformationTitleChanged(string s)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.HeadConfiguration.InformationScreenTitle = s;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// Called when information text is changed.
    /// </summary>
    /// <param name="s">s.</param>
    public void OnInformationTextChanged(string s)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.HeadConfiguration.InformationScreenText = s;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// Called when duration is changed.
    /// </summary>
    /// <param name="value">Value.</param>
    public void OnDurationSliderChanged(float value)
    {
        _durationValue.text = $"{value}s";
        Singleton<ConfigurationManager>.Instance.LoadedConfig.HeadConfiguration.InformationScreenDuration = value;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// Called when the TGI toggle is toggled.
    /// </summary>
    /// <param name="value"></param>
    public void OnUseTGIToggle(bool value)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.HeadConfiguration.UseTGI = value;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// Called when the include analytics toggle is toggled.
    /// </summary>
    /// <param name="value"></param>
    public void OnIncludeAnalyticsToggle(bool value)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.HeadConfiguration.IncludeAnalytics = value;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// Called when default gaze bubble state toggle is toggled.
    /// </summary>
    /// <param name="value"></param>
    public void OnDefaultGazeBubbleStateToggle(bool value)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.HeadConfiguration.DefaultGazeBubbleState = value;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// Called when the record buffer slider is changed.
    /// </summary>
    /// <param name="value"></param>
    public void OnRecordBufferLengthSliderChanged(float value)
    {
        _recordBufferLengthValue.text = $"{value}s";
        Singleton<ConfigurationManager>.Instance.LoadedConfig.HeadConfiguration.RecordBufferLengthInSeconds = Convert.ToInt32(value);
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// Called when the fixation radius slider is changed.
    /// </summary>
    /// <param name="value"></param>
    public void OnFixationRadiusInPixelsSliderChanged(float value)
    {
        _fixationRadiusInPixelsValue.text = $"{value}px";
        Singleton<ConfigurationManager>.Instance.LoadedConfig.HeadConfiguration.FixationRadiusInPixels = value;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// Called when the gaze point record frequency slider is changed.
    /// </summary>
    /// <param name="value"></param>
    public void OnGazePointRecordFrequencySliderChanged(float value)
    {
        _gazePointRecordFrequencyValue.text = $"{value}Hz";
        Singleton<ConfigurationManager>.Instance.LoadedConfig.HeadConfiguration.GazePointRecordFrequency = value;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// Called when the heat map heat slider is changed.
    /// </summary>
    /// <param name="value"></param>
    public void OnHeatMapHeatSliderChanged(float value)
    {
        _heatMapHeatValue.text = $"{value}";
        Singleton<ConfigurationManager>.Instance.LoadedConfig.HeadConfiguration.HeatMapHeat = value;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    #endregion
}
