/*
 * Connects the settings panel controls to the extended-view component. Each tuning value has a
 * slider and a text field that mirror each other. A slider change is written into the field, and a
 * parsed field value is written into the slider. Both paths store the value on the referenced
 * SimpleTGI9ExtendedView and call UpdateSettings. Update toggles the settings canvas and the
 * cursor from the keyboard.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HandleTgiUI : MonoBehaviour
{
    public SimpleTGI9ExtendedView simpleTGIExtendedView;
    public GameObject settingsCanvas;

    public Slider sliderEyeHeadRatio;
    public TMP_InputField inputFieldEyeHeadRatio;

    public Slider sliderCameraBoostFactor;
    public TMP_InputField inputFieldCameraBoostFactor;

    public Slider sliderCameraBoostGazeDeadZone;
    public TMP_InputField inputFieldCameraBoostGazeDeadZone;

    public Slider sliderGazeResponsiveness;
    public TMP_InputField inputFieldGazeResponsiveness;

    public Slider sliderHeadSensitivityYaw;
    public TMP_InputField inputFieldHeadSensitivityYaw;

    public Slider sliderHeadSensitivityPitch;
    public TMP_InputField inputFieldHeadSensitivityPitch;

    public Slider sliderHeadSensitivityRoll;
    public TMP_InputField inputFieldHeadSensitivityRoll;

    public Slider sliderHeadPositionSensitivity;
    public TMP_InputField inputFieldHeadPositionSensitivity;

    private void Update()
    {
        // Ctrl+S toggles the canvas. GetKeyDown fires once per press.
        if (Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl))
        {
            if (Input.GetKeyDown(KeyCode.S))
            {
                settingsCanvas.SetActive(!settingsCanvas.activeSelf);
            }
        }

        // M toggles the cursor only while neither Ctrl key is held, so Ctrl+M does nothing here.
        if (Input.GetKeyDown(KeyCode.M) && !Input.GetKey(KeyCode.RightControl) && !Input.GetKey(KeyCode.LeftControl))
        {
            Cursor.visible = !Cursor.visible;                
        }

    }

    public void OnEyeHeadRatioSliderChanged(float val)
    {
        // The focus check breaks a feedback loop. Setting the slider from the field fires this
        // callback again, and writing text back then would overwrite what the user is typing. A
        // value formatted here uses the current culture.
        if (!inputFieldEyeHeadRatio.isFocused)
        {
            inputFieldEyeHeadRatio.text = val.ToString();
            simpleTGIExtendedView._EyeHeadTrackingRatio = val;
            simpleTGIExtendedView.UpdateSettings();
        }
    }

    public void OnEyeHeadRatioInputFieldChanged(string val)
    {
        // Only typing by the user is acted on. Text set by the slider callback arrives while the
        // field is unfocused and is ignored. Parsing uses the current culture, and text that fails
        // to parse, such as "" or "-", changes nothing. The slider clamps its own value to its
        // range, but the view receives the unclamped parsed value.
        if (inputFieldEyeHeadRatio.isFocused && float.TryParse(val, out var v))
        {
            sliderEyeHeadRatio.value = v;
            simpleTGIExtendedView._EyeHeadTrackingRatio = v;
            simpleTGIExtendedView.UpdateSettings();
        }
    }

    /// <summary>
    /// The same guarded two-way sync, for the camera boost factor.
    /// </summary>
    public void OnCameraBoostFactorChanged(float val)
    {
        if (!inputFieldCameraBoostFactor.isFocused)
        {
            inputFieldCameraBoostFactor.text = val.ToString();
            simpleTGIExtendedView._CameraBoostFactor = val;
            simpleTGIExtendedView.UpdateSettings();
        }
    }

    /// <summary>
    /// Text field side of the camera boost factor pair.
    /// </summary>
    public void OnCameraBoostFactorInputFieldChanged(string val)
    {
        if (inputFieldCameraBoostFactor.isFocused && float.TryParse(val, out var v))
        {
            sliderCameraBoostFactor.value = v;
            simpleTGIExtendedView._CameraBoostFactor = v;
            simpleTGIExtendedView.UpdateSettings();
        }
    }

    /// <summary>
    /// The same sync for the camera boost gaze dead zone.
    /// </summary>
    public void OnCameraBoostGazeDeadZoneSliderChanged(float val)
    {
        if (!inputFieldCameraBoostGazeDeadZone.isFocused)
        {
            inputFieldCameraBoostGazeDeadZone.text = val.ToString();
            simpleTGIExtendedView._CameraBoostGazeDeadZone = val;
            simpleTGIExtendedView.UpdateSettings();
        }
    }

    /// <summary>
    /// Text field side of the dead-zone pair.
    /// </summary>
    public void OnCCameraBoostGazeDeadZoneInputFieldChanged(string val)
    {
        if (inputFieldCameraBoostGazeDeadZone.isFocused && float.TryParse(val, out var v))
        {
            sliderCameraBoostGazeDeadZone.value = v;
            simpleTGIExtendedView._CameraBoostGazeDeadZone = v;
            simpleTGIExtendedView.UpdateSettings();
        }
    }

    /// <summary>
    /// The same sync for gaze responsiveness.
    /// </summary>
    public void OnGazeResponsivenessSliderChanged(float val)
    {
        if (!inputFieldGazeResponsiveness.isFocused)
        {
            inputFieldGazeResponsiveness.text = val.ToString();
            simpleTGIExtendedView._GazeResponsiveness = val;
            simpleTGIExtendedView.UpdateSettings();
        }
    }
    public void OnGazeResponsivenessInputFieldChanged(string val)
    {
        if (inputFieldGazeResponsiveness.isFocused && float.TryParse(val, out var v))
        {
            sliderGazeResponsiveness.value = v;
            simpleTGIExtendedView._GazeResponsiveness = v;
            simpleTGIExtendedView.UpdateSettings();
        }
    }

    /// <summary>
    /// The same sync for head yaw sensitivity.
    /// </summary>
    public void OnHeadSensitivityYawSliderChanged(float val)
    {
        if (!inputFieldHeadSensitivityYaw.isFocused)
        {
            inputFieldHeadSensitivityYaw.text = val.ToString();
            simpleTGIExtendedView._HeadSensitivityYaw = val;
            simpleTGIExtendedView.UpdateSettings();
        }
    }

    public void OnHeadSensitivityYawInputFieldChanged(string val)
    {
        if (inputFieldHeadSensitivityYaw.isFocused && float.TryParse(val, out var v))
        {
            sliderHeadSensitivityYaw.value = v;
            simpleTGIExtendedView._HeadSensitivityYaw = v;
            simpleTGIExtendedView.UpdateSettings();
        }
    }

    /// <summary>
    /// The same sync for head pitch sensitivity.
    /// </summary>
    public void OnHeadSensitivityPitchSliderChanged(float val)
    {
        if (!inputFieldHeadSensitivityPitch.isFocused)
        {
            inputFieldHeadSensitivityPitch.text = val.ToString();
            simpleTGIExtendedView._HeadSensitivityPitch = val;
            simpleTGIExtendedView.UpdateSettings();
        }
    }

    public void OnHeadSensitivityPitchInputFieldChanged(string val)
    {
        if (inputFieldHeadSensitivityPitch.isFocused && float.TryParse(val, out var v))
        {
            sliderHeadSensitivityPitch.value = v;
            simpleTGIExtendedView._HeadSensitivityPitch = v;
            simpleTGIExtendedView.UpdateSettings();
        }
    }

    /// <summary>
    /// The same sync for head roll sensitivity.
    /// </summary>
    public void OnHeadSensitivityRollSliderChanged(float val)
    {
        if (!inputFieldHeadSensitivityRoll.isFocused)
        {
            inputFieldHeadSensitivityRoll.text = val.ToString();
            simpleTGIExtendedView._HeadSensitivityRoll = val;
            simpleTGIExtendedView.UpdateSettings();
        }
    }

    public void OnHeadSensitivityRollInputFieldChanged(string val)
    {
        if (inputFieldHeadSensitivityRoll.isFocused && float.TryParse(val, out var v))
        {
            sliderHeadSensitivityRoll.value = v;
            simpleTGIExtendedView._HeadSensitivityRoll = v;
            simpleTGIExtendedView.UpdateSettings();
        }
    }

    /// <summary>
    /// The same sync for head position sensitivity, stored in _HeadSensitivityPos on the view.
    /// </summary>
    public void OnHeadPositionSensitivitySliderChanged(float val)
    {
        if (!inputFieldHeadPositionSensitivity.isFocused)
        {
            inputFieldHeadPositionSensitivity.text = val.ToString();
            simpleTGIExtendedView._HeadSensitivityPos = val;
            simpleTGIExtendedView.UpdateSettings();
        }
    }

    public void OnHeadPositionSensitivityInputFieldChanged(string val)
    {
        if (inputFieldHeadPositionSensitivity.isFocused && float.TryParse(val, out var v))
        {
            sliderHeadPositionSensitivity.value = v;
            simpleTGIExtendedView._HeadSensitivityPos = v;
            simpleTGIExtendedView.UpdateSettings();
        }
    }

}
