/*
 * Edits the reading assessment section of the shared loaded configuration through Unity UI
 * controls. Start copies the saved values into the controls and also writes the three slider
 * labels with their units. After that, each slider handler updates its own label, and every
 * handler stores its value in that section and saves the whole configuration at once. The image
 * folder is displayed absolute and stored relative to the streaming assets folder.
 */
using System.IO;
using SimpleFileBrowser;
using UnityEngine;
using UnityEngine.UI;

public class ReadingAssessmentConfigurationUI : MonoBehaviour
{
    [SerializeField] private InputField _imageFolderPathInput;
    [SerializeField] private Text _errorMsg;
    [SerializeField] private InputField _informationTitle;
    [SerializeField] private InputField _informationText;
    [SerializeField] private Slider _recordBufferLengthSlider;
    [SerializeField] private Text _recordBufferLengthValue;
    [SerializeField] private Slider _fixationRadiusInPixelsSlider;
    [SerializeField] private Text _fixationRadiusInPixelsValue;
    [SerializeField] private Slider _gazePointRecordFrequencySlider;
    [SerializeField] private Text _gazePointRecordFrequencyValue;

    void Start()
    {
        var config = ConfigurationManager.Instance.LoadedConfig.ReadingAssessmentConfiguration;

        if (!string.IsNullOrEmpty(config.ImageFolderPath))
        {
            // Rebuilds the absolute display path from the stored relative one; an empty stored
            // value leaves the field unchanged.
            _imageFolderPathInput.text = Path.Combine(Application.streamingAssetsPath, config.ImageFolderPath);
        }

        _informationTitle.text = config.InformationScreenTitle;
        _informationText.text = config.InformationScreenText;
        _recordBufferLengthSlider.value = config.RecordBufferLengthInSeconds;
        // The labels are written directly because assigning a slider the value it already has
        // raises no change event, so the handlers would not fill them in.
        _recordBufferLengthValue.text = config.RecordBufferLengthInSeconds.ToString() + "s";

        _fixationRadiusInPixelsSlider.value = config.FixationRadiusInPixels;
        _fixationRadiusInPixelsValue.text = config.FixationRadiusInPixels.ToString() + "px";
        _gazePointRecordFrequencySlider.value = config.GazePointRecordFrequency;
        _gazePointRecordFrequencyValue.text = config.GazePointRecordFrequency.ToString() + "Hz";
    }

    /// <summary>
    /// Select image folder 
    /// </summary>
    public void BrowseForImageFolder()
    {
        // Opens the dialog in folder mode at streaming assets; OnFolderSelected puts the result
        // into the input field.
        FileBrowser.ShowLoadDialog(OnFolderSelected, OnCancel, true, Application.streamingAssetsPath,
            "Select Image Folder", "Select");
    }

    /// <summary>
    /// Cancel callback required by the dialog; nothing needs undoing.
    /// </summary>
    private void OnCancel()
    {
    }

    private void OnFolderSelected(string path)
    {
        _imageFolderPathInput.text = path;
    }

    public void OnImageFolderPathChanged(string path)
    {
        // Converts a backslash spelling of the streaming assets prefix to the forward-slash
        // spelling, so X:\Data\StreamingAssets\Texts becomes X:/Data/StreamingAssets\Texts and is
        // saved below as Texts.
        path = path.Replace(Application.streamingAssetsPath.Replace('/', '\\'), Application.streamingAssetsPath);
        _errorMsg.enabled = !path.Contains(Application.streamingAssetsPath);

        // A path outside streaming assets only shows the error label and is not saved.
        if (!path.Contains(Application.streamingAssetsPath))
        {
            return;
        }

        path = path.Replace(Application.streamingAssetsPath + "/", "");
        path = path.Replace(Application.streamingAssetsPath + "\\", "");

        ConfigurationManager.Instance.LoadedConfig.ReadingAssessmentConfiguration.ImageFolderPath = path;
        ConfigurationManager.Instance.Save();
    }

    public void OnInformationTitleChanged(string s)
    {
        ConfigurationManager.Instance.LoadedConfig.ReadingAssessmentConfiguration.InformationScreenTitle = s;
        ConfigurationManager.Instance.Save();
    }

    public void OnInformationTextChanged(string s)
    {
        ConfigurationManager.Instance.LoadedConfig.ReadingAssessmentConfiguration.InformationScreenText = s;
        ConfigurationManager.Instance.Save();
    }

    public void OnRecordBufferLengthSliderChanged(float value)
    {
        // The label takes the unit suffix: 3 shows as 3s, formatted with the current culture.
        _recordBufferLengthValue.text = value.ToString() + "s";

        ConfigurationManager.Instance.LoadedConfig.ReadingAssessmentConfiguration.RecordBufferLengthInSeconds = value;
        ConfigurationManager.Instance.Save();
    }

    public void OnFixationRadiusInPixelsSliderChanged(float value)
    {
        // 40 shows as 40px.
        _fixationRadiusInPixelsValue.text = value.ToString() + "px";

        ConfigurationManager.Instance.LoadedConfig.ReadingAssessmentConfiguration.FixationRadiusInPixels = value;
        ConfigurationManager.Instance.Save();
    }

    public void OnGazePointRecordFrequencySliderChanged(float value)
    {
        // 60 shows as 60Hz.
        _gazePointRecordFrequencyValue.text = value.ToString() + "Hz";

        ConfigurationManager.Instance.LoadedConfig.ReadingAssessmentConfiguration.GazePointRecordFrequency = value;
        ConfigurationManager.Instance.Save();
    }
}
