/*
 * Synchronises the static stimuli settings panel with the loaded configuration. Start fills the
 * title, text and gaze point widgets from the stored values. Each change handler writes one field
 * and then saves, so the file always matches the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class TherapeuticsStaticStimuliConfigurationUI : MonoBehaviour
{
    [SerializeField] private InputField _informationTitle;
    [SerializeField] private InputField _informationText;
    [SerializeField] private Toggle _showGazePoint;

    private void Start()
    {
        var config = Singleton<ConfigurationManager>.Instance.LoadedConfig.TherapeuticsStaticStimuliConfiguration;

        _informationTitle.text = config.InformationScreenTitle;
        _informationText.text = config.InformationScreenText;
        _showGazePoint.isOn = config.ShowGazePoint;
    }

    private void OnCancel()
    {
    }

    public void OnInformationTitleChanged(string s)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.TherapeuticsStaticStimuliConfiguration
            .InformationScreenTitle = s;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    public void OnInformationTextChanged(string s)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.TherapeuticsStaticStimuliConfiguration
            .InformationScreenText = s;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// The value is only stored here; the static stimuli scene handler reads it in Start, so it
    /// applies on the next scene load.
    /// </summary>
    public void OnShowGazePointChanged(bool b)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.TherapeuticsStaticStimuliConfiguration.ShowGazePoint = b;

        Singleton<ConfigurationManager>.Instance.Save();
    }
}
