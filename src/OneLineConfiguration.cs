/*
 * Holds the saved settings for the one-line scene and a UI component that edits them. Start reads
 * the shared configuration once and sets every control, along with the value labels and their
 * units. Each callback then writes one value back into that shared object and saves at once. The
 * image folder works as in the magnifying-glass settings: it is shown as a full path, only paths
 * under the streaming assets folder are accepted, and the saved value is relative to that folder.
 */
using System;
using System.IO;
using SimpleFileBrowser;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// OneLineSceneManager passes FixationRadiusInPixels, GazePointRecordFrequency,
/// RecordBufferLengthInSeconds and HeatMapHeat to its analytics overlay; HeatMapHeat is used only
/// with the dark theme.
/// </summary>
[Serializable]
public class OneLineConfiguration
{
    public string ImageFolderPath;

    public string InformationScreenTitle;

    public string InformationScreenText;

    public float InformationScreenDuration;

    public bool DefaultGazeBubbleState;

    /// <summary>
    /// Stored in whole seconds; OnRecordBufferLengthSliderChanged rounds the slider's float when it
    /// saves.
    /// </summary>
    public int RecordBufferLengthInSeconds;

    public float FixationRadiusInPixels;

    public float GazePointRecordFrequency;

    public float HeatMapHeat;
}

public class OneLineConfigurationUI : MonoBehaviour
{
    [SerializeField] private InputField _imageFolderPathInput;
    [SerializeField] private Text _errorMsg;
    [SerializeField] private InputField _informationTitle;
    [SerializeField] private InputField _informationText;
    [SerializeField] private Slider _durationSlider;
    [SerializeField] private Text _durationValue;
    [SerializeField] private Toggle _defaultGazeBubbleStateToggle;
    [SerializeField] private Slider _recordBufferLengthSlider;
    [SerializeField] private Text _recordBufferLengthValue;
    [SerializeField] private Slider _fixationRadiusInPixelsSlider;
    [SerializeField] private Text _fixationRadiusInPixelsValue;
    [SerializeField] private Slider _gazePointRecordFrequencySlider;
    [SerializeField] private Text _gazePointRecordFrequencyValue;
    [SerializeField] private Slider _heatMapHeatSlider;
    [SerializeField] private Text _heatMapHeatValue;

    void Start()
    {
        OneLineConfiguration oneLineConfiguration = ConfigurationManager.Instance.LoadedConfig.OneLineConfiguration;

        // Skipped when empty, so the field is not filled with the bare streaming assets root.
        if (string.IsNullOrEmpty(oneLineConfiguration.ImageFolderPath) == false)
        {
            _imageFolderPathInput.text = System.IO.Path.Combine(Application.streamingAssetsPath, oneLineConfiguration.ImageFolderPath);
        }

        // Unlike the magnifying-glass UI, title and text are assigned even when empty, which
        // replaces any text placed in the scene.
        _informationTitle.text = oneLineConfiguration.InformationScreenTitle;
        _informationText.text = oneLineConfiguration.InformationScreenText;
        _durationSlider.value = oneLineConfiguration.InformationScreenDuration;

        _defaultGazeBubbleStateToggle.isOn = oneLineConfiguration.DefaultGazeBubbleState;

        _recordBufferLengthSlider.value = (float)oneLineConfiguration.RecordBufferLengthInSeconds;
        // Labels are set here as well as in the callbacks, because setting a slider to the value
        // it already holds raises no change event, which would leave a label blank.
        _recordBufferLengthValue.text = oneLineConfiguration.RecordBufferLengthInSeconds.ToString() + "s";

        _fixationRadiusInPixelsSlider.value = oneLineConfiguration.FixationRadiusInPixels;
        _fixationRadiusInPixelsValue.text = oneLineConfiguration.FixationRadiusInPixels.ToString() + "px";

        _gazePointRecordFrequencySlider.value = oneLineConfiguration.GazePointRecordFrequency;
        _gazePointRecordFrequencyValue.text = oneLineConfiguration.GazePointRecordFrequency.ToString() + "Hz";

        _heatMapHeatSlider.value = oneLineConfiguration.HeatMapHeat;
        _heatMapHeatValue.text = oneLineConfiguration.HeatMapHeat.ToString();
    }
    public void BrowseForImageFolder()
    {
        // Opens the browser in folder mode at the streaming assets folder; cancelling does
        // nothing.
        SimpleFileBrowser.FileBrowser.ShowLoadDialog(OnFolderSelected, OnCancel, true, Application.streamingAssetsPath, "Select Image Folder", "Select");
    }

