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
        if (Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl))
        {
            if (Input.GetKeyDown(KeyCode.S))
            {
                settingsCanvas.SetActive(!settingsCanvas.activeSelf);
            }
        }

        if (Input.GetKeyDown(KeyCode.M) && !Input.GetKey(KeyCode.RightControl) && !Input.GetKey(KeyCode.LeftControl))
        {
            Cursor.visible = !Cursor.visible;                
        }

    }

    public void OnEyeHeadRatioSliderChanged(float val)
    {
        if (!inputFieldEyeHeadRatio.isFocused)
        {
            inputFieldEyeHeadRatio.text = val.ToString();
            simpleTGIExtendedView._EyeHeadTrackingRatio = val;
            simpleTGIExtendedView.UpdateSettings();
        }
    }

    public void OnEyeHeadRatioInputFieldChanged(string val)
    {
        if (inputFieldEyeHeadRatio.isFocused)
        {
            sliderEyeHeadRatio.value = float.Parse(val);
            simpleTGIExtendedView._EyeHeadTrackingRatio = float.Parse(val);
            simpleTGIExtendedView.UpdateSettings();
        }
    }

    public void OnCameraBoostFactorChanged(float val)
    {
        if (!inputFieldCameraBoostFactor.isFocused)
        {
            inputFieldCameraBoostFactor.text = val.ToString();
            simpleTGIExtendedView._CameraBoostFactor = val;
            simpleTGIExtendedView.UpdateSettings();
        }
    }

    public void OnCameraBoostFactorInputFieldChanged(string val)
    {
        if (inputFieldCameraBoostFactor.isFocused)
        {
            sliderCameraBoostFactor.value = float.Parse(val);
            simpleTGIExtendedView._CameraBoostFactor = float.Parse(val);
            simpleTGIExtendedView.UpdateSettings();
        }
    }

    public void OnCameraBoostGazeDeadZoneSliderChanged(float val)
    {
        if (!inputFieldCameraBoostGazeDeadZone.isFocused)
        {
            inputFieldCameraBoostGazeDeadZone.text = val.ToString();
            simpleTGIExtendedView._CameraBoostGazeDeadZone = val;
            simpleTGIExtendedView.UpdateSettings();
        }
    }

    public void OnCCameraBoostGazeDeadZoneInputFieldChanged(string val)
    {
        if (inputFieldCameraBoostGazeDeadZone.isFocused)
        {
            sliderCameraBoostGazeDeadZone.value = float.Parse(val);
            simpleTGIExtendedView._CameraBoostGazeDeadZone = float.Parse(val);
            simpleTGIExtendedView.UpdateSettings();
        }
    }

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
        if (inputFieldGazeResponsiveness.isFocused)
        {
            sliderGazeResponsiveness.value = float.Parse(val);
            simpleTGIExtendedView._GazeResponsiveness = float.Parse(val);
            simpleTGIExtendedView.UpdateSettings();
        }
    }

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
        if (inputFieldHeadSensitivityYaw.isFocused)
        {
            sliderHeadSensitivityYaw.value = float.Parse(val);
            simpleTGIExtendedView._HeadSensitivityYaw = float.Parse(val);
            simpleTGIExtendedView.UpdateSettings();
        }
    }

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
        if (inputFieldHeadSensitivityPitch.isFocused)
        {
            sliderHeadSensitivityPitch.value = float.Parse(val);
            simpleTGIExtendedView._HeadSensitivityPitch = float.Parse(val);
            simpleTGIExtendedView.UpdateSettings();
        }
    }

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
        if (inputFieldHeadSensitivityRoll.isFocused)
        {
            sliderHeadSensitivityRoll.value = float.Parse(val);
            simpleTGIExtendedView._HeadSensitivityRoll = float.Parse(val);
            simpleTGIExtendedView.UpdateSettings();
        }
    }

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
        if (inputFieldHeadPositionSensitivity.isFocused)
        {
            sliderHeadPositionSensitivity.value = float.Parse(val);
            simpleTGIExtendedView._HeadSensitivityPos = float.Parse(val);
            simpleTGIExtendedView.UpdateSettings();
        }
    }

}
