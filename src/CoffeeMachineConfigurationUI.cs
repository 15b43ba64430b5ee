using UnityEngine;
using UnityEngine.UI;

public class CoffeeMachineConfigurationUI : MonoBehaviour
{
    [SerializeField] private InputField _informationTitle;
    [SerializeField] private InputField _informationText;
    [SerializeField] private Toggle _toggleUseGaze;
    [SerializeField] private Toggle _toggleUseHeadpose;

    private void Start()
    {
        CoffeeMachineConfiguration conf = ConfigurationManager.Instance.LoadedConfig.CoffeeMachineConfiguration;

        _informationTitle.text = conf.InformationScreenTitle;
        _informationText.text = conf.InformationScreenText;
        _toggleUseGaze.isOn = conf.UseGaze;
        _toggleUseHeadpose.isOn = conf.UseHeadpose;
    }

    /// <summary>
    /// Callback when the folder browser is cancelled
    /// </summary>
    private void OnCancel()
    {

    }

    /// <summary>
    /// Method to be called when the information screen title is changed
    /// </summary>
    /// <param name="s">The new information screen title</param>
    public void OnInformationTitleChanged(string s)
    {
        ConfigurationManager.Instance.LoadedConfig.CoffeeMachineConfiguration.InformationScreenTitle = s;
        ConfigurationManager.Instance.Save();
    }

    /// <summary>
    /// Method to be called when the information screen text is changed
    /// </summary>
    /// <param name="s">The new information screen text</param>
    public void OnInformationTextChanged(string s)
    {
        ConfigurationManager.Instance.LoadedConfig.CoffeeMachineConfiguration.InformationScreenText = s;
        ConfigurationManager.Instance.Save();
    }

    /// <summary>
    /// Method to be called when the use gaze toggle has been changed.
    /// </summary>
    /// <param name="state">The new toggle state</param>
    public void OnToggleUseGazeChanged(bool state)
    {
        ConfigurationManager.Instance.LoadedConfig.CoffeeMachineConfiguration.UseGaze = state;
        ConfigurationManager.Instance.Save();
    }

    /// <summary>
    /// Method to be called when the use headpose toggle has been changed.
    /// </summary>
    /// <param name="state">The new toggle state</param>
    public void OnToggleUseHeadposeChanged(bool state)
    {
        ConfigurationManager.Instance.LoadedConfig.CoffeeMachineConfiguration.UseHeadpose = state;
        ConfigurationManager.Instance.Save();
    }
}
