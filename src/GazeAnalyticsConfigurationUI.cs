/*
 * Settings screen for the gaze analytics part of ConfigurationManager's loaded configuration.
 * Start fills the input fields, sliders and value labels from that configuration. Each change
 * callback then writes one field back and saves the whole configuration at once. The image folder
 * is stored relative to StreamingAssets: a typed or picked path is accepted only if it contains
 * that path, and the prefix is stripped before saving.
 */
using SimpleFileBrowser;
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using FileBrowser = SimpleFileBrowser.FileBrowser;

public class GazeAnalyticsConfigurationUI : MonoBehaviour
{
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

    void Start()
    {
        GazeAnalyticsConfiguration config = Singleton<ConfigurationManager>.Instance.LoadedConfig.GazeAnalyticsConfiguration;

        if(!string.IsNullOrEmpty(config.ImageFolderPath))
        {
            // Shown as a full path while the stored value stays relative; OnImageFolderPathChanged
            // strips the prefix again.
            _imageFolderPathInput.text = Path.Combine(Application.streamingAssetsPath, config.ImageFolderPath);
        }

        _informationTitle.text=config.InformationScreenTitle;
        _informationText.text=config.InformationScreenText;

        _durationSlider.value = config.InformationScreenDuration;

        _recordBufferLengthSlider.value = config.RecordBufferLengthInSeconds;
        _recordBufferLengthValue.text = config.RecordBufferLengthInSeconds.ToString() + "s";

        _fixationRadiusInPixelsSlider.value = config.FixationRadiusInPixels;
        _fixationRadiusInPixelsValue.text = config.FixationRadiusInPixels.ToString() + "px";

        _gazePointRecordFrequencySlider.value = config.GazePointRecordFrequency;
        _gazePointRecordFrequencyValue.text = config.GazePointRecordFrequency.ToString() + "Hz";

        _heatMapHeatSlider.value = config.HeatMapHeat;
        _heatMapHeatValue.text = config.HeatMapHeat.ToString();

    }

    public void BrowseForImageFolder()
    {
         // Opens the file browser in folder mode, starting in StreamingAssets.
         FileBrowser.ShowLoadDialog(OnFolderSelected, OnCancel, true, Application.streamingAssetsPath, "Select Image Folder", "Select");
    }

    void OnCancel()
    {

    }

    /// <summary>
    /// Only fills the input field; nothing is validated or saved here.
    /// </summary>
    void OnFolderSelected(string path)
    {
        _imageFolderPathInput.text = path;
    }

    public void OnImageFolderPathChanged(string path)
    {
        // Rewrites a backslash form of the StreamingAssets prefix into Unity's forward-slash form,
        // so C:\App\StreamingAssets\Images becomes C:/App/StreamingAssets\Images before the
        // containment check.
        path = path.Replace(Application.streamingAssetsPath.Replace('/', '\\'), Application.streamingAssetsPath);
        // The error text shows whenever the path lacks the StreamingAssets prefix, and such a path
        // is not saved.
        _errorMsg.enabled = !(path.Contains(Application.streamingAssetsPath));

        if(!path.Contains(Application.streamingAssetsPath))
        {
            return;
        }

        // Removes the prefix with either separator, leaving for example Images; the scene handler
        // rebuilds the full path with Path.Combine.
        path = path.Replace(Application.streamingAssetsPath + "/", "");
        path = path.Replace(Application.streamingAssetsPath + "\\", "");
        Singleton<ConfigurationManager>.Instance.LoadedConfig.GazeAnalyticsConfiguration.ImageFolderPath = path;
        // Every handler saves right after its single change, so each edit is persisted at once.
        Singleton<ConfigurationManager>.Instance.Save(null);
    }

    public void OnInformationTitleChanged(string s)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.GazeAnalyticsConfiguration.InformationScreenTitle = s;
        Singleton<ConfigurationManager>.Instance.Save(null);
    }

    public void OnInformationTextChanged(string s)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.GazeAnalyticsConfiguration.InformationScreenText = s;
        Singleton<ConfigurationManager>.Instance.Save(null);
    }

    public void OnDurationSliderChanged(float value)
    {
        _durationValue.text = value.ToString() + "s";
        Singleton<ConfigurationManager>.Instance.LoadedConfig.GazeAnalyticsConfiguration.InformationScreenDuration = value;
        Singleton<ConfigurationManager>.Instance.Save(null);
    }

    public void OnRecordBufferLengthSliderChanged(float value)
    {
        _recordBufferLengthValue.text = value.ToString() + "s";
        // Convert.ToInt32 rounds to the nearest integer, with halves going to the even value, so
        // 10.5 is stored as 10.
        Singleton<ConfigurationManager>.Instance.LoadedConfig.GazeAnalyticsConfiguration.RecordBufferLengthInSeconds = Convert.ToInt32(value);
        Singleton<ConfigurationManager>.Instance.Save(null);
    }

    public void OnFixationRadiusInPixelsSliderChanged(float value)
    {
        _fixationRadiusInPixelsValue.text = value.ToString() + "px";
        Singleton<ConfigurationManager>.Instance.LoadedConfig.GazeAnalyticsConfiguration.FixationRadiusInPixels = value;
        Singleton<ConfigurationManager>.Instance.Save(null);
    }

    public void OnGazePointRecordFrequencySliderChanged(float value)
    {
        _gazePointRecordFrequencyValue.text = value.ToString() + "Hz";
        Singleton<ConfigurationManager>.Instance.LoadedConfig.GazeAnalyticsConfiguration.GazePointRecordFrequency = value;
        Singleton<ConfigurationManager>.Instance.Save(null);
    }

    public void OnHeatMapHeatSliderChanged(float value)
    {
        _heatMapHeatValue.text = value.ToString();
        // The stored heat later becomes a burn rate of 100 minus this value in
        // CanvasAnalyticsHandler.OnInit.
        Singleton<ConfigurationManager>.Instance.LoadedConfig.GazeAnalyticsConfiguration.HeatMapHeat = value;
        Singleton<ConfigurationManager>.Instance.Save(null);
    }
}
