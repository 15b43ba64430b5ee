using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class ClassroomLightConfigurationUI : MonoBehaviour
{
    [SerializeField] private InputField _imageFolderPathInput;
    [SerializeField] private Text _errorMsg;
    [SerializeField] private InputField _informationTitle;
    [SerializeField] private InputField _informationText;
    [SerializeField] private Slider _durationSlider;
    [SerializeField] private Text _durationValue;
    [SerializeField] private Slider _farBlurDistanceSlider;
    [SerializeField] private Text _farBlurDistanceValue;
    [SerializeField] private Slider _fullBlurDistanceSlider;
    [SerializeField] private Text _fullBlurDistanceValue;
    [SerializeField] private Toggle _useLEDtoggle;
    [SerializeField] private Toggle _useAudioToggle;

    private void Start()
    {
        ClassroomLightConfiguration conf = ConfigurationManager.Instance.LoadedConfig.ClassroomLightConfiguration;

        // Update settings UI with configuration
        if (!string.IsNullOrEmpty(conf.ImageFolderPath))
        {
            _imageFolderPathInput.text = Path.Combine(Application.streamingAssetsPath, conf.ImageFolderPath);
        }
        _informationTitle.text = conf.InformationScreenTitle;
        _informationText.text = conf.InformationScreenText;
        _durationSlider.value = conf.InformationScreenDuration;
        _useLEDtoggle.isOn = conf.UseLEDToggle;
        _useAudioToggle.isOn = conf.UseAudioToggle;
        _farBlurDistanceSlider.value = conf.FarBlurDistanceCm;
        _farBlurDistanceValue.text = conf.FarBlurDistanceCm.ToString() + "cm";
        _fullBlurDistanceSlider.value = conf.FullBlurDistanceCm;
        _fullBlurDistanceValue.text = conf.FullBlurDistanceCm.ToString() + "cm";
    }

    public void BrowseForImageFolder()
    {
        // Open the folder browser
        SimpleFileBrowser.FileBrowser.ShowLoadDialog(OnFolderSelected, OnCancel, true, Application.streamingAssetsPath, "Select Image Folder", "Select");
    }

    /// <summary>
    /// Callback when the folder browser is cancelled
    /// </summary>
    private void OnCancel()
    {

    }

    /// <summary>
    /// Sets the selected folder path to input field
    /// </summary>
    /// <param name="path">Absolute path to the selected folder</param>
    private void OnFolderSelected(string path)
    {
        _imageFolderPathInput.text = path;
    }

    /// <summary>
    /// Method to be called when the image folder path is changed
    /// </summary>
    /// <param name="path">The new configured path to use to select images from. Relative to StreamingAssets</param>
    public void OnImageFolderPathChanged(string path)
    {
        path = path.Replace(Application.streamingAssetsPath.Replace('/', '\\'), Application.streamingAssetsPath);
        _errorMsg.enabled = !path.Contains(Application.streamingAssetsPath);
        if (!path.Contains(Application.streamingAssetsPath))
        {
            return;
        }

        path = path.Replace(Application.streamingAssetsPath + "/", "");
        path = path.Replace(Application.streamingAssetsPath + "\\", "");

        ConfigurationManager.Instance.LoadedConfig.ClassroomLightConfiguration.ImageFolderPath = path;
        ConfigurationManager.Instance.Save();
    }

    /// <summary>
    /// Method to be called when the information screen title is changed
    /// </summary>
    /// <param name="s">The new information screen title</param>
    public void OnInformationTitleChanged(string s)
    {
        ConfigurationManager.Instance.LoadedConfig.ClassroomLightConfiguration.InformationScreenTitle = s;
        ConfigurationManager.Instance.Save();
    }

    /// <summary>
    /// Method to be called when the information screen text is changed
    /// </summary>
    /// <param name="s">The new information screen text</param>
    public void OnInformationTextChanged(string s)
    {
        ConfigurationManager.Instance.LoadedConfig.ClassroomLightConfiguration.InformationScreenText = s;
        ConfigurationManager.Instance.Save();
    }

    /// <summary>
    /// Method to be called when the information screen duration slider changed
    /// </summary>
    /// <param name="value">The new configured information screen duration value</param>
    public void OnDurationSliderChanged(float value)
    {
        _durationValue.text = value.ToString() + "s";
        ConfigurationManager.Instance.LoadedConfig.ClassroomLightConfiguration.InformationScreenDuration = value;
        ConfigurationManager.Instance.Save();
    }

    /// <summary>
    /// Method to be called when use LED toggle changed
    /// </summary>
    /// <param name="value">The new configured use LED value</param>
    public void OnUseLEDToggleChanged(bool value)
    {
        _useLEDtoggle.isOn = value;
        ConfigurationManager.Instance.LoadedConfig.ClassroomLightConfiguration.UseLEDToggle = value;
        ConfigurationManager.Instance.Save();
    }

    /// <summary>
    /// Method to be called when use audio toggle changed
    /// </summary>
    /// <param name="value">The new configured use audio value</param>
    public void OnUseAudioToggleChanged(bool value)
    {
        _useAudioToggle.isOn = value;
        ConfigurationManager.Instance.LoadedConfig.ClassroomLightConfiguration.UseAudioToggle = value;
        ConfigurationManager.Instance.Save();
    }

    /// <summary>
    /// Method to be called when far blur distance slider changed
    /// </summary>
    /// <param name="value">The new configured far blur distance value</param>
    public void OnFarBlurDistanceSliderChanged(float value)
    {
        _farBlurDistanceValue.text = value.ToString() + "cm";
        ConfigurationManager.Instance.LoadedConfig.ClassroomLightConfiguration.FarBlurDistanceCm = value;
        ConfigurationManager.Instance.Save();
    }

    /// <summary>
    /// Method to be called when full blur distance slider changed
    /// </summary>
    /// <param name="value">The new configured full blur distance value</param>
    public void OnFullBlurDistanceSliderChanged(float value)
    {
        _fullBlurDistanceValue.text = value.ToString() + "cm";
        ConfigurationManager.Instance.LoadedConfig.ClassroomLightConfiguration.FullBlurDistanceCm = value;
        ConfigurationManager.Instance.Save();
    }
}
