using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class AvatarConfigurationUI : MonoBehaviour
{
    [SerializeField] private InputField _imageFolderPathInput;
    [SerializeField] private Text _errorMsg;
    [SerializeField] private InputField _informationTitle;
    [SerializeField] private InputField _informationText;
    [SerializeField] private Slider _durationSlider;
    [SerializeField] private Text _durationValue;
    [SerializeField] private Toggle _useRPMeURLToggle;
    [SerializeField] private Toggle _useVirtualWebCamToggle;
    [SerializeField] private InputField _readyPlayerMeURL;

    private void Start()
    {
        AvatarConfiguration conf = ConfigurationManager.Instance.LoadedConfig.AvatarConfiguration;

        // Update settings UI with configuration
        if (!string.IsNullOrEmpty(conf.ImageFolderPath))
        {
            _imageFolderPathInput.text = Path.Combine(Application.streamingAssetsPath, conf.ImageFolderPath);
        }
        _informationTitle.text = conf.InformationScreenTitle;
        _informationText.text = conf.InformationScreenText;
        _durationSlider.value = conf.InformationScreenDuration;
        _useRPMeURLToggle.isOn = conf.UseRPMeURL;
        _useVirtualWebCamToggle.isOn = conf.UseVirtualWebCam;
        _readyPlayerMeURL.text = conf.ReadyPlayerMeURL;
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

        ConfigurationManager.Instance.LoadedConfig.AvatarConfiguration.ImageFolderPath = path;
        ConfigurationManager.Instance.Save();
    }

    /// <summary>
    /// Method to be called when the information screen title is changed
    /// </summary>
    /// <param name="s">The new information screen title</param>
    public void OnInformationTitleChanged(string s)
    {
        ConfigurationManager.Instance.LoadedConfig.AvatarConfiguration.InformationScreenTitle = s;
        ConfigurationManager.Instance.Save();
    }

    /// <summary>
    /// Method to be called when the information screen text is changed
    /// </summary>
    /// <param name="s">The new information screen text</param>
    public void OnInformationTextChanged(string s)
    {
        ConfigurationManager.Instance.LoadedConfig.AvatarConfiguration.InformationScreenText = s;
        ConfigurationManager.Instance.Save();
    }

    /// <summary>
    /// Method to be called when the information screen duration slider changed
    /// </summary>
    /// <param name="value">The new configured information screen duration value</param>
    public void OnDurationSliderChanged(float value)
    {
        _durationValue.text = value.ToString() + "s";
        ConfigurationManager.Instance.LoadedConfig.AvatarConfiguration.InformationScreenDuration = value;
        ConfigurationManager.Instance.Save();
    }

    /// <summary>
    /// Method to be called when the use RPM URL toggle changes its state
    /// </summary>
    /// <param name="value">The new configured toggle state</param>
    public void OnUseRPMUrlToggle(bool value)
    {
        ConfigurationManager.Instance.LoadedConfig.AvatarConfiguration.UseRPMeURL = value;
        ConfigurationManager.Instance.Save();
    }

    /// <summary>
    /// Method to be called when the use virtual webcam toggle changes its state
    /// </summary>
    /// <param name="value">The new configured toggle state</param>
    public void OnUseVirtualWebCamToggle(bool value)
    {
        ConfigurationManager.Instance.LoadedConfig.AvatarConfiguration.UseVirtualWebCam = value;
        ConfigurationManager.Instance.Save();
    }

    /// <summary>
    /// Method to be called when the ready player me URL is changed
    /// </summary>
    /// <param name="s">The new configured ready player me URL</param>
    public void OnReadyPlayerMeURLChanged(string s)
    {
        ConfigurationManager.Instance.LoadedConfig.AvatarConfiguration.ReadyPlayerMeURL = s;
        ConfigurationManager.Instance.Save();
    }
}
