using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class AutoScrollConfigurationUI : MonoBehaviour
{
    [SerializeField] private InputField _imageFolderPathInput;
    [SerializeField] private Text _errorMsg;
    [SerializeField] private InputField _informationTitle;
    [SerializeField] private InputField _informationText;
    [SerializeField] private Slider _scrollSpeedSlider;
    [SerializeField] private Text _scrollSpeedValue;
    [SerializeField] private Toggle _circadianFilterToggle;
    [SerializeField] private Slider _circadianFilterAlphaSlider;
    [SerializeField] private Text _circadianFilterAlphaValue;
    [SerializeField] private Toggle _useSystemTimeOfDayToggle;
    [SerializeField] private Slider _circadianFilterTimeOfDaySlider;
    [SerializeField] private Text _circadianFilterTimeOfDayValue;

    private void Start()
    {
        AutoScrollConfiguration conf = ConfigurationManager.Instance.LoadedConfig.AutoScrollConfiguration;

        // Update settings UI with configuration
        if (!string.IsNullOrEmpty(conf.ImageFolderPath))
        {
            _imageFolderPathInput.text = Path.Combine(Application.streamingAssetsPath, conf.ImageFolderPath);
        }
        _informationTitle.text = conf.InformationScreenTitle;
        _informationText.text = conf.InformationScreenText;
        _scrollSpeedSlider.value = conf.ScrollSpeed;
        _scrollSpeedValue.text = conf.ScrollSpeed.ToString() + "s";
        _circadianFilterToggle.isOn = conf.UseCircadianFilter;
        _circadianFilterAlphaSlider.value = conf.CircadianFilterAlpha;
        _circadianFilterAlphaValue.text = conf.CircadianFilterAlpha.ToString();
        _useSystemTimeOfDayToggle.isOn = conf.UseSystemTimeOfDay;
        _circadianFilterTimeOfDaySlider.value = conf.CircadianFilterTimeOfDay;
        if (conf.UseSystemTimeOfDay)
        {
            _circadianFilterTimeOfDaySlider.SetValueWithoutNotify(0.5f);
            _circadianFilterTimeOfDayValue.text = "System Time";
        }
        else
        {
            _circadianFilterTimeOfDaySlider.value = conf.CircadianFilterTimeOfDay;
            _circadianFilterTimeOfDayValue.text = GetTimeStringFromNormalizedDay(conf.CircadianFilterTimeOfDay);
        }

        // Make sure the correct settings are interactable
        _circadianFilterAlphaSlider.interactable = conf.UseCircadianFilter;
        _circadianFilterTimeOfDaySlider.interactable = conf.UseCircadianFilter && !conf.UseSystemTimeOfDay;
        _useSystemTimeOfDayToggle.interactable = conf.UseCircadianFilter;
    }

    private string GetTimeStringFromNormalizedDay(float normalizedDay)
    {
        return string.Format("{0}:{1:00}", (int)(normalizedDay * 24) , (int)((normalizedDay* 24 - (int)(normalizedDay * 24)) * 60));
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

        ConfigurationManager.Instance.LoadedConfig.AutoScrollConfiguration.ImageFolderPath = path;
        ConfigurationManager.Instance.Save();
    }

    /// <summary>
    /// Method to be called when the information screen title is changed
    /// </summary>
    /// <param name="s">The new information screen title</param>
    public void OnInformationTitleChanged(string s)
    {
        ConfigurationManager.Instance.LoadedConfig.AutoScrollConfiguration.InformationScreenTitle = s;
        ConfigurationManager.Instance.Save();
    }

    /// <summary>
    /// Method to be called when the information screen text is changed
    /// </summary>
    /// <param name="s">The new information screen text</param>
    public void OnInformationTextChanged(string s)
    {
        ConfigurationManager.Instance.LoadedConfig.AutoScrollConfiguration.InformationScreenText = s;
        ConfigurationManager.Instance.Save();
    }

    /// <summary>
    /// Method to be called when the scroll speed slider changed
    /// </summary>
    /// <param name="value">The new configured scroll speed value</param>
    public void OnScrollSpeedSliderChanged(float value)
    {
        _scrollSpeedValue.text = value.ToString() + "s";
        ConfigurationManager.Instance.LoadedConfig.AutoScrollConfiguration.ScrollSpeed = value;
        ConfigurationManager.Instance.Save();
    }

    /// <summary>
    /// Method to be called when the circadian filter toggle is changed
    /// </summary>
    /// <param name="value">The new circadian filter toggle state</param>
    public void OnCircadianFilterToggleChanged(bool value)
    {
        ConfigurationManager.Instance.LoadedConfig.AutoScrollConfiguration.UseCircadianFilter = value;
        ConfigurationManager.Instance.Save();

        // Make sure the correct settings are interactable
        _circadianFilterAlphaSlider.interactable = value;
        _circadianFilterTimeOfDaySlider.interactable = value && !_useSystemTimeOfDayToggle.isOn;
        _useSystemTimeOfDayToggle.interactable = value;
    }

    /// <summary>
    /// Method to be called when the circadian filter alpha slider changed
    /// </summary>
    /// <param name="value">The new circadian filter alpha value</param>
    public void OnCircadianFilterAlphaSliderChanged(float value)
    {
        _circadianFilterAlphaValue.text = value.ToString();
        ConfigurationManager.Instance.LoadedConfig.AutoScrollConfiguration.CircadianFilterAlpha = value;
        ConfigurationManager.Instance.Save();
    }

    /// <summary>
    /// Method to be called when the use system time of day toggle is changed
    /// </summary>
    /// <param name="value">The new system time of day toggle state</param>
    public void OnUseSystemTimeOfDayToggleChanged(bool value)
    {
        ConfigurationManager.Instance.LoadedConfig.AutoScrollConfiguration.UseSystemTimeOfDay = value;
        ConfigurationManager.Instance.Save();

        // Make sure the correct settings are interactable
        _circadianFilterTimeOfDaySlider.interactable = !value;
        _circadianFilterTimeOfDayValue.text = value ? "System Time" : GetTimeStringFromNormalizedDay(_circadianFilterTimeOfDaySlider.value);
    }

    /// <summary>
    /// Method to be called when the circadian filter time of day slider changed
    /// </summary>
    /// <param name="value">The new circadian filter time of day value</param>
    public void OnCircadianFilterTimeOfDaySliderChanged(float value)
    {
        _circadianFilterTimeOfDayValue.text = GetTimeStringFromNormalizedDay(value);
        ConfigurationManager.Instance.LoadedConfig.AutoScrollConfiguration.CircadianFilterTimeOfDay = value;
        ConfigurationManager.Instance.Save();
    }
}
