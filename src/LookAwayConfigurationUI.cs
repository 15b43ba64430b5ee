/*
 * Edits the look-away section of the shared loaded configuration: the video path, the information
 * screen text and duration, and the center and size of the gaze collider bounds. Start fills the
 * controls from the stored values, and each callback writes one value back through
 * Singleton<ConfigurationManager> and saves immediately. The collider inputs and their labels are
 * shown only when the chosen video differs from one built-in path. Setup makes that decision both
 * at start and whenever a new valid video path is stored.
 */
using SimpleFileBrowser;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class LookAwayConfigurationUI : MonoBehaviour
{
    #region --- SERIALIZED MEMBERS ---

    [SerializeField]
    private InputField _videoPathInput;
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
    [SerializeField]
    private Text _colliderBoundsTextField;
    [SerializeField]
    private Text _colliderCenterTextField;
    [SerializeField]
    private Text _colliderSizeTextField;
    [SerializeField]
    private InputField _centerX;
    [SerializeField]
    private InputField _centerY;
    [SerializeField]
    private InputField _sizeX;
    [SerializeField]
    private InputField _sizeY;

    #endregion

    /// <summary>
    /// True when the current video path is anything other than the built-in path checked in Setup.
    /// It decides whether the collider bounds editors are visible.
    /// </summary>
    private bool userDefined = false;

    #region --- INITIALIZATION ---

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        LookAwayConfiguration config = Singleton<ConfigurationManager>.Instance.LoadedConfig.LookAwayConfiguration;

        // VideoPath is kept relative to the streaming assets folder, so it is joined back to that
        // root for display. A null or empty path keeps the field's scene text.
        if (!string.IsNullOrEmpty(config.VideoPath))
        {
            _videoPathInput.text = Path.Combine(Application.streamingAssetsPath, config.VideoPath);
        }

        // Setup receives the stored relative path, which is the same form OnVideoPathChanged
        // passes, so the comparison with the built-in path matches in both places.
        Setup(config.VideoPath);

        // Only the x and y of the center and size are exposed here; the z components stay as
        // loaded.
        _centerX.text = $"{config.GazeColliderBounds.center.x}";
        _centerY.text = $"{config.GazeColliderBounds.center.y}";
        _sizeX.text = $"{config.GazeColliderBounds.size.x}";
        _sizeY.text = $"{config.GazeColliderBounds.size.y}";

        _informationTitle.text = config.InformationScreenTitle;
        _informationText.text = config.InformationScreenText;
        _durationSlider.value = config.InformationScreenDuration;

    }

    /// <summary>
    /// Setup the specified path.
    /// </summary>
    /// <param name="path">Path.</param>
    private void Setup(string path)
    {
        userDefined = false;
        // This is an exact, case-sensitive string match against a relative path written with a
        // backslash, so a forward-slash spelling of the same file counts as user defined.
        if (path != @"LookAway\DrillWatermelon.mp4")
        {
            userDefined = true;
        }

        _centerX.gameObject.SetActive(userDefined);
        _centerY.gameObject.SetActive(userDefined);
        _sizeX.gameObject.SetActive(userDefined);
        _sizeY.gameObject.SetActive(userDefined);
        _colliderBoundsTextField.gameObject.SetActive(userDefined);
        _colliderCenterTextField.gameObject.SetActive(userDefined);
        _colliderSizeTextField.gameObject.SetActive(userDefined);
    }

    #endregion

    #region --- CALLBACKS ---

    /// <summary>
    /// Browses for video.
    /// </summary>
    public void BrowseForVideo()
    {
        // Filters are reset before each dialog so only .mp4 files can be picked, and the dialog
        // opens in the streaming assets folder.
        FileBrowser.SetFilters(true, new FileBrowser.Filter("Videos", ".mp4"));
        FileBrowser.SetDefaultFilter(".mp4");

        FileBrowser.ShowLoadDialog(OnFileSelected, OnCancel, false, Application.streamingAssetsPath, "Select Video", "Select");
    }

    /// <summary>
    /// On cancel.
    /// </summary>
    private void OnCancel()
    {}

    /// <summary>
    /// On file selected.
    /// </summary>
    /// <param name="path">Path.</param>
    private void OnFileSelected(string path)
    {
        // Only the input text is set here; storing the path is left to OnVideoPathChanged.
        _videoPathInput.text = path;
    }

    /// <summary>
    /// Called when video path is changed.
    /// </summary>
    /// <param name="path">Path.</param>
    public void OnVideoPathChanged(string path)
    {
        // Backslash forms of the streaming assets root are normalized to its forward-slash form,
        // so the single Contains check below recognizes both spellings.
        path = path.Replace(Application.streamingAssetsPath.Replace('/', '\\'), Application.streamingAssetsPath);
        _errorMsg.enabled = !path.Contains(Application.streamingAssetsPath);
       
        if (!path.Contains(Application.streamingAssetsPath))
        {
            return;
        }

        // Both separator forms after the root are stripped, leaving a relative path. For a root of
        // C:/App/StreamingAssets, the text C:/App/StreamingAssets\LookAway\clip.mp4 is stored as
        // LookAway\clip.mp4.
        path = path.Replace($"{Application.streamingAssetsPath}/", "");
        path = path.Replace($"{Application.streamingAssetsPath}\\", "");
        Singleton<ConfigurationManager>.Instance.LoadedConfig.LookAwayConfiguration.VideoPath = path;
        Singleton<ConfigurationManager>.Instance.Save();

        // Setup runs after the save, so the collider controls reflect the path just stored.
        Setup(path);
    }

    /// <summary>
    /// Called when information title is changed.
    /// </summary>
    /// <param name="s">s.</param>
    public void OnInformationTitleChanged(string s)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.LookAwayConfiguration.InformationScreenTitle = s;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// Called when information text is changed.
    /// </summary>
    /// <param name="s">s.</param>
    public void OnInformationTextChanged(string s)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.LookAwayConfiguration.InformationScreenText = s;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// Called when duration is changed.
    /// </summary>
    /// <param name="value">Value.</param>
    public void OnDurationSliderChanged(float value)
    {
        _durationValue.text = $"{value}s";
        Singleton<ConfigurationManager>.Instance.LoadedConfig.LookAwayConfiguration.InformationScreenDuration = value;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// Called when center x is changed.
    /// </summary>
    /// <param name="s">S.</param>
    public void OnCenterXChanged(string s)
    {
        if (string.IsNullOrEmpty(s))
        {
            return;
        }

        // Bounds and its center are structs, so center is copied, changed and assigned back.
        // Writing center.x directly through the property would not compile.
        var center = Singleton<ConfigurationManager>.Instance.LoadedConfig.LookAwayConfiguration.GazeColliderBounds.center;
        // Empty text, and text that float.TryParse rejects under the current culture, both leave
        // the stored bounds unchanged and skip the save.
        if (!float.TryParse(s, out var val)) return;
        center.x = val;
        Singleton<ConfigurationManager>.Instance.LoadedConfig.LookAwayConfiguration.GazeColliderBounds.center = center;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// Called when center y is changed.
    /// </summary>
    /// <param name="s">S.</param>
    public void OnCenterYChanged(string s)
    {
        if (string.IsNullOrEmpty(s))
        {
            return;
        }

        var center = Singleton<ConfigurationManager>.Instance.LoadedConfig.LookAwayConfiguration.GazeColliderBounds.center;
        if (!float.TryParse(s, out var val)) return;
        center.y = val;
        Singleton<ConfigurationManager>.Instance.LoadedConfig.LookAwayConfiguration.GazeColliderBounds.center = center;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// Called when size x is changed.
    /// </summary>
    /// <param name="s">s.</param>
    public void OnSizeXChanged(string s)
    {
        if (string.IsNullOrEmpty(s))
        {
            return;
        }

        // Assigning Bounds.size also sets extents to half the size and keeps the center. For size
        // (2, 3, 0), typing 1.5 here gives size (1.5, 3, 0) and extents (0.75, 1.5, 0).
        var size = Singleton<ConfigurationManager>.Instance.LoadedConfig.LookAwayConfiguration.GazeColliderBounds.size;
        if (!float.TryParse(s, out var val)) return;
        size.x = val;
        Singleton<ConfigurationManager>.Instance.LoadedConfig.LookAwayConfiguration.GazeColliderBounds.size = size;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// Called when size y is changed.
    /// </summary>
    /// <param name="s">s.</param>
    public void OnSizeYChanged(string s)
    {
        if (string.IsNullOrEmpty(s))
        {
            return;
        }

        // This is the same copy, change and assign-back pattern as OnSizeXChanged, applied to the
        // y component.
        var size = Singleton<ConfigurationManager>.Instance.LoadedConfig.LookAwayConfiguration.GazeColliderBounds.size;
        if (!float.TryParse(s, out var val)) return;
        size.y = val;
        Singleton<ConfigurationManager>.Instance.LoadedConfig.LookAwayConfiguration.GazeColliderBounds.size = size;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    #endregion
}
