/*
 * Drives this transform, usually a camera, from Tobii Game Integration extended-view tracking.
 * Start waits for the StreamEngineDevice to connect and reads the device name. For SENSE or NEXUS
 * devices, Start only places the transform and skips the tracking API afterwards. For other
 * devices, Start optionally loads defaults and pushes the public tuning fields through
 * UpdateSettings. Update advances the API and eases the snap yaw. LateUpdate applies the tracked
 * position in metres and widens the FOV when z is clamped. LateUpdate falls back to tilt plus snap
 * yaw when tracking is unused or no user is present.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Tobii.GameIntegration.Net;

using Tobii;




public class SimpleTGIExtendedView : MonoBehaviour
{
    private Camera _usedCamera;

    public bool isCamera = true;


    //OLD STYLE

    private float _defaultUserDistance = -0.65f;

    /// <summary>
    /// Pitch in degrees for the fallback rotation in LateUpdate.
    /// </summary>
    public float tilt = 0.0f;


    public bool useDefaultSettings;

    public float _EyeHeadTrackingRatio;

    /// <summary>
    /// The yaw limit is written to both sides, while pitch has separate up and down limits.
    /// </summary>
    public float _CameraMaxAngleYaw;

    public float _CameraMaxAnglePitchUp;

    public float _CameraMaxAnglePitchDown;

    public float _GazeResponsiveness;

    /// <summary>
    /// Each head sensitivity is written to both directions of its axis.
    /// </summary>
    public float _HeadSensitivityYaw;
    public float _HeadSensitivityPitch;
    public float _HeadSensitivityRoll;
    /// <summary>
    /// Applies to every position axis and also scales the position in LateUpdate.
    /// </summary>
    public float _HeadPositionSensitivity;

    /// <summary>
    /// Lower bound for z in metres, where 0 disables the clamp.
    /// </summary>
    public float _HeadPositionZLimit;

    /// <summary>
    /// Pins z at -0.06 and skips the FOV adjustment.
    /// </summary>
    public bool useRecenteredHeadPos;

    float saveCameraFOV;

    //NEW STYLE
    public bool useSnapPanels;
    /// <summary>
    /// SmoothDamp time in seconds for the snap yaw.
    /// </summary>
    public float _smoothingSnapSpeed = 0.1f;
    float _smoothedSnapAmount;
    float _refSnapAmount;
    /// <summary>
    /// Yaw per unit of the SnapYawDegrees argument. For example, -1 gives -20°.
    /// </summary>
    public float _snapAmountInDegrees = 20.0f;
    float _targetSnapAmount;


    /// <summary>
    /// Runs when inspector values change, pushing the fields to the API right away.
    /// </summary>
    void OnValidate()
    {
        UpdateSettings();
    }

    StreamEngineDevice streamEngineDevice;
    bool isNexus = false;
 IEnumerator Start()
    {
        streamEngineDevice = Singleton<StreamEngineDevice>.Instance;
        // Polls once per frame. Update and LateUpdate already run during this wait with isNexus
        // false.
        while (!streamEngineDevice.IsConnected)
        {
            yield return null;
        }
        string deviceName = new string("");
        streamEngineDevice.GetTobiiDeviceName(out deviceName);
     
        // Only an exact SENSE or NEXUS name selects fixed placement. A failed lookup leaves
        // isNexus false.
        if (streamEngineDevice.GetTobiiDeviceName(out deviceName))
        {
            isNexus = deviceName == "SENSE" || deviceName == "NEXUS";
        }

        if(isCamera)
        {
            _usedCamera = GetComponent<Camera>();
            saveCameraFOV = _usedCamera.fieldOfView;
        }

        if (!isNexus)
        {
            if (useDefaultSettings)
            {
                GetDefaultSettings();
            }

            UpdateSettings();
        }
        else
        {
            // The second assignment wins, leaving the transform at z = -0.06.
            transform.localPosition = new Vector3(0, 0, _defaultUserDistance);
            transform.localPosition = new Vector3(0, 0, -0.06f);

       
        }
    }

    void GetDefaultSettings()
    {
        // Yaw and roll sensitivity come from the right side, pitch from up, and position from X.
        // UpdateSettings copies each to the opposite direction. The eye/head ratio is set to 0.8
        // instead of being read.
        ExtendedViewSettings settings = TobiiGameIntegrationApi.GetDefaultExtendedViewSettings();

        _HeadSensitivityYaw = settings.HeadTracking.YawRightDegrees.SensitivityScaling.Value;
        _HeadSensitivityPitch = settings.HeadTracking.PitchUpDegrees.SensitivityScaling.Value;
        _HeadSensitivityRoll = settings.HeadTracking.RollRightDegrees.SensitivityScaling.Value;
        _HeadPositionSensitivity = settings.HeadTracking.XRightMm.SensitivityScaling.Value;
        _CameraMaxAngleYaw = settings.HeadTracking.YawRightDegrees.Limit.Value;
        _CameraMaxAnglePitchUp = settings.HeadTracking.PitchUpDegrees.Limit.Value;
        _CameraMaxAnglePitchDown = settings.HeadTracking.PitchDownDegrees.Limit.Value;
        _EyeHeadTrackingRatio = 0.8f;
        _GazeResponsiveness = settings.GazeHeadMix.GazeResponsiveness.Value;
    }

    public void UpdateSettings()
    {
        // Reads the current settings and overwrites only the fields below. The whole struct is
        // written back, so every other setting keeps its value.
        ExtendedViewSettings settings = TobiiGameIntegrationApi.GetExtendedViewSettings();

        settings.HeadTracking.YawRightDegrees.SensitivityScaling.Value = _HeadSensitivityYaw;
        settings.HeadTracking.YawLeftDegrees.SensitivityScaling.Value = _HeadSensitivityYaw;
        settings.HeadTracking.PitchUpDegrees.SensitivityScaling.Value = _HeadSensitivityPitch;
        settings.HeadTracking.PitchDownDegrees.SensitivityScaling.Value = _HeadSensitivityPitch;
        settings.HeadTracking.RollRightDegrees.SensitivityScaling.Value = _HeadSensitivityRoll;
        settings.HeadTracking.RollLeftDegrees.SensitivityScaling.Value = _HeadSensitivityRoll;
        HeadTrackingHelpFunctions.SetHeadAllPositionAxisSettingsSensitivity(ref settings.HeadTracking, _HeadPositionSensitivity);
        settings.HeadTracking.YawRightDegrees.Limit.Value = _CameraMaxAngleYaw;
        settings.HeadTracking.YawLeftDegrees.Limit.Value = _CameraMaxAngleYaw;
        settings.HeadTracking.PitchUpDegrees.Limit.Value = _CameraMaxAnglePitchUp;
        settings.HeadTracking.PitchDownDegrees.Limit.Value = _CameraMaxAnglePitchDown;
        // The helper gets both sub-structs by ref and may change either.
        GazeHeadMixHelpFunctions.SetEyeHeadTrackingRatio(ref settings.GazeHeadMix, ref settings.HeadTracking, _EyeHeadTrackingRatio);
        settings.GazeHeadMix.GazeResponsiveness.Value = _GazeResponsiveness;

        TobiiGameIntegrationApi.UpdateExtendedViewSettings(settings);
    }

    void Update()
    {
        if (!isNexus)
        {
            TobiiGameIntegrationApi.Update();

            if (useSnapPanels)
            {
                // The velocity persists in _refSnapAmount between frames.
                _smoothedSnapAmount = Mathf.SmoothDamp(_smoothedSnapAmount, _targetSnapAmount, ref _refSnapAmount, _smoothingSnapSpeed);
            }
        }
    }

    void LateUpdate()
    {
        // The fallback path covers SENSE or NEXUS devices and frames with no user present.
        if (isNexus || !TobiiGameIntegrationApi.IsPresent())
        {
            transform.localRotation = Quaternion.Euler(new Vector3(0 + tilt, 0 + (useSnapPanels ? _smoothedSnapAmount : 0), 0.0f));
            return;
        }
        Transformation localTransform = TobiiGameIntegrationApi.GetExtendedViewTransformation();

        // Millimetres to metres, scaled by sensitivity, with z negated. For example, Z = 300 mm at
        // sensitivity 1 gives -0.3.
        float tempZ = (-localTransform.Position.Z / 1000 * _HeadPositionSensitivity);

        // With a limit set, z cannot go below it. For example, a limit of -0.2 turns -0.3 into
        // -0.2.
        float tempPosZ = _HeadPositionZLimit != 0 ? Mathf.Clamp(tempZ, _HeadPositionZLimit, 10000.0f) : tempZ;

        if (useRecenteredHeadPos)
        {
            tempPosZ = -0.06f;
        }

        transform.localPosition = new Vector3(localTransform.Position.X / 1000 * _HeadPositionSensitivity, localTransform.Position.Y / 1000 * _HeadPositionSensitivity, tempPosZ); 

        // _usedCamera stays null until Start finds it, and with isCamera off the FOV is never
        // touched.
        if (isCamera && _usedCamera != null)
        {
            
            // zMovement is how far the clamp moved z. Each 0.1 m adds 8° of FOV, kept within
            // 0–100. For example, -0.3 clamped to -0.2 gives the saved FOV + 8.
            float zMovement = tempPosZ - tempZ;
            if (!useRecenteredHeadPos)
            {               
             _usedCamera.fieldOfView = Mathf.Clamp(saveCameraFOV + (zMovement * (80)), 0, 100.0f);               
            }
        }
    }


    public void SnapYawDegrees(float dir)
    {
        // GazeSnap passes -1, 0 or 1, and the result scales linearly with any value.
        _targetSnapAmount = dir * _snapAmountInDegrees;
    }


}
