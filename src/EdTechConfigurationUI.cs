/*
 * Binds a settings panel to the EdTech section of ConfigurationManager.Instance.LoadedConfig.
 * Start copies the stored values into the inputs and sliders and shows the image folder, which is
 * kept relative to the streaming assets folder, as a full path. Each change handler writes one
 * field back and saves at once, and the slider handlers also refresh their value label with a
 * unit. A folder picked in the browser is put into the path input, and from there its text goes
 * through OnImageFolderPathChanged when that handler is bound to the input.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using SimpleFileBrowser;

public class EdTechConfigurationUI : MonoBehaviour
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

    private void Start()
    {
        EdTechConfiguration configuration = ConfigurationManager.Instance.LoadedConfig.EdTechConfiguration;

        if (!string.IsNullOrEmpty(configuration.ImageFolderPath))
        {
            // Path.Combine turns the stored relative folder back into a full path under the
            // streaming assets folder; an empty value leaves the input unchanged.
            _imageFolderPathInput.text = Path.Combine(Application.streamingAssetsPath, configuration.ImageFolderPath);
        }
        _informationTitle.text = configuration.InformationScreenTitle;
        _informationText.text = configuration.InformationScreenText;
        _recordBufferLengthSlider.value = configuration.RecordBufferLengthInSeconds;
        _recordBufferLengthValue.text = configuration.RecordBufferLengthInSeconds.ToString() + "s";
        _fixationRadiusInPixelsSlider.value = configuration.FixationRadiusInPixels;
        _fixationRadiusInPixelsValue.text = configuration.FixationRadiusInPixels.ToString() + "px";
        _gazePointRecordFrequencySlider.value = configuration.GazePointRecordFrequency;
        _gazePointRecordFrequencyValue.text = configuration.GazePointRecordFrequency.ToString() + "Hz";
    }

    public void BrowseForImageFolder()
    {
        // The true argument opens the dialog in folder mode, starting at the streaming assets
        // folder.
        FileBrowser.ShowLoadDialog(OnFolderSelected, OnCancel, true, Application.streamingAssetsPath, "Select Image Folder", "Select");
    }

    void OnCancel()
    {
        // no-op
    }

    private void OnFolderSelected(string path)
    {
        _imageFolderPathInput.text = path;
    }

    public void OnImageFolderPathChanged(string path)
    {
        // A path that uses backslashes throughout has its root rewritten to the forward-slash form
        // Unity reports. A root spelled with backslashes and followed by \Images\Set1 keeps
        // \Images\Set1 after the rewritten root.
        path = path.Replace(Application.streamingAssetsPath.Replace('/', '\\'), Application.streamingAssetsPath);
        // A path outside the streaming assets folder shows the error and is not stored. The error
        // hides again once a valid path arrives.
        _errorMsg.enabled = !path.Contains(Application.streamingAssetsPath);

        if (!path.Contains(Application.streamingAssetsPath))
        {
            return;
        }

        // Only the root plus one separator is cut away, so the earlier example is stored as
        // Images\Set1, and a forward-slash path ending in /Images is stored as Images.
        path = path.Replace(Application.streamingAssetsPath + "/", "");
        path = path.Replace(Application.streamingAssetsPath + "\\", "");

        ConfigurationManager.Instance.LoadedConfig.EdTechConfiguration.ImageFolderPath = path;
        ConfigurationManager.Instance.Save();
    }

    public void OnInformationTitleChanged(string s)
    {
        ConfigurationManager.Instance.LoadedConfig.EdTechConfiguration.InformationScreenTitle = s;
        ConfigurationManager.Instance.Save();
    }

    public void OnInformationTextChanged(string s)
    {
        ConfigurationManager.Instance.LoadedConfig.EdTechConfiguration.InformationScreenText = s;
        ConfigurationManager.Instance.Save();
    }

    public void OnRecordBufferLengthSliderChanged(float value)
    {
        _recordBufferLengthValue.text = value.ToString() + "s";
        ConfigurationManager.Instance.LoadedConfig.EdTechConfiguration.RecordBufferLengthInSeconds = value;
        ConfigurationManager.Instance.Save();
    }

    public void OnFixationRadiusInPixelsSliderChanged(float value)
    {
        _fixationRadiusInPixelsValue.text = value.ToString() + "px";
        ConfigurationManager.Instance.LoadedConfig.EdTechConfiguration.FixationRadiusInPixels = value;
        ConfigurationManager.Instance.Save();
    }

    public void OnGazePointRecordFrequencySliderChanged(float value)
    {
        _gazePointRecordFrequencyValue.text = value.ToString() + "Hz";
        ConfigurationManager.Instance.LoadedConfig.EdTechConfiguration.GazePointRecordFrequency = value;
        ConfigurationManager.Instance.Save();
    }
}
