/*
 * Holds the saved settings for the magnifying-glass scene and a UI component that shows and edits
 * them. Start reads the shared configuration from ConfigurationManager once and copies each value
 * into its input field, slider or toggle. After that, each UI callback writes its one value back
 * into that same shared object and calls Save straight away, so every edit is stored on its own.
 * The image folder is shown as a full path but stored relative to the streaming assets folder, and
 * a path outside that folder turns on the error label and is not saved.
 */
using System;
using System.IO;
using SimpleFileBrowser;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plain data record saved as part of the loaded configuration. MagnifyingGlassFast reads
/// MagnifyingGlassSize as centimetres, the scene handler passes Magnification to the glass, and the
/// scene handler uses backgroundOpacity as the alpha of the background material.
/// </summary>
[Serializable]
public class MagnifyingGlassConfiguration
{
    /// <summary>
    /// Relative to Application.streamingAssetsPath: OnImageFolderPathChanged strips that prefix
    /// before saving, and Start and the scene handler combine it back on.
    /// </summary>
    public string ImageFolderPath;

    public float ProgressDelay;

    public bool Loop;

    public string InformationScreenTitle;

    public string InformationScreenText;

    public bool ShowTobiiLogo;

    public float MagnifyingGlassSize;

    public float Magnification;

    public float backgroundOpacity;
}

public class MagnifyingGlassConfigurationUI : MonoBehaviour
{
    [SerializeField]
    private InputField _imageFolderPathInput;
    [SerializeField]
    private Text _errorMsg;

    [SerializeField]
    private Slider _delaySlider;
    [SerializeField]
    private Text _delayValue;

    [SerializeField]
    private Toggle _loop;

    [SerializeField]
    private InputField _informationTitle;
    [SerializeField]
    private InputField _informationText;


    [SerializeField]
    private Toggle _showTobiiLogo;

    [SerializeField]
    private Text _magSizeValue;
    [SerializeField]
    private Slider _magSizeSlider;

    [SerializeField]
    private Text _magnificationValue;
    [SerializeField]
    private Slider _magnificationSlider;

    [SerializeField]
    private Text _backgroundOpacityValue;
    [SerializeField]
    private Slider _backgroundOpacitySlider;

    void Start()
    {
        MagnifyingGlassConfiguration magnifyingGlassConfiguration = ConfigurationManager.Instance.LoadedConfig.MagnifyingGlassConfiguration;

        // An empty folder leaves the field as the scene set it, rather than showing the bare
        // streaming assets root that combining with nothing would give.
        if (string.IsNullOrEmpty(magnifyingGlassConfiguration.ImageFolderPath) == false)
        {
            _imageFolderPathInput.text = System.IO.Path.Combine(Application.streamingAssetsPath, magnifyingGlassConfiguration.ImageFolderPath);
        }

        _delaySlider.value = magnifyingGlassConfiguration.ProgressDelay;

        _loop.isOn = magnifyingGlassConfiguration.Loop;

        // Title and text are only overwritten when non-empty, so the text placed in the scene
        // stays for values that were never set.
        if (string.IsNullOrEmpty(magnifyingGlassConfiguration.InformationScreenTitle) == false)
        {
            _informationTitle.text = magnifyingGlassConfiguration.InformationScreenTitle;
        }
        if (string.IsNullOrEmpty(magnifyingGlassConfiguration.InformationScreenText) == false)
        {
            _informationText.text = magnifyingGlassConfiguration.InformationScreenText;
        }
        _showTobiiLogo.isOn = magnifyingGlassConfiguration.ShowTobiiLogo;

        _magSizeSlider.value = magnifyingGlassConfiguration.MagnifyingGlassSize;

        _magnificationSlider.value = magnifyingGlassConfiguration.Magnification;

        _backgroundOpacitySlider.value = magnifyingGlassConfiguration.backgroundOpacity;
    }

    public void BrowseForImageFolder()
    {
        // Opens the file browser in folder mode, starting at the streaming assets folder;
        // cancelling does nothing.
        SimpleFileBrowser.FileBrowser.ShowLoadDialog(OnFolderSelected, OnCancel, true, Application.streamingAssetsPath, "Select Image Folder", "Select");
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
        // Turns a backslash spelling of the root into its forward-slash form so the checks below
        // match either one; with root C:/App/StreamingAssets, the input
        // C:\App\StreamingAssets\Pics becomes C:/App/StreamingAssets\Pics.
        path = path.Replace(Application.streamingAssetsPath.Replace('/', '\\'), Application.streamingAssetsPath);
        // The error label is visible exactly when the root is missing from the path; the test is a
        // case-sensitive Contains, not a prefix check.
        _errorMsg.enabled = !path.Contains(Application.streamingAssetsPath);
        if (path.Contains(Application.streamingAssetsPath) == false)
        {
            return;
        }

        // Removing the root with either separator leaves a relative folder, so the example above
        // is stored as Pics; a path that is the root itself has no separator to match and keeps
        // the full root.
        path = path.Replace(Application.streamingAssetsPath + "/", "");
        path = path.Replace(Application.streamingAssetsPath + @"\", "");

        ConfigurationManager.Instance.LoadedConfig.MagnifyingGlassConfiguration.ImageFolderPath = path;
        ConfigurationManager.Instance.Save();
    }

    public void OnDelaySliderChanged(float value)
    {
        // The s suffix shows the delay as seconds; the raw float is what gets stored.
        _delayValue.text = value.ToString() + "s";
        ConfigurationManager.Instance.LoadedConfig.MagnifyingGlassConfiguration.ProgressDelay = value;
        ConfigurationManager.Instance.Save();
    }

    public void OnLoopToggle(bool value)
    {
        ConfigurationManager.Instance.LoadedConfig.MagnifyingGlassConfiguration.Loop = value;
        ConfigurationManager.Instance.Save();
    }

    public void OnInformationTitleChanged(string s)
    {
        ConfigurationManager.Instance.LoadedConfig.MagnifyingGlassConfiguration.InformationScreenTitle = s;
        ConfigurationManager.Instance.Save();
    }

    public void OnInformationTextChanged(string s)
    {
        ConfigurationManager.Instance.LoadedConfig.MagnifyingGlassConfiguration.InformationScreenText = s;
        ConfigurationManager.Instance.Save();
    }

    public void OnShowTobiiLogoToggle(bool value)
    {
        ConfigurationManager.Instance.LoadedConfig.MagnifyingGlassConfiguration.ShowTobiiLogo = value;
        ConfigurationManager.Instance.Save();
    }
    public void OnMagSizeSliderChanged(float value)
    {
        _magSizeValue.text = value.ToString();
        ConfigurationManager.Instance.LoadedConfig.MagnifyingGlassConfiguration.MagnifyingGlassSize = value;
        ConfigurationManager.Instance.Save();
    }

    public void OnMagnificationSliderChanged(float value)
    {
        _magnificationValue.text = value.ToString();
        ConfigurationManager.Instance.LoadedConfig.MagnifyingGlassConfiguration.Magnification = value;
        ConfigurationManager.Instance.Save();
    }

    public void OnBackgroundOpacitySliderChanged(float value)
    {
        _backgroundOpacityValue.text = value.ToString();
        ConfigurationManager.Instance.LoadedConfig.MagnifyingGlassConfiguration.backgroundOpacity = value;
        ConfigurationManager.Instance.Save();
    }
}