    private void OnCancel()
    {
    }

    private void OnFolderSelected(string path)
    {
        _imageFolderPathInput.text = path;
    }

    public void OnImageFolderPathChanged(string path)
    {
        // Makes the backslash spelling of the root match, so C:\App\StreamingAssets\Maps becomes
        // C:/App/StreamingAssets\Maps when the root is C:/App/StreamingAssets.
        path = path.Replace(Application.streamingAssetsPath.Replace('/', '\\'), Application.streamingAssetsPath);
        // The label shows whenever the root is missing; the match is case-sensitive and may occur
        // anywhere in the path.
        _errorMsg.enabled = !path.Contains(Application.streamingAssetsPath);
        if (path.Contains(Application.streamingAssetsPath) == false)
        {
            return;
        }

        // Either separator after the root is removed, so the example above is saved as Maps.
        path = path.Replace(Application.streamingAssetsPath + "/", "");
        path = path.Replace(Application.streamingAssetsPath + @"\", "");

        ConfigurationManager.Instance.LoadedConfig.OneLineConfiguration.ImageFolderPath = path;
        ConfigurationManager.Instance.Save();
    }

    public void OnInformationTitleChanged(string s)
    {
        ConfigurationManager.Instance.LoadedConfig.OneLineConfiguration.InformationScreenTitle = s;
        ConfigurationManager.Instance.Save();
    }

    public void OnInformationTextChanged(string s)
    {
        ConfigurationManager.Instance.LoadedConfig.OneLineConfiguration.InformationScreenText = s;
        ConfigurationManager.Instance.Save();
    }
    public void OnDurationSliderChanged(Single value)
    {
        _durationValue.text = value.ToString() + "s";
        ConfigurationManager.Instance.LoadedConfig.OneLineConfiguration.InformationScreenDuration = value;
        ConfigurationManager.Instance.Save();
    }
    public void OnDefaultGazeBubbleStateToggle(bool value)
    {
        ConfigurationManager.Instance.LoadedConfig.OneLineConfiguration.DefaultGazeBubbleState = value;
        ConfigurationManager.Instance.Save();
    }
    public void OnRecordBufferLengthSliderChanged(Single value)
    {
        _recordBufferLengthValue.text = value.ToString() + "s";
        // Convert.ToInt32 rounds halves to even, so 2.5 is stored as 2 and 3.5 as 4, while the
        // label keeps the unrounded text.
        ConfigurationManager.Instance.LoadedConfig.OneLineConfiguration.RecordBufferLengthInSeconds = Convert.ToInt32(value);
        ConfigurationManager.Instance.Save();
    }
    public void OnFixationRadiusInPixelsSliderChanged(Single value)
    {
        _fixationRadiusInPixelsValue.text = value.ToString() + "px";
        ConfigurationManager.Instance.LoadedConfig.OneLineConfiguration.FixationRadiusInPixels = value;
        ConfigurationManager.Instance.Save();
    }
    public void OnGazePointRecordFrequencySliderChanged(Single value)
    {
        _gazePointRecordFrequencyValue.text = value.ToString() + "Hz";
        ConfigurationManager.Instance.LoadedConfig.OneLineConfiguration.GazePointRecordFrequency = value;
        ConfigurationManager.Instance.Save();
    }
    public void OnHeatMapHeatSliderChanged(Single value)
    {
        _heatMapHeatValue.text = value.ToString();
        ConfigurationManager.Instance.LoadedConfig.OneLineConfiguration.HeatMapHeat = value;
        ConfigurationManager.Instance.Save();
    }
}
