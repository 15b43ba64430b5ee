/*
 * Connects the Go/No-Go settings panel to the loaded configuration. Start fills the title, text
 * and gaze point widgets from the stored values. Each change handler writes its one field and then
 * saves the whole configuration, so every keystroke or toggle is persisted at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class TherapeuticsGoNoGoConfigurationUI : MonoBehaviour
{
    [SerializeField] private InputField _informationTitle;
    [SerializeField] private InputField _informationText;
    [SerializeField] private Toggle _showGazePoint;

    private void Start()
    {
        var config = Singleton<ConfigurationManager>.Instance.LoadedConfig.TherapeuticsGoNoGoConfiguration;

        _informationTitle.text = config.InformationScreenTitle;
        _informationText.text = config.InformationScreenText;
        _showGazePoint.isOn = config.ShowGazePoint;
    }

    private void OnCancel()
    {
    }

    public void OnInformationTitleChanged(string s)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.TherapeuticsGoNoGoConfiguration
            .InformationScreenTitle = s;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    public void OnInformationTextChanged(string s)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.TherapeuticsGoNoGoConfiguration.InformationScreenText =
            s;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// The value is only stored here; the scene handler reads it in its Start, so the change shows
    /// the next time the exercise scene loads.
    /// </summary>
    public void OnShowGazePointChanged(bool b)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.TherapeuticsGoNoGoConfiguration.ShowGazePoint = b;

        Singleton<ConfigurationManager>.Instance.Save();
    }
}
