/*
 * Drives a two-camera stereo view from eye tracker data. Each tracker sample updates a stored head
 * pose. Every LateUpdate turns that pose into a smoothed position and places the left and right
 * cameras half an ipd to either side. Start waits for the device to connect before it reads the
 * configuration, sets the viewports and subscribes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Rendering;
using Tobii.StreamEngine;

public class StereoDisplayHandler : MonoBehaviour
{
    public Transform model1;
    public Transform model2;
    public Camera cameraL;
    public Camera cameraR;

    public float ipd = 0.065f;
    public float headPoseSmoothTime = 0.2f;
    public float minCutoff = 5f;
    public float beta = 0.1f;
    public float derivateCutoff = 5f;

    public bool useGazeOrigin;
    public bool useOneEuroFilter;

    private SimulatedRealityConfiguration _config;

    StreamEngineDevice streamEngineDevice;
    private Vector3 smoothedHeadPos;
    private Vector3 headPosVel;
    private OneEuroFilter headPosFilter;
    private Tobii_HeadPose tobiiHeadPose;

    IEnumerator Start()
    {
        OnStereoDisplayThemeChange(ConfigurationManager.Instance.LoadedConfig.ConfigConfiguration.UseLightTheme);
        // The filter is built before the connection wait, so Update can set its parameters from
        // the first frame.
        headPosFilter = new OneEuroFilter(60f, 1f, 0f, 1f);
        streamEngineDevice = StreamEngineDevice.Instance;
        // Until the device connects, _config stays null, which keeps the Space toggle in Update
        // inactive.
        while (!streamEngineDevice.IsConnected)
        {
            yield return null;
        }

        _config = ConfigurationManager.Instance.LoadedConfig.SimulatedRealityConfiguration;
        model1.gameObject.SetActive(_config.ShowModel1);
        model2.gameObject.SetActive(_config.ShowModel2);
        // Side by side splits the screen into left and right halves; otherwise both cameras render
        // to the full viewport.
        if (_config.SideBySide)
        {
            cameraL.rect = new Rect(0, 0, 0.5f, 1.0f);
            cameraR.rect = new Rect(0.5f, 0, 0.5f, 1.0f);
        }
        else
        {
            cameraL.rect = new Rect(0, 0, 1.0f, 1.0f);
            cameraR.rect = new Rect(0, 0, 1.0f, 1.0f);
        }

        // Both sources are subscribed. Each handler checks useGazeOrigin, so only one writes the
        // pose, and the flag can be switched at run time.
        streamEngineDevice.OnTobiiHeadPose.AddListener(OnHeadPoseEvent);
        streamEngineDevice.OnTobiiGazeOrigin.AddListener(OnGazeOriginAsHeadPoseEvent);
    }

    void Update()
    {
        // Switch models if requested
        if (_config != null && Input.GetKeyDown(KeyCode.Space))
        {
            _config.ShowModel1 = !_config.ShowModel1;
            _config.ShowModel2 = !_config.ShowModel2;
            model1.gameObject.SetActive(_config.ShowModel1);
            model2.gameObject.SetActive(_config.ShowModel2);
        }

        // Update filter parameters
        headPosFilter.MinCutoff = minCutoff;
        headPosFilter.Beta = beta;
        headPosFilter.DCutOff = derivateCutoff;
    }

    void LateUpdate()
    {
        HandleHeadPose();
    }

    public void OnGazeOriginAsHeadPoseEvent(Tobii_GazeOrigin gazeOrigin)
    {
        if (!useGazeOrigin) return;

        // Invalid samples are dropped, leaving the previous pose in use.
        if (gazeOrigin.IsValid)
        {
            tobiiHeadPose = new Tobii_HeadPose
            {
                Position = gazeOrigin.Center,
                Timestamp = gazeOrigin.Timestamp
            };
        }
    }

    public void OnHeadPoseEvent(Tobii_HeadPose headPose)
    {
        if (useGazeOrigin) return;

        if (headPose.IsValid)
        {
            tobiiHeadPose = headPose;
        }
    }

    private void HandleHeadPose()
    {
        // Divides by 1000 and negates z, so a pose of (100, 50, 600) becomes (0.1, 0.05, -0.6).
        // Before any valid sample the pose is all zero.
        Vector3 newHeadPos = new Vector3(
            tobiiHeadPose.Position.x / 1000f,
            tobiiHeadPose.Position.y / 1000f,
            -tobiiHeadPose.Position.z / 1000f
        );

        if (useOneEuroFilter)
        {
            // The timestamp is scaled down by a million to become the filter's time argument, so
            // samples 16667 apart are 0.016667 apart.
            newHeadPos = headPosFilter.Step(newHeadPos, tobiiHeadPose.Timestamp / 1e6);
        }

        // Eases toward the target over roughly headPoseSmoothTime seconds, carrying its velocity
        // between frames in headPosVel.
        smoothedHeadPos = Vector3.SmoothDamp(
            smoothedHeadPos,
            newHeadPos,
            ref headPosVel,
            headPoseSmoothTime
        );

        // With ipd 0.065 and x 0.1, the left camera sits at x 0.0675 and the right at 0.1325.
        cameraL.transform.position = new Vector3(
            smoothedHeadPos.x - ipd / 2f,
            smoothedHeadPos.y,
            smoothedHeadPos.z
        );

        cameraR.transform.position = new Vector3(
            smoothedHeadPos.x + ipd / 2f,
            smoothedHeadPos.y,
            smoothedHeadPos.z
        );
    }
    public void OnStereoDisplayThemeChange(bool light)
    {
        cameraL.backgroundColor = light ?  Color.white : Color.black;
        cameraR.backgroundColor = light ?  Color.white : Color.black;
    }

    private void OnDestroy()
    {
        if (streamEngineDevice != null)
        {
            streamEngineDevice.OnTobiiHeadPose.RemoveListener(OnHeadPoseEvent);
            streamEngineDevice.OnTobiiGazeOrigin.RemoveListener(OnGazeOriginAsHeadPoseEvent);
        }
    }
}

public struct Tobii_GazeOrigin
{
    public long Timestamp;
    public Vector3 Left;
    public Vector3 Right;
    public bool LeftValid;
    public bool RightValid;

    public bool IsValid => LeftValid || RightValid;
    /// <summary>
    /// Averages both eyes when both are valid, uses the valid one otherwise, and is zero when
    /// neither is.
    /// </summary>
    public Vector3 Center =>
        LeftValid && RightValid ? (Left + Right) / 2f :
        RightValid ? Right :
        LeftValid ? Left : Vector3.zero;
}

public struct Tobii_GazePoint
{
    public long Timestamp;
    public bool IsValid;
    public Vector2 Point;

    public Vector2 ScreenPoint
    {
        get
        {
            // Scales the normalized point to pixels and flips y to Unity's bottom-left origin:
            // (0.25, 0.1) on 1920x1080 gives (480, 972).
            var screenPos = Point;
            screenPos.x *= Screen.width;
            screenPos.y = Screen.height - (screenPos.y * Screen.height);
            return screenPos;
        }
    }
}
public struct Tobii_GazeData
{
    /// <summary>
    /// Keeps the raw gaze data record alongside the point, timestamp and validity.
    /// </summary>
    public tobii_gaze_data_t tobii_Gaze_Data_T;
    public long Timestamp;
    public bool IsValid;
    public Vector2 Point;

    public Vector2 ScreenPoint
    {
        get 
        {
           var screenPos = Point;
           screenPos.x *= Screen.width;
           screenPos.y = Screen.height - (screenPos.y * Screen.height); 
           return screenPos;
        }
    }
}

public struct Tobii_EyePosition
{
    public long Timestamp;
    public Vector3 Left;
    public Vector3 Right;
    public bool LeftValid;
    public bool RightValid;

    public bool IsValid => LeftValid || RightValid;
    /// <summary>
    /// Same rule as the gaze origin center: average of both valid eyes, else the valid one, else
    /// zero.
    /// </summary>
    public Vector3 Center =>
        LeftValid && RightValid ? (Left + Right) / 2f :
        RightValid ? Right :
        LeftValid ? Left : Vector3.zero;
}
