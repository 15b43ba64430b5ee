/*
 * Holds the angle blur module's image folder, information screen texts and duration, and edits
 * them from a panel. Browsing opens a folder picker in StreamingAssets and puts the chosen path
 * into the input field. OnImageFolderPathChanged then checks that path, stores it relative to
 * StreamingAssets and saves. The text and duration handlers each write one field and save.
 */
using CoreComponents.Utilities;
using SimpleFileBrowser;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class AngleBlurConfiguration
{
    public string ImageFolderPath;
    
    public string InformationScreenTitle;
    public string InformationScreenText;
    public float InformationScreenDuration;
}

//if you have UI stuff
public class AngleBlurConfigurationUI : MonoBehaviour
{
    [SerializeField] private InputField _imageFolderPathInput;
    [SerializeField] private Text _errorMsg;
    [SerializeField] private InputField _informationTitle;
    [SerializeField] private InputField _informationText;
    [SerializeField] private Slider _durationSlider;
    [SerializeField] private Text _durationValue;

    private void Start()
    {
        var config = Singleton<ConfigurationManager>.Instance.LoadedConfig.AngleBlurConfiguration;
        if(!string.IsNullOrEmpty(config.ImageFolderPath))
        {
            _imageFolderPathInput.text = System.IO.Path.Combine(Application.streamingAssetsPath, config.ImageFolderPath);
        }
        _informationTitle.text = config.InformationScreenTitle;
        _informationText.text = config.InformationScreenText;
        _durationSlider.value = config.InformationScreenDuration;
    }

    public void BrowseForImageFolder()
    {
        // The true argument puts the dialog in folder mode, so it returns a directory, not a file.
        FileBrowser.ShowLoadDialog(OnFolderSelected, OnCancel, true,
            Application.streamingAssetsPath, "Select Image Folder", "Select");
    }
    
    private void OnCancel() { }
    
    private void OnFolderSelected(string path)
    {
        // Only fills the field; validation and storing are left to OnImageFolderPathChanged.
        _imageFolderPathInput.text = path;
    }
    
    public void OnImageFolderPathChanged(string path)
    {
        path = path.Replace(Application.streamingAssetsPath.Replace('/', '\\'), Application.streamingAssetsPath);
        // Any path that does not contain the StreamingAssets path shows the error and is dropped.
        // For example, /game/StreamingAssets/Blur/Set1 is stored as Blur/Set1.
        _errorMsg.enabled = !path.Contains(Application.streamingAssetsPath);
        
        if (!path.Contains(Application.streamingAssetsPath)) return;
        
        //Make path relative form StreamingAssets folder making it portable
        path = path.Replace(Application.streamingAssetsPath + "/", "");
        path = path.Replace(Application.streamingAssetsPath + "\\", "");
        
        Singleton<ConfigurationManager>.Instance.LoadedConfig.AngleBlurConfiguration.ImageFolderPath = path;
        Singleton<ConfigurationManager>.Instance.Save();
    }
    
    public void OnInformationTitleChanged(string s)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.AngleBlurConfiguration.InformationScreenTitle = s;
        Singleton<ConfigurationManager>.Instance.Save();
    }
    public void OnInformationTextChanged(string s)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.AngleBlurConfiguration.InformationScreenText = s;
        Singleton<ConfigurationManager>.Instance.Save();
    }
    public void OnDurationSliderChanged(float value)
    {
        // float.ToString uses the current culture, so 2.5 may show as "2,5s" on some systems.
        _durationValue.text = value.ToString() + "s";
        Singleton<ConfigurationManager>.Instance.LoadedConfig.AngleBlurConfiguration.InformationScreenDuration = value;
        Singleton<ConfigurationManager>.Instance.Save();
    }
}
