/*
 * Edits the page flip section of the shared loaded configuration with Unity UI controls. Start
 * copies the saved folder, title, text and duration into the controls once. Each public handler
 * then writes one value into that section and saves the whole configuration immediately. The image
 * folder is shown absolute but saved relative to the streaming assets folder.
 */
using System.IO;
using SimpleFileBrowser;
using UnityEngine;
using UnityEngine.UI;

public class PageFlipConfigurationUI : MonoBehaviour
{
    [SerializeField] private InputField _imageFolderPathInput;
    [SerializeField] private Text _errorMsg;
    [SerializeField] private InputField _informationTitle;
    [SerializeField] private InputField _informationText;
    [SerializeField] private Slider _durationSlider;
    [SerializeField] private Text _durationValue;

    void Start()
    {
        var config = ConfigurationManager.Instance.LoadedConfig.PageFlipConfiguration;

        if (!string.IsNullOrEmpty(config.ImageFolderPath))
        {
            // Joins the stored relative path onto streaming assets for display; an empty stored
            // value leaves the field as it is.
            _imageFolderPathInput.text = Path.Combine(Application.streamingAssetsPath, config.ImageFolderPath);
        }

        _informationTitle.text = config.InformationScreenTitle;
        _informationText.text = config.InformationScreenText;

        // The duration label is not set here; only OnDurationSliderChanged writes it.
        _durationSlider.value = config.InformationScreenDuration;
    }

    /// <summary>
    /// Select image folder 
    /// </summary>
    public void BrowseForImageFolder()
    {
        FileBrowser.ShowLoadDialog(OnFolderSelected, OnCancel, true, Application.streamingAssetsPath,
            "Select Image Folder", "Select");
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
        // Maps a backslash spelling of the streaming assets prefix to the forward-slash spelling
        // so one check covers both. For example, X:\Data\StreamingAssets\Pages becomes
        // X:/Data/StreamingAssets\Pages and is saved as Pages.
        path = path.Replace(Application.streamingAssetsPath.Replace('/', '\\'), Application.streamingAssetsPath);
        _errorMsg.enabled = !path.Contains(Application.streamingAssetsPath);

        // A path outside streaming assets only shows the error label and is not saved.
        if (!path.Contains(Application.streamingAssetsPath))
        {
            return;
        }

        path = path.Replace(Application.streamingAssetsPath + "/", "");
        path = path.Replace(Application.streamingAssetsPath + "\\", "");

        ConfigurationManager.Instance.LoadedConfig.PageFlipConfiguration.ImageFolderPath = path;
        ConfigurationManager.Instance.Save();
    }

    public void OnInformationTitleChanged(string s)
    {
        ConfigurationManager.Instance.LoadedConfig.PageFlipConfiguration.InformationScreenTitle = s;
        ConfigurationManager.Instance.Save();
    }

    public void OnInformationTextChanged(string s)
    {
        ConfigurationManager.Instance.LoadedConfig.PageFlipConfiguration.InformationScreenText = s;
        ConfigurationManager.Instance.Save();
    }

    public void OnDurationSliderChanged(float value)
    {
        _durationValue.text = value.ToString() + "s";
        
        ConfigurationManager.Instance.LoadedConfig.PageFlipConfiguration.InformationScreenDuration = value;
        ConfigurationManager.Instance.Save();
    }
}
