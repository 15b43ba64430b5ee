/*
 * Edits the head-zoom section of the shared loaded configuration. Start copies the stored values
 * into the controls, and each callback writes one value back and saves at once. The image path
 * takes two steps: the file dialog only fills the input field, and the path-changed handler then
 * checks that text and stores it relative to the streaming assets folder. Every callback reaches
 * the same object through Singleton<ConfigurationManager>, so anything else reading LoadedConfig
 * sees these edits.
 */
using SimpleFileBrowser;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class HeadZoomConfigurationUI : MonoBehaviour
{
    #region --- SERIALIZED MEMBERS ---

    [SerializeField]
    private InputField _imagePathInput;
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

    #endregion

    #region --- INITIALIZATION ---

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        HeadZoomConfiguration config = Singleton<ConfigurationManager>.Instance.LoadedConfig.HeadZoomConfiguration;

        // The stored path is relative, so it is joined back to the streaming assets root for
        // display. A null or empty path leaves the input field's scene text as it is.
        if (!string.IsNullOrEmpty(config.ImagePath))
        {
            _imagePathInput.text = Path.Combine(Application.streamingAssetsPath, config.ImagePath);
        }

        _informationTitle.text = config.InformationScreenTitle;
        _informationText.text = config.InformationScreenText;
        _durationSlider.value = config.InformationScreenDuration;
    }

    #endregion

    #region --- CALLBACKS ---

    /// <summary>
    /// Browses for image.
    /// </summary>
    public void BrowseForImage()
    {
        // Filters are set before each dialog opens, so only the four image extensions can be
        // picked, with .jpg preselected.
        FileBrowser.SetFilters(true, new FileBrowser.Filter("Images", ".jpg", ".jpeg", ".png", ".gif"));
        FileBrowser.SetDefaultFilter(".jpg");

        FileBrowser.ShowLoadDialog(OnFileSelected, OnCancel, false, Application.streamingAssetsPath, "Select Image", "Select");
    }

    /// <summary>
    /// On cancel.
    /// </summary>
    private void OnCancel()
    { }

    /// <summary>
    /// On file selected.
    /// </summary>
    /// <param name="path">Path.</param>
    private void OnFileSelected(string path)
    {
        _imagePathInput.text = path;
    }

    /// <summary>
    /// On image path changed.
    /// </summary>
    /// <param name="path">Path.</param>
    public void OnImagePathChanged(string path)
    {
        // Backslash forms of the streaming assets root are first rewritten to its forward-slash
        // form, so one Contains check covers both. For example, with a root of
        // C:/App/StreamingAssets, the text C:\App\StreamingAssets\Heads\a.png becomes
        // C:/App/StreamingAssets\Heads\a.png, and after the prefix removal below it is stored as
        // Heads\a.png.
        path = path.Replace(Application.streamingAssetsPath.Replace('/', '\\'), Application.streamingAssetsPath);
        _errorMsg.enabled = !path.Contains(Application.streamingAssetsPath);

        // A path outside the streaming assets folder shows the error text and is neither stored
        // nor saved.
        if (!path.Contains(Application.streamingAssetsPath))
        {
            return;
        }

        path = path.Replace($"{Application.streamingAssetsPath}/", "");
        path = path.Replace($"{Application.streamingAssetsPath}\\", "");
        Singleton<ConfigurationManager>.Instance.LoadedConfig.HeadZoomConfiguration.ImagePath = path;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// Callback invoked when on information title changed.
    /// </summary>
    /// <param name="s">string</param>
    public void OnInformationTitleChanged(string s)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.HeadZoomConfiguration.InformationScreenTitle = s;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// Invoked when the on information text changed event occurs.
    /// </summary>
    /// <param name="s">S.</param>
    public void OnInformationTextChanged(string s)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.HeadZoomConfiguration.InformationScreenText = s;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// Called when duration value is changed.
    /// </summary>
    /// <param name="value">Value.</param>
    public void OnDurationSliderChanged(float value)
    {
        // The label shows the raw float with an s suffix, so 2.5 reads as 2.5s.
        _durationValue.text = $"{value}s";
        Singleton<ConfigurationManager>.Instance.LoadedConfig.HeadZoomConfiguration.InformationScreenDuration = value;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    #endregion
}
