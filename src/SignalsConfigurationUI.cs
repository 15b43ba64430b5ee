/*
 * Binds the signals settings screen to the shared loaded configuration. Start copies the stored
 * title, text and gaze-point flag into the controls. Each change handler writes its value back and
 * saves at once, so every edit is stored immediately.
 */
using System.IO;
using SimpleFileBrowser;
using UnityEngine;
using UnityEngine.UI;
using Path = System.IO.Path;
using Toggle = UnityEngine.UI.Toggle;

public class SignalsConfigurationUI : MonoBehaviour
{
    [SerializeField] private InputField _informationTitle;
    [SerializeField] private InputField _informationText;
    [SerializeField] private Toggle _showGazePoint;

    // Start is called before the first frame update
    void Start()
    {
        var conf = Singleton<ConfigurationManager>.Instance.LoadedConfig.SignalsConfiguration;

        _informationTitle.text = conf.InformationScreenTitle;
        _informationText.text = conf.InformationScreenText;
        // Assigning text and isOn raises the controls' value-changed events, so any handler wired
        // to them runs and saves the unchanged values.
        _showGazePoint.isOn = conf.ShowGazePoint;
    }

    private void OnCancel()
    {
    }

    public void OnInformationTitleChanged(string s) {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.SignalsConfiguration.InformationScreenTitle = s;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    public void OnInformationTextChanged(string s) {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.SignalsConfiguration.InformationScreenText = s;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    public void OnShowGazePointChanged(bool b) {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.SignalsConfiguration.ShowGazePoint = b;
        Singleton<ConfigurationManager>.Instance.Save();
    }
}
