/*
 * Binds a settings panel to the SharedGaze section of the loaded configuration. Start copies
 * stored values into the fields, and each field callback writes one value back and saves the whole
 * configuration at once. The image folder is kept relative to the streaming assets folder: the
 * browser opens there, and a path outside that root is flagged and not stored.
 */
using System.IO;
using SimpleFileBrowser;
using UnityEngine;
using UnityEngine.UI;

public class SharedGazeConfigurationUI : MonoBehaviour
{
    [SerializeField] private InputField _imageFolderPathInput;

    [SerializeField] private Text _errorMsg;
    [SerializeField] private InputField _informationTitle;
    [SerializeField] private InputField _informationText;
    [SerializeField] private Slider _durationSlider;
    [SerializeField] private Text _durationValue;

    private void Start()
    {
        var config = ConfigurationManager.Instance.LoadedConfig.SharedGazeConfiguration;
        if (!string.IsNullOrEmpty(config.ImageFolderPath))
        {
            // The stored value is relative, so it is joined with the streaming assets root for
            // display; an empty value leaves the field unchanged.
            _imageFolderPathInput.text = Path.Combine(Application.streamingAssetsPath, config.ImageFolderPath);
        }

        _informationTitle.text = config.InformationScreenTitle;
        _informationText.text = config.InformationScreenText;
        _durationSlider.value = config.InformationScreenDuration;
    }

    public void BrowseForImageFolder()
    {
        // The true argument selects folder mode in SimpleFileBrowser; the picked path is written
        // into the input field.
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
        // input C:/App/StreamingAssets/Gaze leaves Gaze.
        path = path.Replace(Application.streamingAssetsPath + "/", "");
        path = path.Replace(Application.streamingAssetsPath + "\\", "");

        ConfigurationManager.Instance.LoadedConfig.SharedGazeConfiguration.ImageFolderPath = path;
        ConfigurationManager.Instance.Save();
    }

    public void OnInformationTitleChanged(string s)
    {
        ConfigurationManager.Instance.LoadedConfig.SharedGazeConfiguration.InformationScreenTitle = s;
        ConfigurationManager.Instance.Save();
    }

    public void OnInformationTextChanged(string s)
    {
        ConfigurationManager.Instance.LoadedConfig.SharedGazeConfiguration.InformationScreenText = s;
        ConfigurationManager.Instance.Save();
    }

    public void OnDurationSliderChanged(float value)
    {
        // Shows the raw float followed by s, so 3 reads 3s; every slider move saves.
        _durationValue.text = value + "s";
        ConfigurationManager.Instance.LoadedConfig.SharedGazeConfiguration.InformationScreenDuration = value;
        ConfigurationManager.Instance.Save();
    }
}
