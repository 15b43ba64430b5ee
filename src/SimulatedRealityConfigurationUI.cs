/*
 * Binds the simulated reality settings panel to the loaded configuration. Start copies the stored
 * values into the widgets. Each change handler writes one field back and saves at once, so every
 * edit is persisted immediately. The image folder is stored relative to the streaming assets
 * folder. The browse dialog only fills the path input. The path change handler shows the error
 * text for paths outside that folder, and for paths inside it strips the folder prefix before
 * saving.
 */
using System.IO;
using SimpleFileBrowser;
using UnityEngine;
using UnityEngine.UI;

public class SimulatedRealityConfigurationUI : MonoBehaviour
{
    [SerializeField] private InputField _imageFolderPathInput;
    [SerializeField] private Text _errorMsg;
    [SerializeField] private InputField _informationTitle;
    [SerializeField] private InputField _informationText;
    [SerializeField] private Slider _durationSlider;
    [SerializeField] private Text _durationValue;
    [SerializeField] private Toggle _showModel1;
    [SerializeField] private Toggle _showModel2;
    [SerializeField] private Toggle _useSideBySide;

    private void Start()
    {
        var config = Singleton<ConfigurationManager>.Instance.LoadedConfig.SimulatedRealityConfiguration;

        if (!string.IsNullOrEmpty(config.ImageFolderPath))
        {
            // The stored path is relative, so it is joined back onto the streaming assets folder
            // for display; an empty stored path leaves the input as authored.
            _imageFolderPathInput.text = Path.Combine(Application.streamingAssetsPath, config.ImageFolderPath);
        }
        _informationTitle.text = config.InformationScreenTitle;
        _informationText.text = config.InformationScreenText;
        _showModel1.isOn = config.ShowModel1;
        _showModel2.isOn = config.ShowModel2;
        _durationSlider.value = config.InformationScreenDuration;
        _useSideBySide.isOn = config.SideBySide;
    }

    public void BrowseForImageFolder()
    {
        // Opens the dialog in folder mode (the true argument), starting in the streaming assets
        // folder; the chosen path goes to OnFolderSelected and cancelling does nothing.
        FileBrowser.ShowLoadDialog(OnFolderSelected, OnCancel, true, Application.streamingAssetsPath,
            "Select Image Folder", "Select");
    }

    private void OnCancel()
    {
    }

    private void OnFolderSelected(string path)
    {
        // Only fills the input field; nothing is validated or saved here.
        _imageFolderPathInput.text = path;
    }

    public void OnImageFolderPathChanged(string path)
    {
        path = path.Replace(Application.streamingAssetsPath.Replace('/', '\\'), Application.streamingAssetsPath);
        // A path that does not contain the streaming assets folder shows the error text and
        // returns without saving, so the config keeps its previous folder.
        _errorMsg.enabled = !path.Contains(Application.streamingAssetsPath);
        if (!path.Contains(Application.streamingAssetsPath)) return;

        // Both separator styles are stripped so the saved value is relative, e.g.
        // <streamingAssets>/Images/Set1 becomes Images/Set1.
        path = path.Replace((Application.streamingAssetsPath + "/"), "");
        path = path.Replace((Application.streamingAssetsPath + "\\"), "");
        Singleton<ConfigurationManager>.Instance.LoadedConfig.SimulatedRealityConfiguration.ImageFolderPath = path;

        Singleton<ConfigurationManager>.Instance.Save();
    }

    public void OnInformationTitleChanged(string s)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.SimulatedRealityConfiguration.InformationScreenTitle =
            s;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    public void OnInformationTextChanged(string s)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.SimulatedRealityConfiguration.InformationScreenText = s;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    public void OnDurationSliderChanged(float value)
    {
        // The label shows the raw float with an s suffix, e.g. 5 gives "5s" and 2.5 gives "2.5s".
        _durationValue.text = value + "s";
        Singleton<ConfigurationManager>.Instance.LoadedConfig.SimulatedRealityConfiguration
            .InformationScreenDuration = value;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    public void OnShowModel1ToggleChanged(bool value)
    {
        // Setting isOn to the value it already holds raises no further change event in Unity UI,
        // so this does not recurse.
        _showModel1.isOn = value;
        Singleton<ConfigurationManager>.Instance.LoadedConfig.SimulatedRealityConfiguration.ShowModel1 = value;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    public void OnShowModel2ToggleChanged(bool value)
    {
        _showModel2.isOn = value;
        Singleton<ConfigurationManager>.Instance.LoadedConfig.SimulatedRealityConfiguration.ShowModel2 = value;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    public void OnUseSideBySideToggleChanged(bool value)
    {
        _useSideBySide.isOn = value;
        Singleton<ConfigurationManager>.Instance.LoadedConfig.SimulatedRealityConfiguration.SideBySide = value;
        Singleton<ConfigurationManager>.Instance.Save();
    }
}
