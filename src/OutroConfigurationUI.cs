/*
 * Edits the outro section of the shared loaded configuration from Unity UI controls. Start fills
 * the inputs, toggles, slider and return-scene dropdown from the saved values. The dropdown is
 * rebuilt from the configuration's SceneOrder list each time. Every public handler then copies one
 * control value into the outro section and saves the whole configuration at once. The image folder
 * is displayed as an absolute path and stored relative to the streaming assets folder.
 */
using System.Collections.Generic;
using System.IO;
using SimpleFileBrowser;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OutroConfigurationUI : MonoBehaviour
{
    [SerializeField] private InputField _imageFolderPathInput;
    [SerializeField] private Text _errorMsg;
    [SerializeField] private Slider _delaySlider;
    [SerializeField] private Text _delayValue;
    [SerializeField] private Toggle _loop;
    [SerializeField] private InputField _contactURLInput;
    [SerializeField] private InputField _learnMoreURLInput;
    [SerializeField] private InputField _feedbackURLInput;
    [SerializeField] private InputField _headingTextInput;
    [SerializeField] private InputField _subheadingTextInput;
    [SerializeField] private InputField _subsubheadingTextInput;
    [SerializeField] private Toggle _showTobiiLogo;
    [SerializeField] private Toggle _dimBackground;
    [SerializeField] private TMP_Dropdown DropDownReturnSceneName;
    
    void Start()
    {
        OutroConfiguration config = ConfigurationManager.Instance.LoadedConfig.OutroConfiguration;

        if (!string.IsNullOrEmpty(config.ImageFolderPath))
        {
            // Rebuilds the absolute path from the stored relative one; an empty stored path keeps
            // the field's existing text.
            _imageFolderPathInput.text = Path.Combine(Application.streamingAssetsPath, config.ImageFolderPath);
        }

        // The three heading fields are only overwritten when a saved value exists, so empty config
        // entries keep the text the fields start with, unlike the URL fields below.
        if (!string.IsNullOrEmpty(config.SceneHeadingText))
        {
            _headingTextInput.text = config.SceneHeadingText;
        }
        
        if (!string.IsNullOrEmpty(config.SceneSubHeadingText))
        {
            _subheadingTextInput.text = config.SceneSubHeadingText;
        }
        
        if (!string.IsNullOrEmpty(config.SceneSubSubHeadingText))
        {
            _subsubheadingTextInput.text = config.SceneSubSubHeadingText;
        }

        // The delay label is not set here; only OnDelaySliderChanged writes it.
        _delaySlider.value = config.ProgressDelay;
        _contactURLInput.text = config.ContactURL;
        _learnMoreURLInput.text = config.LearnMoreURL;
        _feedbackURLInput.text = config.FeedbackURL;
        _loop.isOn = config.Loop;
        _showTobiiLogo.isOn = config.ShowTobiiLogo;
        _dimBackground.isOn = config.DimBackground;

        // Replaces any options set up on the dropdown, so its entries match SceneOrder index for
        // index, which OnDropReturnToSceneChanged relies on.
        DropDownReturnSceneName.options = new List<TMP_Dropdown.OptionData>();

        for (int i = 0; i < ConfigurationManager.Instance.LoadedConfig.SceneOrder.Count; i++)
        {
            DropDownReturnSceneName.options.Add(new TMP_Dropdown.OptionData(ConfigurationManager.Instance.LoadedConfig.SceneOrder[i]));
        }

        // IndexOf returns -1 when the saved scene is not in SceneOrder. For example, with
        // SceneOrder [Intro, Regions, Outro], a saved Regions gives 1, and a saved name missing
        // from the list falls back to 0, the first scene.
        int selectedValue =
            ConfigurationManager.Instance.LoadedConfig.SceneOrder.IndexOf(config.SceneNameToReturnTo);

        if (selectedValue == -1)
        {
            selectedValue = 0;
        }

        // Sets the selection without raising the change event, so the fallback to index 0 is only
        // shown and is not written back to the config.
        DropDownReturnSceneName.SetValueWithoutNotify(selectedValue);
    }

    /// <summary>
    /// Select image folder 
    /// </summary>
    public void BrowseForImageFolder()
    {
        // Opens the dialog in folder mode at streaming assets; the selection is copied into the
        // input field by OnFolderSelected.
        FileBrowser.ShowLoadDialog(OnFolderSelected, OnCancel, true, Application.streamingAssetsPath, "Select Image Folder", "Select");
    }

    /// <summary>
    /// Required as the dialog's cancel callback; cancelling changes nothing.
    /// </summary>
    private void OnCancel()
    {
    }

    private void OnFolderSelected(string path)
    {
        _imageFolderPathInput.text = path;
    }

    public void OnImageFolderPathChanged(string path)
    {
        // Turns a backslash spelling of the streaming assets prefix into the forward-slash
        // spelling, then strips the prefix and its separator. For example,
        // X:\Data\StreamingAssets\Outro becomes X:/Data/StreamingAssets\Outro, then Outro.
        path = path.Replace(Application.streamingAssetsPath.Replace('/', '\\'), Application.streamingAssetsPath);
        _errorMsg.enabled = !path.Contains(Application.streamingAssetsPath);
        path = path.Replace(Application.streamingAssetsPath + "/", "");
        path = path.Replace(Application.streamingAssetsPath + "\\", "");

        ConfigurationManager.Instance.LoadedConfig.OutroConfiguration.ImageFolderPath = path;
        ConfigurationManager.Instance.Save();
    }

    public void OnDelaySliderChanged(float value)
    {
        // Float formatting follows the current culture, so 2.5 shows as 2.5s or 2,5s.
        _delayValue.text = value.ToString() + "s";
        ConfigurationManager.Instance.LoadedConfig.OutroConfiguration.ProgressDelay = value;
        ConfigurationManager.Instance.Save();
    }

    public void OnLoopToggle(bool value)
    {
        ConfigurationManager.Instance.LoadedConfig.OutroConfiguration.Loop = value;
        ConfigurationManager.Instance.Save();
    }

    public void OnContactURLChanged(string value)
    {
        ConfigurationManager.Instance.LoadedConfig.OutroConfiguration.ContactURL = value;
        ConfigurationManager.Instance.Save();
    }
    
    public void OnLearnMoreURLChanged(string value)
    {
        ConfigurationManager.Instance.LoadedConfig.OutroConfiguration.LearnMoreURL = value;
        ConfigurationManager.Instance.Save();
    }
    
    public void OnFeedbackURLChanged(string value)
    {
        ConfigurationManager.Instance.LoadedConfig.OutroConfiguration.FeedbackURL = value;
        ConfigurationManager.Instance.Save();
    }
    
    public void OnSceneHeadingChanged(string s)
    {
        ConfigurationManager.Instance.LoadedConfig.OutroConfiguration.SceneHeadingText = s;
        ConfigurationManager.Instance.Save();
    }
    public void OnSceneSubHeadingChanged(string s)
    {
        ConfigurationManager.Instance.LoadedConfig.OutroConfiguration.SceneSubHeadingText = s;
        ConfigurationManager.Instance.Save();
    }
    
    public void OnSceneSubSubHeadingChanged(string s)
    {
        ConfigurationManager.Instance.LoadedConfig.OutroConfiguration.SceneSubSubHeadingText = s;
        ConfigurationManager.Instance.Save();
    }

    public void OnShowTobiiLogoToggle(bool value)
    {
        ConfigurationManager.Instance.LoadedConfig.OutroConfiguration.ShowTobiiLogo = value;
        ConfigurationManager.Instance.Save();
    }
    
    public void OnDimBackgroundToggle(bool value)
    {
        ConfigurationManager.Instance.LoadedConfig.OutroConfiguration.DimBackground = value;
        ConfigurationManager.Instance.Save();
    }

    /// <summary>
    /// value is the option index; because the options mirror SceneOrder, the stored text is the
    /// scene name at that position.
    /// </summary>
    public void OnDropReturnToSceneChanged(int value)
    {
        ConfigurationManager.Instance.LoadedConfig.OutroConfiguration.SceneNameToReturnTo =
            DropDownReturnSceneName.options[value].text;
        ConfigurationManager.Instance.Save();
    }
}
