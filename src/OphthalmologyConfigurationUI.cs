/*
 * Binds the fixation-test settings screen to the shared loaded configuration. Start fills the
 * fields from it, and each change handler writes one value back and saves at once, so every edit
 * is stored immediately. The image folder is stored relative to the streaming assets folder. A
 * folder picked in the file browser goes into the path field, and that field's change handler
 * checks and strips the prefix.
 */
using System.Linq;
using SimpleFileBrowser;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Toggle = UnityEngine.UI.Toggle;

public class OphthalmologyConfigurationUI : MonoBehaviour
{
    [SerializeField] private InputField _imageFolderPathInput;
    [SerializeField] private Text _errorMsg;
    [SerializeField] private InputField _informationTitle;
    [SerializeField] private InputField _informationText;
    [SerializeField] private Slider _sensitivitySlider;
    [SerializeField] private Text _sensitivityValue;
    [SerializeField] private Toggle _showGazeDotToggle;
    [SerializeField] private Slider _fixationTimeSlider;
    [SerializeField] private Text _fixationTimeValue;

    void Start()
    {
        var conf = Singleton<ConfigurationManager>.Instance.LoadedConfig.OphthalmologyConfiguration;

        // An empty stored path leaves the field as the scene set it. Otherwise the relative path
        // is shown as a full path under streaming assets, so OnImageFolderPathChanged accepts it.
        if(!string.IsNullOrEmpty(conf.ImageFolderPath)) {
            _imageFolderPathInput.text = System.IO.Path.Combine(Application.streamingAssetsPath, conf.ImageFolderPath);
        }

        _informationTitle.text = conf.InformationScreenTitle;
        _informationText.text = conf.InformationScreenText;
        _fixationTimeSlider.value = conf.FixationTime;
        _fixationTimeValue.text = conf.FixationTime.ToString("F2");
        _sensitivitySlider.value = conf.Sensitivity;
        _sensitivityValue.text = conf.Sensitivity.ToString("F2");
    }

    public void BrowseForImageFolder() {
        // Opens a folder-picking dialog that starts in streaming assets. Cancelling changes
        // nothing.
        FileBrowser.ShowLoadDialog(OnFolderSelected, OnCancel, true, Application.streamingAssetsPath, "Select Image Folder", "Select");
    }

    private void OnCancel() {
    }

    private void OnFolderSelected(string path) {
        _imageFolderPathInput.text = path;
    }

    public void OnImageFolderPathChanged(string path) {
        path = path.Replace(Application.streamingAssetsPath.Replace('/', '\\'), Application.streamingAssetsPath);
        // Paths outside streaming assets show the error text and are not saved. Both separator
        // styles are stripped, so a folder named Videos directly under streaming assets is saved
        // as Videos on any platform.
        _errorMsg.enabled = !path.Contains(Application.streamingAssetsPath);
        if(!path.Contains(Application.streamingAssetsPath)) {
            return;
        }
        path = path.Replace(Application.streamingAssetsPath + "/", "");
        path = path.Replace(Application.streamingAssetsPath + @"\", "");
        Singleton<ConfigurationManager>.Instance.LoadedConfig.OphthalmologyConfiguration.ImageFolderPath = path;
		Singleton<ConfigurationManager>.Instance.Save();
    }

    public void OnInformationTitleChanged(string s) {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.OphthalmologyConfiguration.InformationScreenTitle = s;
		Singleton<ConfigurationManager>.Instance.Save();
    }

    public void OnInformationTextChanged(string s) {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.OphthalmologyConfiguration.InformationScreenText = s;
		Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// The value is in pixels and becomes both the drawn ring size and the distance the gaze may
    /// move in the fixation test.
    /// </summary>
    public void OnSensitivitySliderChanged(float value) {
        _sensitivityValue.text = value.ToString("F2") + "px";

        Singleton<ConfigurationManager>.Instance.LoadedConfig.OphthalmologyConfiguration.Sensitivity = value;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// Seconds of steady gaze needed before the test's rings start spinning.
    /// </summary>
    public void OnFixationTimeSliderChanged(float value) {
        _fixationTimeValue.text = value.ToString("F2") + "s";

        Singleton<ConfigurationManager>.Instance.LoadedConfig.OphthalmologyConfiguration.FixationTime = value;
        Singleton<ConfigurationManager>.Instance.Save();
    }
}
