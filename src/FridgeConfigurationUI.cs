/*
 * Connects the fridge settings panel to FridgeConfiguration in
 * ConfigurationManager.Instance.LoadedConfig. Start loads the saved folder, information title,
 * text and duration into the controls. Each edit handler copies its new value into the config and
 * saves immediately, except that the folder handler refuses paths outside the streaming assets
 * folder.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using SimpleFileBrowser;

public class FridgeConfigurationUI : MonoBehaviour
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
    private Slider _durationSlider;

    [SerializeField]
    private Text _durationValue;

    private void Start()
    {
        FridgeConfiguration configuration = ConfigurationManager.Instance.LoadedConfig.FridgeConfiguration;

        if (!string.IsNullOrEmpty(configuration.ImageFolderPath))
        {
            // Stored folders are relative to the streaming assets folder, so Path.Combine rebuilds
            // the full path for display.
            _imageFolderPathInput.text = Path.Combine(Application.streamingAssetsPath, configuration.ImageFolderPath);
        }
        _informationTitle.text = configuration.InformationScreenTitle;
        _informationText.text = configuration.InformationScreenText;
        _durationSlider.value = configuration.InformationScreenDuration;
    }

    public void BrowseForImageFolder()
    {
        FileBrowser.ShowLoadDialog(OnFolderSelected, OnCancel, true, Application.streamingAssetsPath, "Select Image Folder", "Select");
    }

    void OnCancel()
    {
        // no-op
    }

    private void OnFolderSelected(string path)
    {
        // This only fills the input; the value is stored in OnImageFolderPathChanged.
        _imageFolderPathInput.text = path;
    }

    public void OnImageFolderPathChanged(string path)
    {
        // The streaming assets root is first normalized from its backslash form so the Contains
        // test works on paths with either separator.
        path = path.Replace(Application.streamingAssetsPath.Replace('/', '\\'), Application.streamingAssetsPath);
        _errorMsg.enabled = !path.Contains(Application.streamingAssetsPath);

        if (!path.Contains(Application.streamingAssetsPath))
        {
            return;
        }

        // Cutting off the root plus a separator leaves a relative path such as Photos, which Start
        // later recombines.
        path = path.Replace(Application.streamingAssetsPath + "/", "");
        path = path.Replace(Application.streamingAssetsPath + "\\", "");

        ConfigurationManager.Instance.LoadedConfig.FridgeConfiguration.ImageFolderPath = path;
        ConfigurationManager.Instance.Save();
    }

    public void OnInformationTitleChanged(string s)
    {
        ConfigurationManager.Instance.LoadedConfig.FridgeConfiguration.InformationScreenTitle = s;
        ConfigurationManager.Instance.Save();
    }

    public void OnInformationTextChanged(string s)
    {
        ConfigurationManager.Instance.LoadedConfig.FridgeConfiguration.InformationScreenText = s;
        ConfigurationManager.Instance.Save();
    }

    public void OnDurationSliderChanged(float value)
    {
        _durationValue.text = value.ToString() + "s";
        ConfigurationManager.Instance.LoadedConfig.FridgeConfiguration.InformationScreenDuration = value;
        ConfigurationManager.Instance.Save();
    }
}
