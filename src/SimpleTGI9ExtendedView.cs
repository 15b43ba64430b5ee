/*
 * Drives a camera from the Tobii Game Integration extended-view transformation. Each LateUpdate
 * reads the library's current rotation and position and writes them to the camera's local
 * transform, flipping handedness and converting millimetres to metres. The serialized fields
 * mirror the library's extended-view settings, and UpdateSettings pushes them to the library on
 * Start and whenever the Inspector changes a value. Tab pauses or resumes the library, Space
 * resets its default head pose, and the field of view can optionally follow head distance.
 */
using UnityEngine;
using Tobii.GameIntegration.Net;

public class SimpleTGI9ExtendedView : MonoBehaviour
{
    /// <summary>
    /// The sensitivity of head yaw
    /// </summary>
    [SerializeField]
    public float _HeadSensitivityYaw;
    /// <summary>
    /// The sensitivity of head pitch
    /// </summary>
    [SerializeField]
    public float _HeadSensitivityPitch;
    /// <summary>
    /// If this is true head rotation around the camera view axis (roll) is enabled
    /// </summary>
    [SerializeField]
    public bool _UseHeadRoll;
    /// <summary>
    /// The sensitivity of head roll
    /// </summary>
    [SerializeField]
    public float _HeadSensitivityRoll;
    /// <summary>
    /// If this is true, head position is reported as output
    /// </summary>
    [SerializeField]
    public bool _UseHeadPosition;
    /// <summary>
    /// The sensitivity of head position
    /// </summary>
    [SerializeField]
    public float _HeadSensitivityPos;
    /// <summary>
    /// If this is true, eye tracking is mixed with head tracking on output
    /// </summary>
    [SerializeField]
    public bool _UseEyeHeadTrackingInputMix;
    /// <summary>
    /// The ratio used between eye tracking and head tracking (only used if head and eye tracking input mix is enabled)
    /// </summary>
    [SerializeField]
    public float _EyeHeadTrackingRatio;
    /// <summary>
    /// The gaze responsiveness of the head and eye tracking input mix
    /// </summary>
    [SerializeField]
    public float _GazeResponsiveness;
    /// <summary>
    /// If this is true, the Camera Boost effect is enabled
    /// </summary>
    [SerializeField]
    public bool _UseCameraBoost;
    /// <summary>
    /// The strength of the Camera Boost effect
    /// </summary>
    [SerializeField]
    public float _CameraBoostFactor;
    /// <summary>
    /// The gaze dead zone of the Camera Boost effect
    /// </summary>
    [SerializeField]
    public float _CameraBoostGazeDeadZone;
    /// <summary>
    /// A parameter to change the cameras z-offset
    /// </summary>
    [SerializeField]
    private float zOffset;

    /// <summary>
    /// When true, LateUpdate recomputes the field of view from head z each frame, starting from the
    /// value saved in Start.
    /// </summary>
    [SerializeField]
    private bool bAdjustFovWithZ = true;
    private Camera _usedCamera = null;
    private bool _Paused;
    /// <summary>
    /// Base field of view captured in Start. The z adjustment is always added to this base, so it
    /// never compounds from one frame to the next.
    /// </summary>
    private float saveCameraFOV;

    /// <summary>
    /// called whenever a value is changed in the inspector, applies the values to the TGI settings
    /// </summary>
    private void OnValidate()
    {
        // OnValidate can also run in the editor outside play mode, so settings may reach the
        // library before Start.
        UpdateSettings();
    }


    // Start is called before the first frame update
    void Start()
    {

        _usedCamera = this.GetComponent<Camera>();
        // Saved before any LateUpdate changes the field of view; this requires a Camera component
        // on the same GameObject.
        saveCameraFOV = _usedCamera.fieldOfView;
        UpdateSettings();

    }

    // Copy the default values from the Tobii Game Integration library
    private void GetDefaultSettings()
    {
        // Reads the library defaults into the fields. The right-yaw, up-pitch, right-roll and
        // x-position scalings stand for each pair, while the eye-head ratio is fixed at 0.8 rather
        // than taken from the library.
        ExtendedViewSettings settings = TobiiGameIntegrationApi.GetDefaultExtendedViewSettings();

        _HeadSensitivityYaw = settings.HeadTracking.YawRightDegrees.SensitivityScaling.Value;
        _HeadSensitivityPitch = settings.HeadTracking.PitchUpDegrees.SensitivityScaling.Value;
        _UseHeadRoll = settings.HeadTracking.RotationRollEnabled.Value;
        _HeadSensitivityRoll = settings.HeadTracking.RollRightDegrees.SensitivityScaling.Value;
        _UseHeadPosition = settings.HeadTracking.PositionEnabled.Value;
        _HeadSensitivityPos = settings.HeadTracking.XRightMm.SensitivityScaling.Value;
        _UseEyeHeadTrackingInputMix = settings.GazeHeadMix.Enabled.Value;
        _EyeHeadTrackingRatio = 0.8f;
        _GazeResponsiveness = settings.GazeHeadMix.GazeResponsiveness.Value;
        _UseCameraBoost = settings.CameraBoost.Enabled.Value;
        _CameraBoostFactor = settings.CameraBoost.Boost.Value;
        _CameraBoostGazeDeadZone = settings.CameraBoost.GazeDeadZone.Value;
    }

