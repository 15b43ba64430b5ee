/*
 * Drives an avatar's head, neck and position from the eye tracker's head pose, and can add a gaze
 * analytics overlay. Start waits for the tracker to connect, reads the head configuration, saves
 * the gaze bubble state and builds the overlay. LateUpdate turns each pose into target angles and
 * a target position, smooths both, and writes them to the bones and the position transform.
 * OnDestroy restores the saved bubble state if Start got to save it, and OnGazeReveal switches
 * between the bubble and the analytics views.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HeadSceneManager : MonoBehaviour
{
    public Transform square;
    public Transform HeadBone;
    public Transform NeckBone;
    public float tilt;
    public float headYOffset;
    public bool useTGI = true;
    public bool mirror;
    public float rotationSmoothing = 0.1f;
    public float headYOffsetNexus = -0.15f;
    Vector3 headRot;
    Vector3 rotationalVelocity;
    public Vector3 restingRotation;
    /// <summary>
    /// Extra rotation smoothing time. It decays from 0.5 s while the pose is valid and is reset to
    /// 0.5 s whenever the pose is lost, so the head eases in after tracking returns.
    /// </summary>
    float smoothingRotTimer = 0.5f;
    bool? saveGazeBubbleOnOffState; // null until Start has read it after the tracker connected

    public Transform XyzPosition;
    public float XyzPositionSmoothing = 0.1f;
    Vector3 xyzPos;
    Vector3 XyzPositionalVelocity;
    public Vector3 restingPosition;
    public Vector2 XyFactor = new Vector2(1f, 1f);
    float smoothingWindTimer = 1f;

    public Transform rotationalOffsetTransform;
    public Transform rotationalOffsetTransformOrigin;

    Vector3 xyzV3;
    public float rotationalOffsetFactor;

    // UI stuff
    [SerializeField] private GameObject analyticsOverlayPrefab;
    private CanvasAnalyticsHandler canvasAnalyticsHandler = null;
    [SerializeField] private GameObject analyticsButtons = null;
    [SerializeField] private GameObject nexusButtons = null;
    [SerializeField] private GameObject et5Buttons = null;

    /// <summary>
    /// Stays empty until Start has waited for a connection, so until then LateUpdate takes the
    /// non-NEXUS branches.
    /// </summary>
    string deviceName = "";

    HeadConfiguration _config;

    StreamEngineDevice _streamEngineDevice;
    /// <summary>
    /// Set once in Start from the tracker's recommended smoothing rating. LateUpdate adds it to the
    /// smoothing time, and adds it times 200 to the pitch, so a value of 0.05 adds 0.05 s and 10
    /// degrees.
    /// </summary>
    float trackerSpecificGazeSignalQuality;

    Vector3 V3degrees;
    Vector3 rotationOffset;

    IEnumerator Start()
    {
        _streamEngineDevice = Singleton<StreamEngineDevice>.Instance;

        yield return new WaitUntil(() => _streamEngineDevice != null && _streamEngineDevice.IsConnected);

        Singleton<StreamEngineDevice>.Instance.GetTobiiDeviceName(out deviceName);
        _config = Singleton<ConfigurationManager>.Instance.LoadedConfig.HeadConfiguration;

        useTGI = _config.UseTGI;

        xyzV3 = xyzPos = XyzPosition.localPosition;
        headRot = V3degrees = restingRotation;

        trackerSpecificGazeSignalQuality = _streamEngineDevice.TrackerSpecificRecommendedSmoothingRating.Map(0, 1, 0, 0.1f);

        saveGazeBubbleOnOffState = Singleton<SceneHandler>.Instance.GetGazeBubbleState();

        // With analytics on, the bubble is hidden. Otherwise the bubble is switched on only when
        // the configured default is true; a false default leaves the current state alone.
        if (_config.IncludeAnalytics) // include analytics
        {
            Singleton<SceneHandler>.Instance.ShowGazeBubble(false);
        }
        else // configure gaze bubble as defined in config
        {
            if (_config.DefaultGazeBubbleState)
            {
                Singleton<SceneHandler>.Instance.ShowGazeBubble(_config.DefaultGazeBubbleState);
            }
        }

        analyticsButtons.SetActive(_config.IncludeAnalytics);

        if (_config.IncludeAnalytics)
        {
            // Exactly one of the two device-specific button groups is shown, chosen by the
            // reported device name.
            nexusButtons.SetActive(deviceName == "NEXUS");
            et5Buttons.SetActive(deviceName != "NEXUS");

            GameObject analyticsOverlayGO = Instantiate(analyticsOverlayPrefab, transform); // add analytics overlay
            if (analyticsOverlayGO != null)
            {
                canvasAnalyticsHandler = analyticsOverlayGO.GetComponent<CanvasAnalyticsHandler>();
                if (canvasAnalyticsHandler != null)
                {
                    canvasAnalyticsHandler.DisplayAnalyticsTab = false;
                    canvasAnalyticsHandler.ShowAnalyticsPanel = false;
                    canvasAnalyticsHandler.ShowScrubBar = false;
                    analyticsOverlayGO.GetComponent<Canvas>().worldCamera = Camera.main;
                    canvasAnalyticsHandler.SlideIn = false;
                    canvasAnalyticsHandler.ShowGrid = false;
                    canvasAnalyticsHandler.ShowFixationCount = false;
                    canvasAnalyticsHandler.gazePlotAlpha = 0.10f;

                    canvasAnalyticsHandler.fixationRadiusInPixels = _config.FixationRadiusInPixels;
                    canvasAnalyticsHandler.gazePointRecordFrequency = _config.GazePointRecordFrequency;
                    canvasAnalyticsHandler.recordBufferLengthInSeconds = _config.RecordBufferLengthInSeconds;
                    canvasAnalyticsHandler.heatMapHeat = _config.HeatMapHeat;

                    // Called only after every display flag and recording setting has been
                    // assigned.
                    canvasAnalyticsHandler.OnInit();
                }
            }
        }
    }

    void Update()
    {

    }

    void LateUpdate()
    {    
        Tobii_HeadPose tobiiHeadPose = _streamEngineDevice.HeadPose;

        if (tobiiHeadPose.IsValid)
        {
            if (smoothingRotTimer > 0) smoothingRotTimer -= Time.deltaTime;

            if (deviceName == "NEXUS")
            {
                V3degrees = new Vector3(-tobiiHeadPose.Rotation.x + tilt, -tobiiHeadPose.Rotation.y, -tobiiHeadPose.Rotation.z);
            }
            else
            {
                // In this branch the rotation is converted from radians to degrees and yaw and
                // roll keep their sign. The branch above negates all three axes and uses them
                // unconverted.
                V3degrees = new Vector3(-tobiiHeadPose.Rotation.x * Mathf.Rad2Deg + tilt + trackerSpecificGazeSignalQuality * 200, tobiiHeadPose.Rotation.y * Mathf.Rad2Deg,
                tobiiHeadPose.Rotation.z * Mathf.Rad2Deg);
            }

            // Scales the raw position by 1/1000, so 300 becomes 0.3. Below, x is negated unless
            // mirror is set.
            Vector3 xyzRaw = tobiiHeadPose.Position / 1000;
            rotationOffset = rotationalOffsetTransform.position - rotationalOffsetTransformOrigin.position;
            rotationOffset *= rotationalOffsetFactor;
            xyzV3 = new Vector3((mirror ? 1 : -1) * xyzRaw.x + rotationOffset.x, xyzRaw.y + rotationOffset.y, xyzRaw.z + rotationOffset.z);
        }
        else
        {
            // With no valid pose, the targets fall back to the resting rotation and resting
            // position, and the rotation smoothing timer is reset.
            smoothingRotTimer = 0.5f;
            V3degrees = restingRotation;

            smoothingWindTimer = 0.5f;
            xyzV3 = restingPosition;
        }

        // LEAVE NEXUS + ET5 CODE AS IS.
        headRot = Vector3.SmoothDamp(headRot, V3degrees, ref rotationalVelocity, rotationSmoothing + trackerSpecificGazeSignalQuality + smoothingRotTimer);
        // The axes are swapped: the pose's y drives the bone's x, z drives its y, and x drives its
        // z. The head takes 1/1.5 and the neck 1/2.5 of each angle, so 30 degrees becomes 20 on
        // the head and 12 on the neck.
        float inX = headRot.y;
        float inY = headRot.z;
        float inZ = headRot.x;

        HeadBone.localEulerAngles = (new Vector3((mirror ? -1 : 1) * inX, (mirror ? 1 : -1) * inY, inZ) / 1.5f);

        NeckBone.localEulerAngles = (new Vector3((mirror ? -1 : 1) * inX, (mirror ? 1 : -1) * inY, inZ) / 2.5f);

        xyzPos = Vector3.SmoothDamp(xyzPos, xyzV3, ref XyzPositionalVelocity, XyzPositionSmoothing);

        // The device name picks which vertical offset is added after the XY factors scale the
        // smoothed position.
        XyzPosition.localPosition = new Vector3(xyzPos.x * XyFactor.x + rotationOffset.x * rotationalOffsetFactor,
                                                xyzPos.y * XyFactor.y + (deviceName == "NEXUS" ? headYOffsetNexus : headYOffset) + rotationOffset.y * rotationalOffsetFactor,
                                                xyzPos.z + rotationOffset.z * rotationalOffsetFactor);

        // With useTGI, the position is rebuilt from the square transform and written without
        // smoothing, replacing the value just set; z is negated.
        if (useTGI)
        {
            xyzV3 = new Vector3((mirror ? 1 : -1) * square.position.x + rotationOffset.x, square.position.y + rotationOffset.y, -square.position.z + rotationOffset.z);
            XyzPosition.localPosition = new Vector3(xyzV3.x * XyFactor.x + rotationOffset.x * rotationalOffsetFactor,
                                   xyzV3.y * XyFactor.y + (deviceName == "NEXUS" ? headYOffsetNexus : headYOffset) + rotationOffset.y * rotationalOffsetFactor,
                                   xyzV3.z + rotationOffset.z * rotationalOffsetFactor);
        }
    }

    private void OnDestroy()
    {
        if (saveGazeBubbleOnOffState.HasValue && Singleton<SceneHandler>.Instance != null && Singleton<SceneHandler>.IsInitialized)
            Singleton<SceneHandler>.Instance.ShowGazeBubble(saveGazeBubbleOnOffState.Value);
    }

    public void OnGazeReveal(string strMap)
    {
        // Any name other than GazeBubble turns the bubble off. The name is then forwarded to the
        // overlay, which exists only when analytics were included.
        if (strMap == "GazeBubble")
        {
            Singleton<SceneHandler>.Instance.ShowGazeBubble(true);
        }
        else
        {
            Singleton<SceneHandler>.Instance.ShowGazeBubble(false);
        }

        if (canvasAnalyticsHandler != null) canvasAnalyticsHandler.OnOpen(strMap);
    }
}
