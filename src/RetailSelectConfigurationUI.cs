/*
 * Edits the retail select section of the shared loaded configuration through Unity UI controls.
 * There are two folder pickers, one for icon images and one for images. Each picker has its own
 * browse method, dialog callback and path handler, and both path handlers share one error label.
 * Start copies the saved values into the controls once. After that, every public handler writes
 * one value into that section and saves the whole configuration at once.
 */
using System.IO;
using SimpleFileBrowser;
using UnityEngine;
using UnityEngine.UI;

public class RetailSelectConfigurationUI : MonoBehaviour
{
    [SerializeField] private InputField _imageIconFolderPathInput;
    [SerializeField] private InputField _imageFolderPathInput;
    [SerializeField] private Text _errorMsg;
    [SerializeField] private Slider _delaySlider;
    [SerializeField] private Text _delayValue;
    [SerializeField] private Toggle _loop;

    [SerializeField] private InputField _informationTitle;
    [SerializeField] private InputField _informationText;

    [SerializeField] private Toggle _showTobiiLogo;

    void Start()
    {
        RetailSelectConfiguration config = ConfigurationManager.Instance.LoadedConfig.RetailSelectConfiguration;

        // Each stored relative path is joined onto streaming assets for display; an empty value
        // leaves its field unchanged.
        if (!string.IsNullOrEmpty(config.ImageIconFolderPath))
        {
            _imageIconFolderPathInput.text = Path.Combine(Application.streamingAssetsPath, config.ImageIconFolderPath);
        }

        if (!string.IsNullOrEmpty(config.ImageFolderPath))
        {
            _imageFolderPathInput.text = Path.Combine(Application.streamingAssetsPath, config.ImageFolderPath);
        }

        // The delay label is not set here; only OnDelaySliderChanged writes it.
        _delaySlider.value = config.ProgressDelay;
        _loop.isOn = config.Loop;

        // Title and text are only overwritten when a saved value exists, so empty entries keep the
        // fields' starting text.
        if (!string.IsNullOrEmpty(config.InformationScreenTitle))
        {
            _informationTitle.text = config.InformationScreenTitle;
        }

        if (!string.IsNullOrEmpty(config.InformationScreenText))
        {
            _informationText.text = config.InformationScreenText;
        }

        _showTobiiLogo.isOn = config.ShowTobiiLogo;
    }

    public void BrowseForIconImageFolder()
    {
        // Same folder dialog as BrowseForImageFolder, but the result goes to the icon field
        // through OnIconFolderSelected.
        FileBrowser.ShowLoadDialog(OnIconFolderSelected, OnCancel, true, Application.streamingAssetsPath,
            "Select Image Folder", "Select");
    }

    /// <summary>
    /// Select image folder 
    /// </summary>
    public void BrowseForImageFolder()
    {
        FileBrowser.ShowLoadDialog(OnFolderSelected, OnCancel, true, Application.streamingAssetsPath,
            "Select Image Folder", "Select");
    }

    private void OnIconFolderSelected(string path)
    {
        _imageIconFolderPathInput.text = path;
    }

    private void OnFolderSelected(string path)
    {
        _imageFolderPathInput.text = path;
    }

    /// <summary>
    /// Shared cancel callback for both dialogs; cancelling changes nothing.
    /// </summary>
    private void OnCancel()
    {
    }

    public void OnImageIconFolderPathChanged(string path)
    {
        path = path.Replace(Application.streamingAssetsPath.Replace('/', '\\'), Application.streamingAssetsPath);
        // The error label is shared with OnImageFolderPathChanged, so whichever path changed last
        // decides whether it shows.
        _errorMsg.enabled = !path.Contains(Application.streamingAssetsPath);

        // A path outside streaming assets is not saved. Otherwise, for example,
        // X:\Data\StreamingAssets\Icons becomes X:/Data/StreamingAssets\Icons and is saved as
        // Icons.
        if (!path.Contains(Application.streamingAssetsPath))
        {
            return;
        }

        path = path.Replace(Application.streamingAssetsPath + "/", "");
        path = path.Replace(Application.streamingAssetsPath + "\\", "");

        ConfigurationManager.Instance.LoadedConfig.RetailSelectConfiguration.ImageIconFolderPath = path;
        ConfigurationManager.Instance.Save();
    }

    public void OnImageFolderPathChanged(string path)
    {
        // Same prefix normalisation as the icon handler, but the result goes to ImageFolderPath.
        path = path.Replace(Application.streamingAssetsPath.Replace('/', '\\'), Application.streamingAssetsPath);
        _errorMsg.enabled = !path.Contains(Application.streamingAssetsPath);

        if (!path.Contains(Application.streamingAssetsPath))
        {
            return;
        }

        path = path.Replace(Application.streamingAssetsPath + "/", "");
        path = path.Replace(Application.streamingAssetsPath + "\\", "");

        ConfigurationManager.Instance.LoadedConfig.RetailSelectConfiguration.ImageFolderPath = path;
        ConfigurationManager.Instance.Save();
    }

    public void OnDelaySliderChanged(float value)
    {
        // Float formatting follows the current culture, so 1.5 shows as 1.5s or 1,5s.
        _delayValue.text = value.ToString() + "s";
        ConfigurationManager.Instance.LoadedConfig.RetailSelectConfiguration.ProgressDelay = value;
        ConfigurationManager.Instance.Save();
    }

    public void OnLoopToggle(bool value)
    {
        ConfigurationManager.Instance.LoadedConfig.RetailSelectConfiguration.Loop = value;
        ConfigurationManager.Instance.Save();
    }

    public void OnInformationTitleChanged(string s)
    {
        ConfigurationManager.Instance.LoadedConfig.RetailSelectConfiguration.InformationScreenTitle = s;
        ConfigurationManager.Instance.Save();
    }

    public void OnInformationTextChanged(string s)
    {
        ConfigurationManager.Instance.LoadedConfig.RetailSelectConfiguration.InformationScreenText = s;
        ConfigurationManager.Instance.Save();
    }

    public void OnShowTobiiLogoToggle(bool value)
    {
        ConfigurationManager.Instance.LoadedConfig.RetailSelectConfiguration.ShowTobiiLogo = value;
        ConfigurationManager.Instance.Save();
    }
}
