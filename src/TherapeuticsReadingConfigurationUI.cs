/*
 * Keeps the reading exercise settings panel in step with the loaded configuration. Start copies
 * the stored title, text and gaze point flag into the widgets. Each change handler overwrites its
 * one field and calls Save straight away, so nothing waits for a separate confirm step.
 */
using UnityEngine;
using UnityEngine.UI;

public class TherapeuticsReadingConfigurationUI : MonoBehaviour
{
    [SerializeField] private InputField _informationTitle;
    [SerializeField] private InputField _informationText;
    [SerializeField] private Toggle _showGazePoint;

    private void Start()
    {
        var config = Singleton<ConfigurationManager>.Instance.LoadedConfig.TherapeuticsReadingConfiguration;

        _informationTitle.text = config.InformationScreenTitle;
        _informationText.text = config.InformationScreenText;
        _showGazePoint.isOn = config.ShowGazePoint;
    }

    private void OnCancel()
    {
    }

    public void OnInformationTitleChanged(string s)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.TherapeuticsReadingConfiguration.InformationScreenTitle =
            s;

        Singleton<ConfigurationManager>.Instance.Save();
    }

    public void OnInformationTextChanged(string s)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.TherapeuticsReadingConfiguration.InformationScreenText =
            s;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// The value is only stored here; the reading scene handler reads it in its Start, so it takes
    /// effect on the next scene load.
    /// </summary>
    public void OnShowGazePointChanged(bool b)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.TherapeuticsReadingConfiguration.ShowGazePoint = b;

        Singleton<ConfigurationManager>.Instance.Save();
    }
}
