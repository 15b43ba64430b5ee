/*
 * Mirrors the shared gaze calibration settings into form widgets and writes each edit straight
 * back. Start copies the loaded values into the fields. Every change handler updates one setting
 * on the shared configuration and saves the whole configuration immediately, so there is no
 * separate apply step.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GazeCalibrationConfigurationUI : MonoBehaviour
{
    [SerializeField]
    private InputField _informationTitle;
    [SerializeField]
    private InputField _informationText;
    [SerializeField]
    private TMP_Dropdown _dropdownStimuli;
    [SerializeField]
    private Toggle _autoStart;
    [SerializeField]
    private Toggle _saveGCDataAsJSONToggle;

    private void Start() 
    {
        // Reads from the already loaded configuration, so the configuration manager must exist and
        // have loaded before this Start runs.
        GazeCalibrationConfiguration config = Singleton<ConfigurationManager>.Instance.LoadedConfig.GazeCalibrationConfiguration;
        _informationTitle.text = config.InformationScreenTitle;
        _informationText.text = config.InformationScreenText;
        // Setting these widget values raises their change events. If the handlers below are wired
        // to these widgets, each one saves the unchanged value back once.
        _dropdownStimuli.value = config.StimuliIndex;  
        _autoStart.isOn = config.AutoStart;
        _saveGCDataAsJSONToggle.isOn = config.SaveGCDataToJSON;
    }

    private void OnCancel()
    {
    }

    public void OnInformationTitleChanged(string s)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.GazeCalibrationConfiguration.InformationScreenTitle = s;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    public void OnInformationTextChanged(string s)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.GazeCalibrationConfiguration.InformationScreenText = s;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    public void OnStimuliChanged(int i)
    {
        // The dropdown position is stored as a plain index, so reordering the dropdown options
        // changes which stimulus a saved value selects.
        Singleton<ConfigurationManager>.Instance.LoadedConfig.GazeCalibrationConfiguration.StimuliIndex = i;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    public void OnAutoStartChanged(bool b)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.GazeCalibrationConfiguration.AutoStart = b;
        Singleton<ConfigurationManager>.Instance.Save();
    }

    public void OnSaveGCDataToJSONChanged(bool b)
    {
        Singleton<ConfigurationManager>.Instance.LoadedConfig.GazeCalibrationConfiguration.SaveGCDataToJSON = b;
        Singleton<ConfigurationManager>.Instance.Save();
    }
}
