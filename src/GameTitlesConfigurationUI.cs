using SimpleFileBrowser;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class GameTitlesConfigurationUI : MonoBehaviour
{
    #region --- SERIALIZED MEMBERS ---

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
    [SerializeField]
    private Slider _intervalSlider;
    [SerializeField]
    private Text _intervalValue;
    [SerializeField]
    private Toggle _showParticleEffectToggle;

    #endregion

    #region --- INITIALIZATION ---

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        GameTitlesConfiguration config = Singleton<ConfigurationManager>.Instance.LoadedConfig.GameTitlesConfiguration;

        if (!string.IsNullOrEmpty(config.ImageFolderPath))
        {
            _imageFolderPathInput.text = Path.Combine(Application.streamingAssetsPath, config.ImageFolderPath);
        }

        _informationTitle.text = config.InformationScreenTitle;
        _informationText.text = config.InformationScreenText;
        _durationSlider.value = config.ImageScalingFactor;
        _intervalSlider.value = config.ImageInterval;

        _showParticleEffectToggle.SetIsOnWithoutNotify(config.ShowParticleEffect);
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
    /// Called when canceled.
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

        if (!path.Contains(Application.streamingAssetsPath))
        {
            return;
        }

        path = path.Replace($"{Application.streamingAssetsPath}/", "");
        path = path.Replace($"{Application.streamingAssetsPath}\\", "");
        Singleton<ConfigurationManager>.Instance.LoadedConfig.GameTitlesConfiguration.ImageFolderPath = path;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// Called when information title text is changed.
    /// </summary>
    /// <param name="s">s.</param>
    public void OnInformationTitleChanged(string s)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.GameTitlesConfiguration.InformationScreenTitle = s;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// Called when information text is changed.
    /// </summary>
    /// <param name="s">s.</param>
    public void OnInformationTextChanged(string s)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.GameTitlesConfiguration.InformationScreenText = s;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// Called when image scaling factor slider is changed.
    /// </summary>
    /// <param name="value">Value.</param>
    public void OnImageScalingFactorSliderChanged(float value)
    {
        _durationValue.text = $"{value}";
        Singleton<ConfigurationManager>.Instance.LoadedConfig.GameTitlesConfiguration.ImageScalingFactor = value;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// Called when the image interval slider is changed.
    /// </summary>
    /// <param name="value"></param>
    public void OnImageIntervalSliderChanged(float value)
    {
        _intervalValue.text = $"{value:F2}s";
        Singleton<ConfigurationManager>.Instance.LoadedConfig.GameTitlesConfiguration.ImageInterval = value;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// Called when the show particle effect toggle is toggled.
    /// </summary>
    /// <param name="state"></param>
    public void OnToggleShowParticleEffect(bool state)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.GameTitlesConfiguration.ShowParticleEffect = state;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    #endregion
}
