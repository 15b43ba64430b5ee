/*
 * Ties the smooth pursuit settings panel to the loaded configuration. Start copies the stored
 * title, text, gaze point flag and motion choice into the widgets. Each change handler sets
 * exactly one field and saves the configuration immediately.
 */
using UnityEngine;
using UnityEngine.UI;

public class TherapeuticsSmoothPursuitConfigurationUI : MonoBehaviour
{
    [SerializeField] private InputField _informationTitle;
    [SerializeField] private InputField _informationText;
    [SerializeField] private Toggle _showGazePoint;
    [SerializeField] private Toggle _useCircularMotion;

    private void Start()
    {
        var config = Singleton<ConfigurationManager>.Instance.LoadedConfig.TherapeuticsSmoothPursuitConfiguration;

        _informationTitle.text = config.InformationScreenTitle;
        _informationText.text = config.InformationScreenText;
        _showGazePoint.isOn = config.ShowGazePoint;
        _useCircularMotion.isOn = config.useCircularMotion;
    }

    private void OnCancel()
    {
    }

    public void OnInformationTitleChanged(string s)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.TherapeuticsSmoothPursuitConfiguration
            .InformationScreenTitle = s;

        Singleton<ConfigurationManager>.Instance.Save();
    }

    public void OnInformationTextChanged(string s)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.TherapeuticsSmoothPursuitConfiguration
            .InformationScreenText = s;

        Singleton<ConfigurationManager>.Instance.Save();
    }

    public void OnShowGazePointChanged(bool b)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.TherapeuticsSmoothPursuitConfiguration.ShowGazePoint = b;

        Singleton<ConfigurationManager>.Instance.Save();
    }

    /// <summary>
    /// Switches between the circular and the other motion object; the scene handler reads this only
    /// in Start, so an open exercise scene keeps its current motion until it is loaded again.
    /// </summary>
    public void OnUseCircularMotionChanged(bool b)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.TherapeuticsSmoothPursuitConfiguration.useCircularMotion = b;

        Singleton<ConfigurationManager>.Instance.Save();
    }
}