    /// <summary>
    /// syncs TGI settings to Unity user defined values
    /// </summary>
    public void UpdateSettings()
    {
        // Starts from the library's current settings, so values not mirrored here are written back
        // unchanged.
        ExtendedViewSettings settings = TobiiGameIntegrationApi.GetExtendedViewSettings();

        settings.HeadTracking.YawRightDegrees.SensitivityScaling.Value = _HeadSensitivityYaw;
        // One field drives both directions of an axis, so left and right yaw always share a
        // scaling, as do up and down pitch and left and right roll.
        settings.HeadTracking.YawLeftDegrees.SensitivityScaling.Value = _HeadSensitivityYaw;
        settings.HeadTracking.PitchUpDegrees.SensitivityScaling.Value = _HeadSensitivityPitch;
        settings.HeadTracking.PitchDownDegrees.SensitivityScaling.Value = _HeadSensitivityPitch;
        settings.HeadTracking.RotationRollEnabled.Value = _UseHeadRoll;
        settings.HeadTracking.RollRightDegrees.SensitivityScaling.Value = _HeadSensitivityRoll;
        settings.HeadTracking.RollLeftDegrees.SensitivityScaling.Value = _HeadSensitivityRoll;
        settings.HeadTracking.PositionEnabled.Value = _UseHeadPosition;
        // A single position sensitivity is applied to every position axis; HeadTracking is passed
        // by ref so the change lands in settings.
        HeadTrackingHelpFunctions.SetHeadAllPositionAxisSettingsSensitivity(ref settings.HeadTracking, _HeadSensitivityPos);
        settings.GazeHeadMix.Enabled.Value = _UseEyeHeadTrackingInputMix;
        // With the input mix off, 1.0 is passed whatever _EyeHeadTrackingRatio holds; with it on
        // and the ratio at 0.8, 0.8 is passed.
        GazeHeadMixHelpFunctions.SetEyeHeadTrackingRatio(ref settings.GazeHeadMix, ref settings.HeadTracking, _UseEyeHeadTrackingInputMix ? _EyeHeadTrackingRatio : 1.0f);
        settings.GazeHeadMix.GazeResponsiveness.Value = _GazeResponsiveness;
        settings.CameraBoost.Enabled.Value = _UseCameraBoost;
        settings.CameraBoost.Boost.Value = _CameraBoostFactor;
        settings.CameraBoost.GazeDeadZone.Value = _CameraBoostGazeDeadZone;

        // The library sees none of these changes until this call writes the whole modified
        // settings back.
        TobiiGameIntegrationApi.UpdateExtendedViewSettings(settings);
    }


    // Update is called once per frame
    void Update()
    {
        // Pause the native library from updating game camera orientations by pressing the tab key
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            _Paused = !_Paused;
            // _Paused is flipped first. The library is then paused or unpaused only when its own
            // state disagrees, so a library that is already paused is not paused again.
            if (_Paused && !TobiiGameIntegrationApi.ExtendedViewIsPaused())
            {
                TobiiGameIntegrationApi.ExtendedViewPause(false, 0.2f);
            }
            else if (!_Paused && TobiiGameIntegrationApi.ExtendedViewIsPaused())
            {
                TobiiGameIntegrationApi.ExtendedViewUnPause(0.2f);
            }
        }

        // Reset Default Head Pose by pressing the space key
        if (Input.GetKeyDown(KeyCode.Space))
        {
            TobiiGameIntegrationApi.ResetExtendedViewDefaultHeadPose();
        }
    }

    private void LateUpdate()
    {
        // Updates the transformation before positioning the camera
        Transformation transformation = TobiiGameIntegrationApi.GetExtendedViewTransformation();

        // Multiplying by -1 on X (pitch) and Z (roll) axis since Tobii Game Integration library use right-handed coordinate system whereas in Unity left-handed is used
        _usedCamera.transform.localRotation = Quaternion.Euler(new Vector3(-transformation.Rotation.PitchDegrees, transformation.Rotation.YawDegrees, -transformation.Rotation.RollDegrees));

        // Multiplying by -1 on Z axis since Tobii Game Integration library use right-handed coordinate system whereas in Unity left-handed is used and the units are in mm but in unity we want it in meters
        _usedCamera.transform.localPosition = new Vector3(transformation.Position.X * 0.001f, transformation.Position.Y * 0.001f, transformation.Position.Z * -0.001f + zOffset);

        if (bAdjustFovWithZ)
        {
            float z = transformation.Position.Z * -0.001f;
            // z is head position in metres with the sign flipped. With a saved FOV of 60°, a
            // library Z of -100 mm gives z 0.1 and an FOV of 68°; the result is clamped to 0–100°.
            _usedCamera.fieldOfView = Mathf.Clamp(saveCameraFOV + z * 80.0f, 0.0f, 100.0f);
        }
    }
}
