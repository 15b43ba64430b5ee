/*
 * Binds a settings panel to the ScreenDistanceBlur section of the loaded configuration. Start
 * fills the fields from stored values, and each field callback writes one value back and saves the
 * whole configuration immediately. The image folder is stored relative to the streaming assets
 * folder: the browser opens there, and a path outside that root is flagged and left unsaved.
 */
using System.IO;
using SimpleFileBrowser;
using UnityEngine;
using UnityEngine.UI;

public class ScreenDistanceBlurConfigurationUI : MonoBehaviour
{
    [SerializeField] private InputField _imageFolderPathInput;

    [SerializeField] private Text _errorMsg;
    [SerializeField] private InputField _informationTitle;
    [SerializeField] private InputField _informationText;
    [SerializeField] private Slider _durationSlider;
    [SerializeField] private Text _durationValue;

    private void Start()
    {
        var config = ConfigurationManager.Instance.LoadedConfig.ScreenDistanceBlurConfiguration;
        if (!string.IsNullOrEmpty(config.ImageFolderPath))
        {
            // The stored value is relative, so it is joined with the streaming assets root for
            // display; an empty value leaves the field as it was.
            _imageFolderPathInput.text = Path.Combine(Application.streamingAssetsPath, config.ImageFolderPath);
        }

        _informationTitle.text = config.InformationScreenTitle;
        _informationText.text = config.InformationScreenText;
        _durationSlider.value = config.InformationScreenDuration;
    }

    public void BrowseForImageFolder()
    {
        // Opens SimpleFileBrowser in folder mode at the streaming assets root; the chosen path is
        // written into the input field.
        FileBrowser.ShowLoadDialog(OnFolderSelected, OnCancel, true, Application.streamingAssetsPath,
            "Select Image Folder", "Select");
    }


    private void OnCancel()
    {
        return;
    }

    private void OnFolderSelected(string path)
    {
        _imageFolderPathInput.text = path;
        return;
    }

    public void OnImageFolderPathChanged(string path)
    {
        path = path.Replace(Application.streamingAssetsPath.Replace('/', '\\'), Application.streamingAssetsPath);
        // The error label shows exactly when the path lacks the streaming assets root, and such a
        // path is never saved.
        _errorMsg.enabled = !path.Contains(Application.streamingAssetsPath);

        if (!path.Contains(Application.streamingAssetsPath))
        {
            return;
        }


        // Removes the root followed by either separator, e.g. root C:/App/StreamingAssets and
        // input C:/App/StreamingAssets/Blur leaves Blur.
        path = path.Replace(Application.streamingAssetsPath + "/", "");
        path = path.Replace(Application.streamingAssetsPath + "\\", "");

        ConfigurationManager.Instance.LoadedConfig.ScreenDistanceBlurConfiguration.ImageFolderPath = path;
        ConfigurationManager.Instance.Save();
    }

    public void OnInformationTitleChanged(string s)
    {
        ConfigurationManager.Instance.LoadedConfig.ScreenDistanceBlurConfiguration.InformationScreenTitle = s;
        ConfigurationManager.Instance.Save();
    }

    public void OnInformationTextChanged(string s)
    {
        ConfigurationManager.Instance.LoadedConfig.ScreenDistanceBlurConfiguration.InformationScreenText = s;
        ConfigurationManager.Instance.Save();
    }

    public void OnDurationSliderChanged(float value)
    {
        // Shows the raw float followed by s, so 7.5 reads 7.5s; every slider move saves.
        _durationValue.text = value + "s";
        ConfigurationManager.Instance.LoadedConfig.ScreenDistanceBlurConfiguration.InformationScreenDuration = value;
        ConfigurationManager.Instance.Save();
    }
}
