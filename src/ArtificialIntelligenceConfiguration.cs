/*
 * Holds the AI assistant module's settings: image folder, information screen texts and duration,
 * the directive text, raw trigger words, a voice index and a region display flag. The panel fills
 * its input fields, dropdown, toggle and slider from ConfigurationManager.LoadedConfig in Start.
 * Every handler writes one field back and saves at once. The image folder path goes through the
 * same StreamingAssets check and relative-path conversion as the other module panels.
 */
using CoreComponents.Utilities;
using SimpleFileBrowser;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


[System.Serializable]
public class ArtificialIntelligenceConfiguration
{
    public string ImageFolderPath;

    public string InformationScreenTitle;
    public string InformationScreenText;
    public float InformationScreenDuration;

    public string ChatGPTDirectiveText;
    /// <summary>
    /// Kept exactly as typed. Nothing here splits it on commas or trims spaces, so "hello, hey" is
    /// stored as one string.
    /// </summary>
    public string CommaDelimitedTriggerWordsText;

    /// <summary>
    /// An index into the voice dropdown's options as ordered in the panel, so reordering those
    /// options changes which voice a saved index selects.
    /// </summary>
    public int VoiceIndex;
    public bool ShowAzureRegions;
}

//if you have UI stuff
public class ArtificialIntelligenceConfigurationUI : MonoBehaviour
{
    [SerializeField] private InputField _imageFolderPathInput;
    [SerializeField] private Text _errorMsg;
    [SerializeField] private InputField _informationTitle;
    [SerializeField] private InputField _informationText;
    /// <summary>
    /// Bound to ChatGPTDirectiveText, which is stored exactly as entered.
    /// </summary>
    [SerializeField] private InputField _chatGPTDirective;
    [SerializeField] private InputField _commaDelimitedTriggerWords;
    [SerializeField] private TMP_Dropdown _dropdownVoices;
    [SerializeField] private Toggle _toggleShowAzureRegions;
    [SerializeField] private Slider _durationSlider;
    [SerializeField] private Text _durationValue;

    private void Start()
    {
        var config = Singleton<ConfigurationManager>.Instance.LoadedConfig.ArtificialIntelligenceConfiguration;
        if (!string.IsNullOrEmpty(config.ImageFolderPath))
        {
            _imageFolderPathInput.text = System.IO.Path.Combine(Application.streamingAssetsPath, config.ImageFolderPath);
        }
        _informationTitle.text = config.InformationScreenTitle;
        _informationText.text = config.InformationScreenText;
        _chatGPTDirective.text = config.ChatGPTDirectiveText;
        _commaDelimitedTriggerWords.text = config.CommaDelimitedTriggerWordsText;
        // The dropdown, toggle and slider setters raise their change events when the value
        // differs, so wired handlers save during Start.
        _dropdownVoices.value = config.VoiceIndex;
        _toggleShowAzureRegions.isOn = config.ShowAzureRegions;
        _durationSlider.value = config.InformationScreenDuration;
    }

    public void BrowseForImageFolder()
    {
        // Opens in folder mode, starting in StreamingAssets.
        FileBrowser.ShowLoadDialog(OnFolderSelected, OnCancel, true,
             Application.streamingAssetsPath, "Select Image Folder", "Select");
    }

    private void OnCancel() { }

    private void OnFolderSelected(string path)
    {
        _imageFolderPathInput.text = path;
    }

    public void OnImageFolderPathChanged(string path)
    {
        path = path.Replace(Application.streamingAssetsPath.Replace('/', '\\'), Application.streamingAssetsPath);
        // A path outside StreamingAssets only shows the error. For example,
        // /game/StreamingAssets/AI/Faces is stored as AI/Faces.
        _errorMsg.enabled = !path.Contains(Application.streamingAssetsPath);

        if (!path.Contains(Application.streamingAssetsPath)) return;

        //Make path relative form StreamingAssets folder making it portable
        path = path.Replace(Application.streamingAssetsPath + "/", "");
        path = path.Replace(Application.streamingAssetsPath + "\\", "");

        Singleton<ConfigurationManager>.Instance.LoadedConfig.ArtificialIntelligenceConfiguration.ImageFolderPath = path;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    public void OnInformationTitleChanged(string s)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.ArtificialIntelligenceConfiguration.InformationScreenTitle = s;
        Singleton<ConfigurationManager>.Instance.Save();
    }
    public void OnInformationTextChanged(string s)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.ArtificialIntelligenceConfiguration.InformationScreenText = s;
        Singleton<ConfigurationManager>.Instance.Save();
    }
    public void OnChatGPTDirectiveChanged(string s)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.ArtificialIntelligenceConfiguration.ChatGPTDirectiveText = s;
        Singleton<ConfigurationManager>.Instance.Save();
    }
    public void OnCOmmaDelimitedTriggerWordsChanged(string s)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.ArtificialIntelligenceConfiguration.CommaDelimitedTriggerWordsText = s;
        Singleton<ConfigurationManager>.Instance.Save();
    }
    /// <summary>
    /// Stores the dropdown's selected index as given.
    /// </summary>
    public void OnVoiceChanged(int i)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.ArtificialIntelligenceConfiguration.VoiceIndex = i;
        Singleton<ConfigurationManager>.Instance.Save();
    }
    public void OnShowAzureRegionsChanged(bool b)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.ArtificialIntelligenceConfiguration.ShowAzureRegions = b;
        Singleton<ConfigurationManager>.Instance.Save();
    }
    /// <summary>
    /// The duration label reads like "3s" for a value of 3.
    /// </summary>
    public void OnDurationSliderChanged(float value)
    {
        _durationValue.text = value.ToString() + "s";
        Singleton<ConfigurationManager>.Instance.LoadedConfig.ArtificialIntelligenceConfiguration.InformationScreenDuration = value;
        Singleton<ConfigurationManager>.Instance.Save();
    }
}
