/*
 * Stores the 360 video module's settings and edits them from a settings panel. The serializable
 * data lives in ConfigurationManager.LoadedConfig. Start copies it into the controls, and each
 * change handler writes one field back and calls Save at once, so every edit is kept. The video
 * path is stored relative to StreamingAssets and joined back into a full path for display.
 */
using UnityEngine;
using System.IO;
using CoreComponents.Utilities;
using UnityEngine.UI;
using SimpleFileBrowser;

[System.Serializable]
public class Video360PlayerConfiguration
{
    public string Video360Path;
    
    public string InformationScreenTitle;
    public string InformationScreenText;
    public float InformationScreenDuration;
}

//if you have UI stuff
public class Video360PlayerConfigurationUI : MonoBehaviour
{
    [SerializeField] private InputField _videoPathInput;
    [SerializeField] private Text _errorMsg;
    [SerializeField] private InputField _informationTitle;
    [SerializeField] private InputField _informationText;
    [SerializeField] private Slider _durationSlider;
    [SerializeField] private Text _durationValue;

    private void Start()
    {
        var config = Singleton<ConfigurationManager>.Instance.LoadedConfig.Video360PlayerConfiguration;
        if(!string.IsNullOrEmpty(config.Video360Path))
        {
            // Path.Combine inserts the platform separator, which is why the path handler strips
            // both the slash and backslash forms.
            _videoPathInput.text = Path.Combine(Application.streamingAssetsPath, config.Video360Path);
        }
        _informationTitle.text = config.InformationScreenTitle;
        _informationText.text = config.InformationScreenText;
        // Setting a Slider's value raises its change event when the value differs, so a wired
        // handler also saves during Start.
        _durationSlider.value = config.InformationScreenDuration;
    }
    
    public void BrowseFor360Video()
    {
        // The true argument adds an all-files filter beside Videos. The dialog opens in
        // StreamingAssets and, with false, picks a single file rather than a folder.
        FileBrowser.SetFilters(true, new FileBrowser.Filter("Videos", new string[] {".mov", ".mp4"}));
        FileBrowser.SetDefaultFilter(".mp4");
        FileBrowser.ShowLoadDialog(OnFileSelected, OnCancel, false,
            Application.streamingAssetsPath, "Select Video", "Select");
    }
    
    private void OnFileSelected(string path)
    {
        _videoPathInput.text = path;
    }
    
    private void OnCancel() { }
    
    public void OnVideoPathChanged(string path)
    {
        path = path.Replace(Application.streamingAssetsPath.Replace('/', '\\'), Application.streamingAssetsPath);
        // A path outside StreamingAssets only shows the error and is not saved. For example,
        // /game/StreamingAssets/Videos/a.mp4 is stored as Videos/a.mp4.
        _errorMsg.enabled = !path.Contains(Application.streamingAssetsPath);
        
        if (!path.Contains(Application.streamingAssetsPath)) return;
        
        //Make path relative form StreamingAssets folder making it portable
        path = path.Replace(Application.streamingAssetsPath + "/", "");
        path = path.Replace(Application.streamingAssetsPath + "\\", "");
        
        Singleton<ConfigurationManager>.Instance.LoadedConfig.Video360PlayerConfiguration.Video360Path = path;
        Singleton<ConfigurationManager>.Instance.Save();
    }
    
    public void OnInformationTitleChanged(string s)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.Video360PlayerConfiguration.InformationScreenTitle = s;
        Singleton<ConfigurationManager>.Instance.Save();
    }
    public void OnInformationTextChanged(string s)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.Video360PlayerConfiguration.InformationScreenText = s;
        Singleton<ConfigurationManager>.Instance.Save();
    }
    public void OnDurationSliderChanged(float value)
    {
        // The label shows the raw float with an s suffix; for example, 5 becomes "5s".
        _durationValue.text = value.ToString() + "s";
        Singleton<ConfigurationManager>.Instance.LoadedConfig.Video360PlayerConfiguration.InformationScreenDuration = value;
        Singleton<ConfigurationManager>.Instance.Save();
    }
}
