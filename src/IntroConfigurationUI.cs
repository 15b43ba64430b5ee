using SimpleFileBrowser;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IntroConfigurationUI : MonoBehaviour
{
    #region --- SERIALIZED MEMBERS ---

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
    private Toggle _onePointCalibration;
    [SerializeField]
    private Toggle _defaultGazeBubbleState;
    [SerializeField]
    private InputField _headingTextInput;
    [SerializeField]
    private InputField _subheadingTextInput;
    [SerializeField]
    private Toggle _showTobiiLogo;
    [SerializeField]
    private Toggle _dimBackground;
    [SerializeField]
    private TMP_Dropdown _theme;
    [SerializeField]
    private Toggle _gazeResponsiveStartBtn;

    #endregion

    #region --- INITIALIZATION ---

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        IntroConfiguration config = Singleton<ConfigurationManager>.Instance.LoadedConfig.IntroConfiguration;

        if (!string.IsNullOrEmpty(config.ImageFolderPath))
        {
            _imageFolderPathInput.text = Path.Combine(Application.streamingAssetsPath, config.ImageFolderPath);
        }

        _delaySlider.value = config.ProgressDelay;
        _loop.isOn = config.Loop;
        _onePointCalibration.isOn = config.OnePointCalibration;

        if (!string.IsNullOrEmpty(config.SceneHeadingText))
        {
            _headingTextInput.text = config.SceneHeadingText;
        }

        if (!string.IsNullOrEmpty(config.SceneSubHeadingText))
        {
            _subheadingTextInput.text = config.SceneSubHeadingText;
        }

        _showTobiiLogo.isOn = config.ShowTobiiLogo;
        _dimBackground.isOn = config.DimBackground;
        _defaultGazeBubbleState.isOn = config.DefaultGazeBubbleState;
        _theme.value = _theme.options.FindIndex(x => x.text == config.Theme);
        _gazeResponsiveStartBtn.isOn = config.GazeResponsiveStartBtn;
    }

    #endregion

    #region --- CALLBACKS ---

    /// <summary>
    /// Browses for image folder.
    /// </summary>
    public void BrowseForImageFolder()
    {
        FileBrowser.ShowLoadDialog(OnFolderSelected, OnCancel, true, Application.streamingAssetsPath, "Select Image Folder", "Select");
    }

    /// <summary>
    /// Called when cancelled.
    /// </summary>
    private void OnCancel()
    { }

    /// <summary>
    /// Called when folder is selected.
    /// </summary>
    /// <param name="path">Path.</param>
    private void OnFolderSelected(string path)
    {
        _imageFolderPathInput.text = path;
    }

    /// <summary>
    /// Called when image folder path is changed.
    /// </summary>
    /// <param name="path">Path.</param>
    public void OnImageFolderPathChanged(string path)
    {
        path = path.Replace(Application.streamingAssetsPath.Replace('/', '\\'), Application.streamingAssetsPath);
        _errorMsg.enabled = !path.Contains(Application.streamingAssetsPath);
        path = path.Replace($"{Application.streamingAssetsPath}/", "");
        path = path.Replace($"{Application.streamingAssetsPath}\\", "");
        Singleton<ConfigurationManager>.Instance.LoadedConfig.IntroConfiguration.ImageFolderPath = path;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// Called when delay is changed.
    /// </summary>
    /// <param name="value">Value.</param>
    public void OnDelaySliderChanged(float value)
    {
        _delayValue.text = $"{value}s";
        Singleton<ConfigurationManager>.Instance.LoadedConfig.IntroConfiguration.ProgressDelay = value;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// Loop toggle, user can set whether to continue the video in a loop.
    /// </summary>
    /// <param name="value"></param>
    public void OnLoopToggle(bool value)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.IntroConfiguration.Loop = value;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// Called when the one-point calibration toggle is changed.
    /// </summary>
    /// <param name="value"></param>
    public void OnOnePointCalibrationToggle(bool value)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.IntroConfiguration.OnePointCalibration = value;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// Called when the scene heading is changed.
    /// </summary>
    /// <param name="s"></param>
    public void OnSceneHeaadingChanged(string s)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.IntroConfiguration.SceneHeadingText = s;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// Called when the scene sub-heading is changed.
    /// </summary>
    /// <param name="s"></param>
    public void OnSceneSubHeaadingChanged(string s)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.IntroConfiguration.SceneSubHeadingText = s;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// Called when the show Tobii logo toggle changes.
    /// </summary>
    /// <param name="value"></param>
    public void OnShowTobiiLogoToggle(bool value)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.IntroConfiguration.ShowTobiiLogo = value;
        Singleton<ConfigurationManager>.Instance.Save();
    }
    
    /// <summary>
    /// Called when the dim background toggle changes.
    /// </summary>
    /// <param name="value"></param>
    public void OnDimBackgroundToggle(bool value)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.IntroConfiguration.DimBackground = value;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// Called when the theme is changed.
    /// </summary>
    /// <param name="value"></param>
    public void OnThemeChanged(int value)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.IntroConfiguration.Theme = _theme.options[value].text;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// Called when the default gaze bubble state toggle is toggled.
    /// </summary>
    /// <param name="value"></param>
    public void OnDefaultGazeBubbleStateToggle(bool value)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.IntroConfiguration.DefaultGazeBubbleState = value;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// Called when the gaze responsive start btn toggle is toggled.
    /// </summary>
    /// <param name="value"></param>
    public void OnGazeResponsiveStartBtnToggle(bool value)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.IntroConfiguration.GazeResponsiveStartBtn = value;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    #endregion
}
