using System;
using System.IO;
using Tobii.StreamEngine;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Diagnostics;
using System.Collections;
using UnityEngine.SceneManagement;
using TMPro;
using System.Runtime.InteropServices;
using static StreamEngineDevice.AspectRatioSplitter;
using System.Threading;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Debug = UnityEngine.Debug;
using System.Text;
using System.Linq;
using System.Reflection;

/// <summary>
/// Main logic to connect to Device
/// </summary>
public class StreamEngineDevice : Singleton<StreamEngineDevice>
{
    /// <summary>License file that must be used for showcase for ET5. </summary>
    public const string ET5LicenseFile = "se_license_key_tobii_permanent_showcase_extra_signed";
    /// <summary>License file that must be used for showcase for Tobii Nexus. </summary>
    public const string NexusLicenseFile = "se_license_key_tobii_nexus_permanent_internal_showcase_signed";
    /// <summary>License file that must be user for showcase for other devices</summary>
    public const string ET5TobiiUIDesignGuideLicenseFile = "se_license_key_tobii_tet5_permanent_professional_designguide_signed";
    /// <summary>License file that must be user for showcase for other devices</summary>
    public const string NexusTobiiUIDesignGuideLicenseFile = "se_license_key_tobii_nexus_permanent_professional_designguide_signed";
    /// <summary>License file that must be used for ET5 in Tobii Config</summary>
    public const string TobiiET5ConfigLicenseFile = "";
    /// <summary>License file that must be used for Tobii Nexus in Tobii Config</summary>
    public const string TobiiNexusConfigLicenseFile = "se_license_key_tobii_signed_permanent_nexus";
    /// <summary>In order to keep the server's time in sync with the device's time, a call to update sync time must be made once every <see cref="TimeSyncInterval"/> seconds</summary>
    public const int TimeSyncInterval = 30;
    /// <summary>
	/// Connect to a tracker/device which url is known.
	/// <para>Normal usage: Copy+paste the url of the device as listed by the connected devices tool
	/// and insert it below manually before launching the Unity.</para>
	/// <para>Important! This should be overridden during the initialization by looping through all the connected trakers until one is found.</para>
	/// </summary>
    public string ConnectToStreamEngineDeviceUrl;

    /// <summary> ApiContext+DeviceContext for the current tracker </summary>
    private StreamEngineContext _streamEngineContext;

    /// <summary> Constructor for a callback handle.</summary>
    private tobii_gaze_point_callback_t _gazePointCallback;
    private tobii_gaze_data_callback_t _gazeDataCallback;
    private tobii_responsive_gaze_point_callback_t _responsiveGazePointCallback;

    /// <summary>Processor runtime version extracted from the processor log.</summary>
    public static string ExtractedNexusId { get; private set; } = null;
    private static string usedLicenseFile = "";
    public static bool bSubscribedToGazeData = false;


    /// <summary>
    /// We have a GazePoint()-function that returns the Unity eyetracking data as Vector2 and ConvertedPoint(normalizedGazePoint) - function that is returning a Vector3. We could have
    /// removed GazePoint() function but kept it inside the class for easier testing of data return values.
    /// These Tobii_EyePosition, Tobii_GazePoint, Tobii_GazeData, Tobii_HeadPose, Tobii_Gaze_origin are Unity structs with same structure that returns the eyetracking data to Unity end. 
    /// With data normalization to bounding box.
    /// Each struct inside includes:
    ///     <list type="bullet">
    ///     <item> Timestamp in microsec </item>
    ///     <item> IsValid - true or false.</item>
    ///     <item> normalizedGazePoint x,y in Normalized user-coordinates, Origin at upper left corner. </item>
    /// All given in normalized user-coordinates with the origin at the upper left corner of the display area.
    ///     </list>
    /// </summary>
    /// 

    /// <summary>
    /// Returns gaze point coordinates in Vector2 normalized user-coordinates. All given in normalized user-coordinates with the origin at the upper left corner of the display area. 
    /// <para> public Vector2 Point { get { return _tobiiGazePoint.Point; } } </para>
    /// </summary>
    public Vector2 Point { get { return _tobiiGazePoint.Point; } }

    /// <summary>
    /// Returns a Unity struct Tobii_GazePoint (modified Tobii EyeTracking::Gaze point object) which includes:
    ///     <list type="bullet">
    ///     <item> Timestamp in microsec </item>
    ///     <item> IsValid - true or false.</item>
    ///     <item> normalizedGazePoint x,y in Normalized user-coordinates, Origin at upper left corner. </item>
    /// All given in normalized user-coordinates with the origin at the upper left corner of the display area
    ///     </list>
    /// </summary>
    public Tobii_GazePoint GazePoint => _tobiiGazePoint;

    private Tobii_GazePoint _tobiiGazePoint;

    private Tobii_GazeData _tobiiGazeData;

    /// <summary>
    /// Nexus 2.0 gaze + filter for patch.
    /// </summary>
    public Tobii_GazePoint NexusGazePoint => _filteredGazePoint;

    /// <summary>
    /// Returns the Unity struct Tobii_GazePoint (modified Tobii EyeTracking::Gaze point object) which includes:
    ///     <list type="bullet">
    ///     <item> Timestamp in microsec </item>
    ///     <item> IsValid - true or false.</item>
    ///     <item> normalizedGazePoint x,y in Normalized user-coordinates, Origin at upper left corner. </item>
    /// All given in normalized user-coordinates with the origin at the upper left corner of the display area.
    ///     </list>
    /// </summary>
    public Tobii_GazePoint ResponsiveGazePoint => ConnectToStreamEngineDeviceUrl == "RGB" ? _tobiiGazePoint : _tobiiResponsiveGazePoint;

    private Tobii_GazePoint _tobiiResponsiveGazePoint;


    /// <summary>
    /// Returns the Unity struct Tobii_GazeOrigin which includes:
    ///     <list type="bullet">
    ///     <item> Timestamp in microsec </item>
    ///     <item> IsValid - true or false.</item>
    ///     <item> normalizedGazePoint x,y in Normalized user-coordinates, Origin at upper left corner. </item>
    /// All given in normalized user-coordinates with the origin at the upper left corner of the display area
    ///     </list>
    /// </summary>
    public Tobii_GazeOrigin GazeOrigin => ConnectToStreamEngineDeviceUrl == "RGB" ? _filteredGazeOrigin : _tobiiGazeOrigin;

    private Tobii_GazeOrigin _tobiiGazeOrigin;


    /// <summary>
    /// Returns the Unity struct Tobii_EyePosition which includes:
    ///     <list type="bullet">
    ///     <item> Timestamp in microsec </item>
    ///     <item> IsValid - true or false.</item>
    ///     <item> normalizedGazePoint x,y in Normalized user-coordinates, Origin at upper left corner. </item>
    /// All given in normalized user-coordinates with the origin at the upper left corner of the display area
    ///     </list>
    /// </summary>
    public Tobii_EyePosition EyePosition => _tobiiEyePositionNormalized;

    private Tobii_EyePosition _tobiiEyePositionNormalized;


    /// <summary>
    /// Returns the Unity struct Tobii_headPose which includes:
    ///     <list type="bullet">
    ///     <item> Timestamp in microsec </item>
    ///     <item> IsValid - true or false.</item>
    ///     <item> normalizedGazePoint x,y in Normalized user-coordinates, Origin at upper left corner. </item>
    /// All given in normalized user-coordinates with the origin at the upper left corner of the display area
    ///     </list>
    /// </summary>
    public Tobii_HeadPose HeadPose => ConnectToStreamEngineDeviceUrl == "RGB" ? _filteredHeadPose : _tobiiHeadPose;

    private Tobii_HeadPose _tobiiHeadPose;

    /// <summary>
    /// Nexus 2.0 filters.
    /// </summary>
    private OneEuroFilter _filterPoint;
    private OneEuroFilter _filterHeadPos;
    private OneEuroFilter _filterHeadRot;
    private OneEuroFilter _filterGazeOriginLeftPos;
    private OneEuroFilter _filterGazeOriginRightPos;

    private Tobii_GazePoint _filteredGazePoint;
    private Tobii_HeadPose _filteredHeadPose;
    private Tobii_GazeOrigin _filteredGazeOrigin;


    public float Beta = 1f;
    public float MinCutoff = 1f;
    public float DCutOff = 1f;

    public float _increaseWithDistanceFromCenter = 0.1f;

    private List<Tobii_GazePoint> _tobiiGazePoints = new List<Tobii_GazePoint>();

    public List<Tobii_GazePoint> TobiiGazePoints => _tobiiGazePoints;

    private float recordingTime = 10f;

    public float RecordingTime
    {
        get { return recordingTime; }
        set { recordingTime = value; }
    }

    private Vector2 _displaySizeInCM = new Vector2(0f, 0f);

    public Vector2 DisplaySizeInCM => _displaySizeInCM;

    /// <summary>
    /// Is the device currently reconnecting</summary>
    private bool _isReconnecting;

    /// <summary>
    /// The user presence callback</summary>
    private tobii_user_presence_callback_t _userPresenceCallback;

    /// <summary>
    /// The user presence status</summary>
    public tobii_user_presence_status_t UserStatus { get; private set; }

    /// <summary>
    /// The presence callback. Only used for Nexus devices.</summary>
    private tobii_presence_callback_t _presenceCallback;

    /// <summary>
    /// The user presence status. Only used for Nexus devices.</summary>
    public tobii_presence_t PresenceStatus { get; private set; }


    /// <summary>
    /// callback handles.</summary>
    private tobii_gaze_callback_t _gazeCallback;
    private tobii_head_pose_callback_t _headPoseCallback;
    private tobii_gaze_origin_callback_t _gazeOriginCallback;
    private tobii_eye_position_normalized_callback_t _eyePositionNormalizedCallback;
    private tobii_primary_camera_image_callback_t _primaryCameraImageCallback;
    private tobii_absolut_eye_openness_callback_t _eyeOpennessCallback;
    private tobii_user_position_guide_callback_t _userPositionGuideCallback;



    /// <summary> Aggregated value for tracker specific value </summary>
    private float _trackerSpecificSmoothingRating;

    public float TrackerSpecificRecommendedSmoothingRating => _trackerSpecificSmoothingRating;

    public bool bResponsiveGaze { get; private set; }

    public bool IsEyeOpennessSupported { get; private set; }

    public bool UseMouseSubstitute = false;

    public GameObject MultipleSensorsSelect;


    public Dropdown dropDownList;
    public TMP_Dropdown dropDownWebcamList;

    public GameObject NoTobiiSensorConnectedPopup;
    public GameObject NoTobiiSensorSignalsSupported;
    public GameObject SelectWebcamPopup;
    public GameObject GenericWarningPopupPrefab;
    public GameObject LicenseDetailsWindowPrefab;
    public GameObject StartupImage;

    public bool UseNexusToDriveMeltetroCameraPos = true;
    public bool NexusHeadposeHack = true;

    private List<string> deviceTypes;

    private bool bGaze, bGazeData, bHeadpose;

    //sppedup with list
    private List<string> connectedDevices;

    /// <summary>
    /// These events can be subscribed to as in a normal event.
    /// <para>To know what the Tobii_GazePoint class offers, see the <see cref="Tobii_GazePoint">file</see>.</para>
    /// </summary>
    public MyCustomGPEvent OnTobiiGazePoint;
    public MyCustomGDEvent OnTobiiGazeData;
    public MyCustomGOEvent OnTobiiGazeOrigin;
    public MyCustomHPEvent OnTobiiHeadPose;
    public MyCustomEPEvent OnTobiiEyePosition;
    public MyCustomCameraImageEvent OnTobiiPrimaryCameraImage;
    public MyCustomEyeOpennessEvent OnTobiiEyeOpenness;
    public MyCustomeNexusGreyscaleImageEvent OnNexusGreyscaleImage;
    public MyCustomResponsiveGPEvent OnTobiiResponsiveGazePoint;
    public MyCustomeUPGEvent OnTobiiUserPositionGuide;

    /// <summary> API context used for enumerating devices.</summary>
    private nint _apiContext;

    /// <summary> The 1-pt offset from the latest calibration</summary>
    private Vector2 _localOnePointCalibrationOffset = new Vector2();
    /// <summary> A latencyadjusted gazepoint normalized so that 0,0 is top left corner in unity viewport </summary>
    private Vector2 _normalizedGazePoint = new Vector2();
    private Vector2 _noise = new Vector2();
    private float _percentileNoise = 0;
    private float perlinX;
    private float perlinY;

    public TobiiLicenseManagement.TobiiLicenseReader tobiiLicenseReader;

    /// <summary>Are we forcing one point calibration regardless of healthcheck?.</summary>
    public bool ForceOnePointCalibration = false;
    /// <summary>Check if Talk to Tracker (for ET5) or Talk to Nexus (for Nexus) returned User Position Guide support or not. </summary>
    public bool IsUserPositionGuideSupported = false;
    /// <summary>Display and camera configuration override, read from the override JSON file in the streaming assets folder if it exists.</summary>
    public DisplayAndCameraConfigOverride displayAndCameraConfigOverride;
    public string displayAndCameraConfigOverrideFileName = "display_and_camera_config_override.json";
    public string displayAndCameraConfigOverrideJSONString = "";
    public DeviceOverridesData deviceOverridesData;


    public Material camMaterial;
    public UnityEngine.UI.Image webCamImage;
    public UnityEngine.Texture2D webCamTexture;

    private Material _webCamMaterial;

    public string FrameRatesString = "";

    private Texture2D greyscaleTexture;

    private int webcamFrameArrivalCounter = 0;
    private int frameProcessdCounter = 0;

    private float expectedNexusCameraAspectRatio = 16f / 9f;
    private float expectedNexusCameraFov = 79f;


    string _strDeviceName = null;

    private bool skipGreyscaleImageProcessing = false;

    private int frameCount = 0;
    public int fps = 0;

    public float xtimer = 0;
    private float timeSinceLastCall = 0f;
    private bool doneOnce = false;

    private Thread workerThread;
    private bool isThreadRunning = false;
    private System.Threading.CancellationToken cancellationToken;
    private BlockingCollection<Tobii.StreamEngine.tobii_image_frame_t> frameQueue = new BlockingCollection<Tobii.StreamEngine.tobii_image_frame_t>();
    private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

    Tobii.MediaCaptureClientLib.mcclient_media_types _mediaType = Tobii.MediaCaptureClientLib.mcclient_media_types.mcclient_media_type_video_1280x720_25f;

    private static Vector2 displayAreaInMeters = new Vector2(0, 0);

    public WebCamTexture webcamTexture;

    public bool IsConnected => _streamEngineContext != null;

    private float timer = 0;
    public nint Device => _streamEngineContext.DeviceContext;
    private static string TrackerType = "Eye Tracker";
    private static nint tobii_processor = IntPtr.Zero;
    public string Url => _streamEngineContext.Url;

    private void Update()
    {

        //Control-B toggles frame processing on/off
        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.B))
        {
            skipGreyscaleImageProcessing = !skipGreyscaleImageProcessing;
        }



        if (setDisplaySettingTask != null && setDisplaySettingTask.IsCompleted)
        {
            if (!setDisplaySettingTask.Result)
            {
                ShowWarningPopup("Warning!", "Failed to set display settings!");
            }
            setDisplaySettingTask = null;
        }

        timer += Time.deltaTime;


        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.Y))
        {
            Debug.Log("Control-Y pressed");
            GameObject licScreen = Instantiate(LicenseDetailsWindowPrefab, this.transform);
        }

        fps++;
        if (timer > 1)
        {
            FrameRatesString = "Frames arriving: " + webcamFrameArrivalCounter + "\n" +
                "Frames processed: " + frameProcessdCounter + "\n" +
                "Unity FPS: " + fps;
            webcamFrameArrivalCounter = 0;
            frameProcessdCounter = 0;
            fps = 0;
            timer = 0;
        }
    }

    /// <summary>
    /// Runs in the beginning when the program is launched.
    /// 
    /// This contains the logic for detecting and assigning the config file for Nexus.
    /// 
    /// It also includes the initialising of native worker thread that handles image processing which provides the
    /// data for display.
    /// </summary>
    public IEnumerator Start()
    {
        // Read the ratio from the configuration file.

        string[] ratioValues = Singleton<ConfigurationManager>.Instance.LoadedConfig.ConfigConfiguration.NexusWebCamAspectRatio.Split(':');
        if (ratioValues.Length == 2 && float.TryParse(ratioValues[0], out float width) && float.TryParse(ratioValues[1], out float height))
        {
            expectedNexusCameraAspectRatio = width / height;
        }

        expectedNexusCameraFov = Singleton<ConfigurationManager>.Instance.LoadedConfig.ConfigConfiguration.NexusWebCamFov;

        // 1. Device overrides from DeviceOverrides.json
        string filePath = Path.Combine(Application.streamingAssetsPath, "DeviceOverrides.json");
        if (File.Exists(filePath))
        {
            try
            {
                Debug.Log("DeviceOverrides.json found at: " + filePath);
                string fileContents = File.ReadAllText(filePath);
                deviceOverridesData = JsonUtility.FromJson<DeviceOverridesData>(fileContents);
            }
            catch (System.Exception e)
            {
                Debug.LogError("Error loading DeviceOverrides.json: " + e.Message);
            }
        }

        // 2. New version's dependency on display_and_camera_config_override.json
        string filePath2 = Path.Combine(Application.streamingAssetsPath, displayAndCameraConfigOverrideFileName);
        if (File.Exists(filePath2))
        {
            Debug.Log("Found camera configuration at: " + filePath2);
            displayAndCameraConfigOverrideJSONString = File.ReadAllText(filePath2);
            displayAndCameraConfigOverride = JsonUtility.FromJson<DisplayAndCameraConfigOverride>(displayAndCameraConfigOverrideJSONString);
            if (displayAndCameraConfigOverride == null)
            {
                Debug.LogError("Failed to serialize display and camera configuration override json file.");
            }
            else
            {
                expectedNexusCameraAspectRatio = displayAndCameraConfigOverride.camera_aspect_ratio_width / displayAndCameraConfigOverride.camera_aspect_ratio_height;
                expectedNexusCameraFov = displayAndCameraConfigOverride.camera_fov;
                StatisticsRecorder.Record("override.displayandcamerasetup", filePath2);

                Debug.Log("Display and camera configuration override loaded successfully!");
                Debug.Log($"Camera FOV: {displayAndCameraConfigOverride.camera_fov}");
                Debug.Log($"Camera Aspect Ratio Width: {displayAndCameraConfigOverride.camera_aspect_ratio_width}");
                Debug.Log($"Camera Aspect Ratio Height: {displayAndCameraConfigOverride.camera_aspect_ratio_height}");
                Debug.Log($"Top Left: ({displayAndCameraConfigOverride.top_left_mm_xyz.x}, {displayAndCameraConfigOverride.top_left_mm_xyz.y}, {displayAndCameraConfigOverride.top_left_mm_xyz.z})");
                Debug.Log($"Top Right: ({displayAndCameraConfigOverride.top_right_mm_xyz.x}, {displayAndCameraConfigOverride.top_right_mm_xyz.y}, {displayAndCameraConfigOverride.top_right_mm_xyz.z})");
                Debug.Log($"Bottom Left: ({displayAndCameraConfigOverride.bottom_left_mm_xyz.x}, {displayAndCameraConfigOverride.bottom_left_mm_xyz.y}, {displayAndCameraConfigOverride.bottom_left_mm_xyz.z})");
            }
        }
        else
        {
            displayAndCameraConfigOverride = null;
        }
        // Apply overrides from DeviceOverrides.json
        if (deviceOverridesData != null)
        {
            if (deviceOverridesData.camera.fov.enabled)
            {
                expectedNexusCameraFov = deviceOverridesData.camera.fov.diagonal_degrees;
                Debug.Log("Nexus camera FOV (diaginal degrees) overwritten as found in " + filePath + ": " + expectedNexusCameraFov);
                StatisticsRecorder.Record("override.camerafov", filePath);
            }
            if (deviceOverridesData.camera.aspect_ratio.enabled)
            {
                expectedNexusCameraAspectRatio = (deviceOverridesData.camera.aspect_ratio.width / deviceOverridesData.camera.aspect_ratio.height);
                Debug.Log("Nexus camera aspect ratio overwritten as found in " + filePath + ": " + expectedNexusCameraAspectRatio);
                StatisticsRecorder.Record("override.cameraaspectratio", filePath);
            }
        }

        //Init the material to use with camera images
        if (camMaterial != null)
            _webCamMaterial = new Material(camMaterial);

        //process frame in async thread
        if (workerThread == null || !isThreadRunning)
        {
            cancellationToken = cancellationTokenSource.Token;
            workerThread = new Thread(worker);
            workerThread.Start();
        }

        InitializeFilters();

        connectedDevices = new List<string>();

        if (OnTobiiGazePoint == null)
            OnTobiiGazePoint = new MyCustomGPEvent();
        if (OnTobiiGazeData == null)
            OnTobiiGazeData = new MyCustomGDEvent();
        if (OnTobiiGazeOrigin == null)
            OnTobiiGazeOrigin = new MyCustomGOEvent();
        if (OnTobiiHeadPose == null)
            OnTobiiHeadPose = new MyCustomHPEvent();
        if (OnTobiiEyePosition == null)
            OnTobiiEyePosition = new MyCustomEPEvent();
        if (OnTobiiPrimaryCameraImage == null)
            OnTobiiPrimaryCameraImage = new MyCustomCameraImageEvent();
        if (OnTobiiEyeOpenness == null)
            OnTobiiEyeOpenness = new MyCustomEyeOpennessEvent();
        if (OnNexusGreyscaleImage == null)
            OnNexusGreyscaleImage = new MyCustomeNexusGreyscaleImageEvent();
        if (OnTobiiResponsiveGazePoint == null)
            OnTobiiResponsiveGazePoint = new MyCustomResponsiveGPEvent();
        if (OnTobiiUserPositionGuide == null)
            OnTobiiUserPositionGuide = new MyCustomeUPGEvent();

        _localOnePointCalibrationOffset = new Vector2();
        _normalizedGazePoint = new Vector2();
        _noise = new Vector2();
        _percentileNoise = 0;
        deviceTypes = new List<string>();


        greyscaleTexture = new Texture2D(1920, 1080, TextureFormat.RGB24, false);
        TryCreateApiContext(out _apiContext);

        
        yield return new WaitForSeconds(1f);
        if (Singleton<ConfigurationManager>.Instance.LoadedConfig.ConfigConfiguration.ForceNexus)
        {
            ConnectToStreamEngineDeviceUrl = "RGB";
            bool status = TrySelectWebcamOrPrompt(dropDownWebcamList, SelectWebcamPopup,
                "No Compatible Camera Found!",
                "Camera should be capable of providing at least 720p 30fps.");
            yield break;
        }
        if (!TryGetAvailableTrackers(_apiContext, out connectedDevices))
        {
            NoTobiiSensorConnectedPopup.SetActive(true);
            yield break;
        }

        if (!Singleton<ConfigurationManager>.Instance.LoadedConfig.ConfigConfiguration.Gaming)
        {
            // Filter out devices whose url contains one of the listed product ids.
            connectedDevices.RemoveAll(x => x.Contains("IS5FF"));
            connectedDevices.RemoveAll(x => x.Contains("IS50F"));
            connectedDevices.RemoveAll(x => x.Contains("AACER"));
            connectedDevices.RemoveAll(x => x.Contains("AASPIREC"));
            connectedDevices.RemoveAll(x => x.Contains("AHORIZOND2C"));
            connectedDevices.RemoveAll(x => x.Contains("AKYLIN"));
            connectedDevices.RemoveAll(x => x.Contains("ALENOVOYX80"));
            connectedDevices.RemoveAll(x => x.Contains("ALENOVOYXX0"));
            connectedDevices.RemoveAll(x => x.Contains("AMODERNPROV1"));
            connectedDevices.RemoveAll(x => x.Contains("AONEBETA"));
            connectedDevices.RemoveAll(x => x.Contains("AONEGAMERGBPERIPHERAL"));
            connectedDevices.RemoveAll(x => x.Contains("AONEGAMERGBPROTOTYPE"));
            connectedDevices.RemoveAll(x => x.Contains("AONEPORTFOLIO"));
            connectedDevices.RemoveAll(x => x.Contains("AONEPORTFOLIO_720"));
            connectedDevices.RemoveAll(x => x.Contains("AONEPORTFOLIOOFF"));
            connectedDevices.RemoveAll(x => x.Contains("AS27S32"));
            connectedDevices.RemoveAll(x => x.Contains("ASUMMITPRESTIGE"));
            connectedDevices.RemoveAll(x => x.Contains("AVERITON2"));
            connectedDevices.RemoveAll(x => x.Contains("AVERITON3"));
            connectedDevices.RemoveAll(x => x.Contains("AVERITONX"));
            connectedDevices.RemoveAll(x => x.Contains("AY5P"));
            connectedDevices.RemoveAll(x => x.Contains("DEEPSENSE"));
            connectedDevices.RemoveAll(x => x.Contains("RGBBETA1023"));
            connectedDevices.RemoveAll(x => x.Contains("RGBBETA1023_AONEPORTFOLIO"));
            connectedDevices.RemoveAll(x => x.Contains("SENSE"));
            connectedDevices.RemoveAll(x => x.Contains("SENSEATEX"));
            connectedDevices.RemoveAll(x => x.Contains("IS404"));


        }


        if (connectedDevices.Count == 0)
        {
            ConnectToStreamEngineDeviceUrl = "RGB";
            bool status = TrySelectWebcamOrPrompt(dropDownWebcamList, SelectWebcamPopup,
                "No Compatible Device Found!",
                "Minimum requirement is webcam providing at least 720p 30fps.");
            yield break;
        }

        FillTrackerDropdownList(connectedDevices);

        if (string.IsNullOrEmpty(ConnectToStreamEngineDeviceUrl))
        {
            ConnectToStreamEngineDeviceUrl = connectedDevices[GetBestProbably()];
            if (dropDownList != null)
            {
                dropDownList.SetValueWithoutNotify(GetBestProbably());
            }
        }

        if (!ConnectToTracker())
        {
            NoTobiiSensorConnectedPopup.SetActive(true);
            yield break;
        }
    }

    /// <summary>
    /// Selects a webcam if the device presents exactly 2 camera options in the webcam dropdown. 
    /// It can also display a new popup if there are more than 2 compatible cameras available.
    /// 
    /// </summary>
    /// <param name="webcamDropdown">TMP_Dropdown option for webcams</param>
    /// <param name="selectionPopup">The alternative popup if more than 2 compatible cameras</param>
    /// <param name="noCameraTitle">Title for popup</param>
    /// <param name="noCameraDescription">Description for popup</param>
    private bool TrySelectWebcamOrPrompt(TMP_Dropdown webcamDropdown, GameObject selectionPopup, string noCameraTitle, string noCameraDescription)
    {

        if (webcamDropdown == null)
        {
            return true;
        }

        int optionCount = webcamDropdown.options.Count;

        if (optionCount == 1)
        {
            ShowWarningPopup(noCameraTitle, noCameraDescription);
            return false;
        }

        if (optionCount == 2)
        {
            webcamDropdown.value = 1;
            return true;
        }

        bool promptEnabled = deviceOverridesData?.camera?.prompt_selection?.enabled ?? false;
        bool forceIndexEnabled = deviceOverridesData?.camera?.camera_index?.enabled ?? false;
        if (!promptEnabled && !forceIndexEnabled)
        {
            webcamDropdown.value = 1;
            return true;
        }

        if (forceIndexEnabled)
        {
            int forcedIndex = deviceOverridesData.camera.camera_index.index;
            int cameraCount = optionCount - 1;
            if (forcedIndex >= 0 && forcedIndex < cameraCount)
            {
                webcamDropdown.value = forcedIndex + 1;
                return true;
            }

            Debug.LogWarning($"Forced camera index {forcedIndex} is out of range. Available cameras: {cameraCount}.");
            if (promptEnabled)
            {
                if (selectionPopup != null)
                {
                    selectionPopup.SetActive(true);
                }
            }
            else
            {
                webcamDropdown.value = 1;
            }
            return true;
        }

        if (promptEnabled)
        {
            if (selectionPopup != null)
            {
                selectionPopup.SetActive(true);
            }
        }
        else
        {
            webcamDropdown.value = 1;

        }
        return true;
    }

    /// <summary>
    /// Changes the filter values with their respected values.
    /// </summary>
    private void InitializeFilters()
    {
        _filterPoint = new OneEuroFilter(60, 1.0f, 0.0f, 1.0f);
        _filterPoint.Beta = 1.0f;
        _filterPoint.MinCutoff = 1.0f;
        _filterPoint.DCutOff = 1.0f;

        _filterHeadPos = new OneEuroFilter(60, 1.0f, 0.0f, 1.0f);
        _filterHeadPos.Beta = 1.0f;
        _filterHeadPos.MinCutoff = 1.0f;
        _filterHeadPos.DCutOff = 1.0f;

        _filterHeadRot = new OneEuroFilter(60, 1.0f, 0.0f, 1.0f);
        _filterHeadRot.Beta = 1.0f;
        _filterHeadRot.MinCutoff = 1.0f;
        _filterHeadRot.DCutOff = 1.0f;

        _filterGazeOriginLeftPos = new OneEuroFilter(60, 1.0f, 0.0f, 1.0f);
        _filterGazeOriginLeftPos.Beta = 1.0f;
        _filterGazeOriginLeftPos.MinCutoff = 1.0f;
        _filterGazeOriginLeftPos.DCutOff = 1.0f;

        _filterGazeOriginRightPos = new OneEuroFilter(60, 1.0f, 0.0f, 1.0f);
        _filterGazeOriginRightPos.Beta = 1.0f;
        _filterGazeOriginRightPos.MinCutoff = 1.0f;
        _filterGazeOriginRightPos.DCutOff = 1.0f;
    }

    /// <summary>
    /// Initial connecting function. Sets the license for and checks for pre-existing display model data on connected device. 
    /// Also sets the noise and filter data.
    /// </summary>
    /// <returns></returns>
    private bool ConnectToTracker()
    {
        _streamEngineContext = null;

        if (!TryConnectToTracker(ref _streamEngineContext, ConnectToStreamEngineDeviceUrl, new Stopwatch()))
        {
            Debug.LogError(
                $@"Failed to connect to tracker {_streamEngineContext}... Don't know how to recover");
            Cleanup();
            return false;
        }

        if (displayAndCameraConfigOverride != null)
        {

            Vector3 topLeft = displayAndCameraConfigOverride.top_left_mm_xyz.ToUnityVector3();
            Vector3 topRight = displayAndCameraConfigOverride.top_right_mm_xyz.ToUnityVector3();
            Vector3 bottomLeft = displayAndCameraConfigOverride.bottom_left_mm_xyz.ToUnityVector3();
            _displaySizeInCM = new Vector2(
                Vector3.Distance(topLeft, topRight) / 10f,
                Vector3.Distance(topLeft, bottomLeft) / 10f
            );
            Debug.Log("ConnectToTracker():  Display size from override in cm: " + _displaySizeInCM);
        }
        else
        {
            _displaySizeInCM = GetDisplaySizeInCMFromDPI();
        }




        
        PushDisplaySettings(_displaySizeInCM);
        Subscribe();
        

        StartCoroutine(ProcessCallbacks());
        _trackerSpecificSmoothingRating = GetTrackerSignalQualityRating(ConnectToStreamEngineDeviceUrl);
        return true;
    }

    /// <summary>
    /// Tries to connect to a device.
    /// </summary>
    /// <param name="streamEngineContext">Reference to where the connected context should be stored</param>
    /// <param name="url">URL of the device to connect to</param>
    /// <param name="stopwatch"></param>
    /// <returns>True if a connection could be made and save it as <see cref="StreamEngineContext"/>,.</returns>
    /// 
    private static bool TryConnectToTracker(ref StreamEngineContext streamEngineContext, string url, Stopwatch stopwatch)
    {

        Debug.Log("TryConnectToTracker()");

        StartStopwatch(stopwatch);

        nint apiContext = IntPtr.Zero;

        if (!TryCreateApiContext(out apiContext))
        {
            return false;
        }

        var license = GetLicense(url);

        if (!CreateDevice(url, apiContext, license, out var deviceContext, out var devicePFContext))
        {
            return false;
        }

        streamEngineContext = new StreamEngineContext(apiContext, deviceContext, url);

        return true;
    }

    private static bool CreateDevice(string url, IntPtr apiContext, string license, out IntPtr deviceContext, out IntPtr devicePFContext)
    {
        Debug.Log("CreateDevice()");
        var error = tobii_error_t.TOBII_ERROR_NO_ERROR;
        devicePFContext = IntPtr.Zero;

        if (license == null)
        {
            error = Interop.tobii_device_create(apiContext, url, Tobii.StreamEngine.Interop.tobii_field_of_use_t.TOBII_FIELD_OF_USE_INTERACTIVE, out deviceContext);
            if (error != tobii_error_t.TOBII_ERROR_NO_ERROR)
            {
                Debug.LogError($@"Failed to create device context {error} url {url}");
                return false;
            }
            return true;
        }

        var licenseValidationResults = new List<tobii_license_validation_result_t>();

        if (url == "RGB")
        {
            TryConnectRGB();
            error = ProcessorInterop.tobii_device_create_with_processor_ex(apiContext, tobii_processor, Tobii.StreamEngine.Interop.tobii_field_of_use_t.TOBII_FIELD_OF_USE_STORE, new[] { license }, licenseValidationResults, out deviceContext);
        }
        else
        {
            error = Tobii.StreamEngine.Interop.tobii_device_create_ex(apiContext, url, Tobii.StreamEngine.Interop.tobii_field_of_use_t.TOBII_FIELD_OF_USE_INTERACTIVE, new[] { license }, licenseValidationResults, out deviceContext);
        }
        if (error != tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            Debug.LogError($@"Failed to create device context using license with error {error} url {url}");
            deviceContext = IntPtr.Zero;
            devicePFContext = IntPtr.Zero;
            return false;
        }

        foreach (var result in licenseValidationResults)
        {
            if (result != tobii_license_validation_result_t.TOBII_LICENSE_VALIDATION_RESULT_OK)
            {
                Debug.LogWarning($@"License result failed with error {result}");
                
                Singleton<StreamEngineDevice>.Instance.tobiiLicenseReader.text_LastError = result.ToString();
            }
        }
        
        return true;
    }

    /// <summary>
    /// Creates the dropdown list for selecting the tracker to connect to, if multiple are found.
    /// </summary>
    /// <param name="listOfDevices">dropdown options with enumarated devices.</param>
    private void FillTrackerDropdownList(List<string> listOfDevices)
    {
        GetDeviceTypesFromSubscriptionSuccesses(out deviceTypes);

        if (listOfDevices.Count > 0 && dropDownList != null)
        {
            dropDownList.ClearOptions();

            for (int i = 0; i < listOfDevices.Count; i++)
            {
                dropDownList.options.Add(new Dropdown.OptionData(listOfDevices[i] + "   - " + deviceTypes[i]));
            }
        }
    }

    /// <summary> Creates the dropdown list for selecting the webcam to be used by nexus. </summary>
    /// 

    private void FillWebcamDopdownList(WebCamDevice[] listOfCamNames)
    {
        if (listOfCamNames.Length > 0 && dropDownWebcamList != null)
        {
            dropDownWebcamList.ClearOptions();

            for (int i = 0; i < listOfCamNames.Length; i++)
            {
                dropDownWebcamList.options.Add(new TMP_Dropdown.OptionData(listOfCamNames[i].name));
            }
        }
    }

    public static bool TryCreateApiContext(out IntPtr apiContext)
    {
        var error = Interop.tobii_api_create(out apiContext, null);

        if (error == tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            return true;
        }

        Debug.LogError($@"Failed to create api context. {error}");

        apiContext = IntPtr.Zero;
        return false;
    }


    public static bool TryGetAvailableTrackers(IntPtr apiContext, out List<string> connectedDevices)
    {
        var error = Interop.tobii_enumerate_local_device_urls(apiContext, out connectedDevices);
        if (error != tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            Debug.LogError($@"Failed to enumerate connected devices. {error}");
            return false;
        }

        for (var i = 0; i < connectedDevices.Count; i++)
        {
            // Simply debug spam.
            Debug.Log(@"Connected device: " + connectedDevices[i]);
        }

        return true;

    }

    private void GetDeviceTypesFromSubscriptionSuccesses(out List<string> deviceTypeStrings)
    {
        deviceTypeStrings = new List<string>();

        for (int i = 0; i < connectedDevices.Count; i++)
        {
            // Probed by its own url: the url to connect to stays as preset (or empty for the best choice).
            string url = connectedDevices[i];
            _streamEngineContext = null;

            if (!TryConnectToTracker(ref _streamEngineContext, url, new Stopwatch()))
            {
                Debug.LogError(
                    $@"Failed to connect to tracker {_streamEngineContext}... Don't know how to recover");
                Cleanup();
                // One type per listed device, so the dropdown and the best choice keep their indices.
                deviceTypeStrings.Add("Unknown");
                continue;
            }

            _gazePointCallback = OnGazePoint;
            bGaze = SubscribeToGazePoint(_streamEngineContext.DeviceContext, _gazePointCallback);
            _gazeDataCallback = OnGazeData;
            SubscribeToGazeData(_streamEngineContext.DeviceContext, _gazeDataCallback);
            _responsiveGazePointCallback = OnResponsiveGazePoint;
            bResponsiveGaze = SubscribeToResponsiveGazePoint(_streamEngineContext.DeviceContext, _responsiveGazePointCallback);
            _headPoseCallback = OnHeadPose;
            bHeadpose = SubscribeToHeadPose(_streamEngineContext.DeviceContext, _headPoseCallback);



            if (bGaze || bResponsiveGaze)
            {
                deviceTypeStrings.Add("Eye Tracker");
                UnsubscribeToGazePoint(_streamEngineContext.DeviceContext);
                _gazePointCallback = null;
            }
            else if (bHeadpose)
            {
                deviceTypeStrings.Add("Horizon");
            }
            else
            {
                deviceTypeStrings.Add("Aware");
                continue;
            }

            UnsubscribeToHeadPose(_streamEngineContext.DeviceContext);
            _headPoseCallback = null;

        }

    }

    private int GetBestProbably()
    {
        //Eye Tracker
        int firstIndex = deviceTypes.IndexOf("Eye Tracker");
        if (firstIndex != -1)
        {
            TrackerType = "Eye Tracker";
            return firstIndex;
        }

        //Horizon
        firstIndex = deviceTypes.IndexOf("Horizon");
        if (firstIndex != -1)
        {
            TrackerType = "Horizon";
            return firstIndex;
        }

        //Aware
        firstIndex = deviceTypes.IndexOf("Aware");
        if (firstIndex != -1)
        {
            TrackerType = "Aware";
            return firstIndex;
        }      

        //RGB
        firstIndex = deviceTypes.IndexOf("RGB");
        if (firstIndex != -1)
        {
            TrackerType = "RGB";
            return firstIndex;
        }

        //0
        return 0;
    }

    /// <summary>
    /// Returns the device name for current connected device.
    /// </summary>
    /// <param name="strDeviceName">string for the device name.</param>
    /// <returns></returns>
    public bool GetTobiiDeviceName(out string strDeviceName)
    {
        if (_strDeviceName != null)
        {
            strDeviceName = _strDeviceName;
            return true;
        }

        tobii_error_t error = Interop.tobii_get_device_name(Device, out strDeviceName);
        if (error != tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            Debug.LogError($@"Failed to get device name. {error}");
            return false;
        }

        //Rename RGBBETA1023 to SENSE
        if (strDeviceName == "RGBBETA1023")
        {
            strDeviceName = "SENSE";
        }

        _strDeviceName = strDeviceName;

        return true;
    }

    public tobii_device_info_t GetDeviceInfo()
    {
        tobii_device_info_t info = new tobii_device_info_t();

        var error = Interop.tobii_get_device_info(Device, ref info);
        if (error != tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            Debug.LogError($@"Failed to get device info. {error}");
            return info;
        }

        return info;
    }

    /// <summary>
    /// This function is called from UI when an another tracker is selected from the dropdown list and replaces the old device object.
    /// </summary>
    /// <param name="i">tracker url that we want to connect to.</param>
    public void OnTrackerSelected(int i)
    {
        Unsubscribe();
        ConnectToStreamEngineDeviceUrl = connectedDevices[i];
        TrackerType = deviceTypes[i];
        _streamEngineContext = null;
        ConnectToTracker();
    }

    public void OnWebcamSelected(int i)
    {
        Singleton<StreamEngineDevice>.Instance.GetComponent<MediaCaptureClientScript>().OnDropdownCameraValueChanged(i);
        if (i == 0) return;

        _mediaType = Singleton<StreamEngineDevice>.Instance.GetComponent<MediaCaptureClientScript>().SetHighestMediaType();

        if (_mediaType == Tobii.MediaCaptureClientLib.mcclient_media_types.mcclient_media_type_video_1280x720_25f)
        {
            ShowWarningPopup("Unsupported Camera!", "Camera should be capable of providing at least 720p 30fps.");
            dropDownWebcamList.value = 0;
            return;
        }

        SelectWebcamPopup.SetActive(false);
        ConnectToTracker();
    }

    public void OnWebcamSelectedOk()
    {
        Singleton<StreamEngineDevice>.Instance.GetComponent<MediaCaptureClientScript>().OnDropdownCameraValueChanged(dropDownWebcamList.value);
        if (dropDownWebcamList.value == 0) return;

        _mediaType = Singleton<StreamEngineDevice>.Instance.GetComponent<MediaCaptureClientScript>().SetHighestMediaType();

        if (_mediaType == Tobii.MediaCaptureClientLib.mcclient_media_types.mcclient_media_type_video_1280x720_25f)
        {
            ShowWarningPopup("Unsupported Camera!", "Camera should be capable of providing at least 720p 30fps.");
            dropDownWebcamList.value = 0;
            return;
        }

        SelectWebcamPopup.SetActive(false);
        ConnectToTracker();
    }


    /// <summary>
    /// Applies the filter settings and computes the filtered gaze point, head pose and gaze origin.
    /// </summary>
    private void LateUpdate()
    {
        // apply the filter
        _filterHeadPos.Beta = Beta;
        _filterHeadPos.MinCutoff = MinCutoff;
        _filterHeadPos.DCutOff = DCutOff;
        _filterHeadRot.Beta = Beta;
        _filterHeadRot.MinCutoff = MinCutoff;
        _filterHeadRot.DCutOff = DCutOff;
        _filterGazeOriginLeftPos.Beta = Beta;
        _filterGazeOriginLeftPos.MinCutoff = MinCutoff;
        _filterGazeOriginLeftPos.DCutOff = DCutOff;
        _filterGazeOriginRightPos.Beta = Beta;
        _filterGazeOriginRightPos.MinCutoff = MinCutoff;
        _filterGazeOriginRightPos.DCutOff = DCutOff;

        _filteredGazePoint = new Tobii_GazePoint
        {
            Timestamp = _tobiiGazePoint.Timestamp,
            IsValid = _tobiiGazePoint.IsValid,
            Point = _filterPoint.Step(_tobiiGazePoint.Point, _tobiiGazePoint.Timestamp / 1000000.0)
        };

        _filteredHeadPose = new Tobii_HeadPose
        {
            Timestamp = _tobiiHeadPose.Timestamp,
            IsValid = _tobiiHeadPose.IsValid,
            Position = _filterHeadPos.Step(_tobiiHeadPose.Position, _tobiiHeadPose.Timestamp / 1000000.0),
            Rotation = _filterHeadRot.Step(_tobiiHeadPose.Rotation, _tobiiHeadPose.Timestamp / 1000000.0)
        };

        _filteredGazeOrigin = new Tobii_GazeOrigin
        {
            Timestamp = _tobiiGazeOrigin.Timestamp,
            Left = _filterGazeOriginLeftPos.Step(_tobiiGazeOrigin.Left, _tobiiGazeOrigin.Timestamp / 1000000.0),
            Right = _filterGazeOriginRightPos.Step(_tobiiGazeOrigin.Right, _tobiiGazeOrigin.Timestamp / 1000000.0),
            LeftValid = _tobiiGazeOrigin.LeftValid,
            RightValid = _tobiiGazeOrigin.RightValid
        };
    }

    /// <summary>
    /// Worker thread method that handles image data processing for the webcam.
    /// 
    /// Attempts to get from the frame queue, and processes the frame via process frame function from PFSDK.
    /// </summary>
    private void worker()
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            try
            {
                Tobii.StreamEngine.tobii_image_frame_t item = frameQueue.Take(cancellationToken);
                Tobii.StreamEngine.WithProcessorInterop.tobii_process_frame(_streamEngineContext.DeviceContext, item);
                frameProcessdCounter++;
            }
            catch (OperationCanceledException)
            {
                Debug.Log("Exiting worker thread.");
                break;
            }
            catch (Exception ex)
            {
                Debug.LogError($"Exception in worker thread: {ex.Message}");
            }
        }
    }


    /// <summary>
    /// Primary function that process the webcam image frame.
    /// 
    /// Queues the next frame for processing by the processFrameThread. Also checks the frame for the expected aspect ratio.
    /// Lastly, it updates the greyscale image data if the scene is Signals or Design Guide, implementing a ~35FPS limiter.
    /// </summary>
    /// <param name="frame">tobii image frame object</param>
    public void ProcessMediaCaptureFrame(Tobii.StreamEngine.tobii_image_frame_t frame, Tobii.MediaCaptureClientLib.mcclient_frame_format_type formatType)
    {
        //limit queue to reasonable amount
        if (frameQueue.Count > 5) frameQueue.Take();
        frameQueue.Add(frame);
        webcamFrameArrivalCounter++;

        // Make sure the frame size is set correctly. Minor mismatches are to be expected due to rounding errors and unclarities of how at least Creative computes diagonal FOV.
        
        float IMAGE_FRAME_SIZE_TOLERANCE = 0.01f;
        float frameAspectRatio = (float)frame.width / (float)frame.height;

        if (Math.Abs(expectedNexusCameraAspectRatio - frameAspectRatio) > IMAGE_FRAME_SIZE_TOLERANCE)
        {
            Debug.LogWarning($"Aspect ratio mismatch: expected {expectedNexusCameraAspectRatio:F2}, got {frameAspectRatio:F2} for frame size {frame.width}x{frame.height}");
            Debug.LogWarning("Perhaps default or override (" + displayAndCameraConfigOverrideFileName + ") Nexus camera aspect ratio value is not set correctly?");
        }

        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Signals" ||
        UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Design Guide")
        {
            timeSinceLastCall += Time.deltaTime;

            if (timeSinceLastCall >= (1.0f / 35.0f))  // ~35fps
            {
                UpdateGreyscaleTexture(frame, formatType);
                timeSinceLastCall = 0f;
            }
        }
    }

    /// <summary>
    /// Updates the provided greyscale image from the tobii frame data. The behaviour depends on the frame format type.
    /// </summary>
    /// <param name="frame">Tobii image frame object</param>
    private void UpdateGreyscaleTexture(Tobii.StreamEngine.tobii_image_frame_t frame, Tobii.MediaCaptureClientLib.mcclient_frame_format_type format)
    {
        //To RGB24
        byte[] greyscaleData = new byte[frame.width * frame.height * 3];

        if (!doneOnce)
        {
            Debug.Log("Frame format: " + format.ToString());
            doneOnce = true;
        }

        if (greyscaleTexture == null || greyscaleTexture.width != frame.width || greyscaleTexture.height != frame.height)
        {
            greyscaleTexture = new Texture2D(frame.width, frame.height, TextureFormat.RGB24, false);
        }

        switch (format)
        {
            case Tobii.MediaCaptureClientLib.mcclient_frame_format_type.MF_D16:
            {
                int pixelCount = frame.width * frame.height;
                byte[] rawData = new byte[pixelCount];
                Marshal.Copy(frame.data, rawData, 0, pixelCount);

                for (int i = 0; i < pixelCount; i++)
                {
                    byte value = rawData[i]; // we just take first byte of the 2 byte number
                    greyscaleData[i * 3] = value;
                    greyscaleData[i * 3 + 1] = value;
                    greyscaleData[i * 3 + 2] = value;
                }
                break;
            }

            case Tobii.MediaCaptureClientLib.mcclient_frame_format_type.MF_NV12:
            {
                int size = (frame.width * frame.height) * 3 / 2;
                byte[] rawData = new byte[size];
                Marshal.Copy(frame.data, rawData, 0, size);

                for (int i = 0; i < (frame.width * frame.height); i++)
                {
                    byte value = rawData[i]; // we just take first byte of YUV420 plane
                    greyscaleData[i * 3] = value;
                    greyscaleData[i * 3 + 1] = value;
                    greyscaleData[i * 3 + 2] = value;
                }
                break;
            }

            case Tobii.MediaCaptureClientLib.mcclient_frame_format_type.MF_YUY2:
            {
                int size = (frame.width * frame.height) * 2;
                byte[] rawData = new byte[size];
                Marshal.Copy(frame.data, rawData, 0, size);
                for (int i = 0; i < (frame.width * frame.height); i++)
                {
                    byte value = rawData[i * 2]; // we just take first byte of the 2 byte pair
                    greyscaleData[i * 3] = value;
                    greyscaleData[i * 3 + 1] = value;
                    greyscaleData[i * 3 + 2] = value;

                }
                break;
            }

            case Tobii.MediaCaptureClientLib.mcclient_frame_format_type.MF_H264RAW:
            {
                int size = (frame.width * frame.height) * 2;
                byte[] rawData = new byte[size];
                Marshal.Copy(frame.data, rawData, 0, size);

                for (int i = 0; i < (frame.width * frame.height); i += 2)
                {
                    byte value = rawData[i * 2]; // we just take first byte of the 2 byte pair
                    greyscaleData[i * 3] = value;
                    greyscaleData[i * 3 + 1] = value;
                    greyscaleData[i * 3 + 2] = value;
                }
                break;
            }

            case Tobii.MediaCaptureClientLib.mcclient_frame_format_type.MF_I420:
            {
                int size = (frame.width * frame.height) * 3 / 2;
                byte[] rawData = new byte[size];
                Marshal.Copy(frame.data, rawData, 0, size);

                for (int i = 0; i < (frame.width * frame.height); i++) // we just take first byte of YUV420 plane
                {
                    byte value = rawData[i];
                    greyscaleData[i * 3] = value;
                    greyscaleData[i * 3 + 1] = value;
                    greyscaleData[i * 3 + 2] = value;

                }
                break;
            }

            default:
            throw new ArgumentException("Unsupported frame format");
        }

        greyscaleTexture.LoadRawTextureData(greyscaleData);
        greyscaleTexture.Apply();
        _webCamMaterial.mainTexture = greyscaleTexture;
        webCamTexture = greyscaleTexture;

        if (webCamImage != null)
            webCamImage.material = _webCamMaterial;

        OnNexusGreyscaleImage.Invoke(greyscaleTexture);
    }
    private void UpdateNV12GreyscaleTexture(Tobii.StreamEngine.tobii_image_frame_t frame)
    {
        int size = (frame.width * frame.height) * 3 / 2; // NV12 size
        byte[] rawData = new byte[size];
        Marshal.Copy(frame.data, rawData, 0, size);
        byte[] greyscaleData = new byte[frame.width * frame.height * 3];

        for (int i = 0; i < (frame.width * frame.height); i++)
        {
            byte value = rawData[i]; // we just take first byte of YUV420 plane
            greyscaleData[i * 3] = value;
            greyscaleData[i * 3 + 1] = value;
            greyscaleData[i * 3 + 2] = value;
        }

        greyscaleTexture.LoadRawTextureData(greyscaleData);
        greyscaleTexture.Apply();
        camMaterial.mainTexture = greyscaleTexture;
    }
    /// <summary>
    /// Will process the possible tobii callbacks on a device.
    /// </summary>
    /// <returns></returns>
    private IEnumerator ProcessCallbacks()
    {
#pragma warning disable CS0219
        var elapsedTime = Time.unscaledDeltaTime;
#pragma warning restore CS0219
        timer += 0.0000001f;

        while (true)
        {
            var error = Interop.tobii_device_process_callbacks(_streamEngineContext.DeviceContext);
            if (error != tobii_error_t.TOBII_ERROR_NO_ERROR)
            {
                Debug.LogWarning($@"{_streamEngineContext.Url} Device callback returned {error}");
                if (error == tobii_error_t.TOBII_ERROR_CONNECTION_FAILED)
                {
                    yield return ReconnectToDevice(_streamEngineContext.DeviceContext);
                }
            }

            elapsedTime += Time.unscaledDeltaTime;
            if (elapsedTime > TimeSyncInterval)
            {
                elapsedTime = 0;
                error = Interop.tobii_update_timesync(_streamEngineContext.DeviceContext);
                if (error != tobii_error_t.TOBII_ERROR_NO_ERROR)
                {
                    Debug.LogWarning(
                        $@"{_streamEngineContext.Url} Failed to update time sync {error}");
                }
                else
                {
                    Debug.Log($@"{_streamEngineContext.Url} Time synced");
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// This function will connect to the RGB, set the appropriate comfiguratin file and do the necessary settings for it.
    /// </summary>
    /// <returns>Returns if it has connected successfully.</returns>
    private static bool TryConnectRGB()
    {
        Debug.Log("TryConnectRGB()");
        const string identifier = "pdk_config_NEXUS";

        var configOperation = Resources.Load<TextAsset>(identifier);

        if (configOperation != null)
        {
            _ =
                Encoding.UTF8.GetString(configOperation
                    .bytes); // with configuration file could be used for fov setting
        }
        else
        {
            Debug.LogError($@"Failed to load the text asset: {identifier}");
            return false;
        }

        TobiiProcessor.Interop.tobii_camera_parameters_t tcpt = new TobiiProcessor.Interop.tobii_camera_parameters_t();

        tcpt.fov = Instance.expectedNexusCameraFov;

        Vector2 parts = AspectRatioSplitter.SplitAspectRatio(Instance.expectedNexusCameraAspectRatio);
        tcpt.w_aspect_ratio = parts.x;
        tcpt.h_aspect_ratio = parts.y;

        var CustomLogDelegate = new TobiiProcessor.Interop.tobii_processor_log_t
        {
            log_func = static (context, level, text) =>
            {
                if (StreamEngineDevice.ExtractedNexusId == null)
                {
                    int startIndex = text.IndexOf("version: ") + "version: ".Length;
                    if (startIndex >= "version: ".Length)
                    {
                        int endIndex = text.IndexOf(",", startIndex);
                        if (endIndex > startIndex)
                        {
                            StreamEngineDevice.ExtractedNexusId = text.Substring(startIndex, endIndex - startIndex);
                            StatisticsRecorder.Record("processor.platform.runtime.version", StreamEngineDevice.ExtractedNexusId);
                        }
                    }
                }

                Debug.Log("[Processor] " + level.ToString().Split('_').Last() + " " + text);
            }
        };

        Debug.Log("Creating processor with tcpt.w_aspect_ratio: " + tcpt.w_aspect_ratio + ", tcpt.h_aspect_ratio: " + tcpt.h_aspect_ratio + ", FOV: " + tcpt.fov);

        tobii_processor = TobiiProcessor.Interop.tobii_processor_create(CustomLogDelegate, "", null, tcpt);

        if (tobii_processor == IntPtr.Zero)
        {
            Debug.LogError("Failed to create processor");
            Instance.NoTobiiSensorConnectedPopup.SetActive(true);
            return false;
        }

        return true;
    }

    private bool ArePixelsDifferent(Color32[] pixels1, Color32[] pixels2)
    {
        if (pixels1.Length != pixels2.Length)
        {
            return true;
        }

        int dissimilarPixelsCount = 0;
        int threshold = 1; // Tolerance level

        for (int i = 0; i < pixels1.Length; i += pixels1.Length / 100)
        {
            // Check if colors are same 
            if (pixels1[i].r != pixels2[i].r ||
                pixels1[i].g != pixels2[i].g ||
                pixels1[i].b != pixels2[i].b ||
                pixels1[i].a != pixels2[i].a)
            {
                dissimilarPixelsCount++;

                if (dissimilarPixelsCount > threshold)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Ensures that the webcam capture is working correctly when in PFSDK environment.
    /// </summary>
    public void OnNewSceneLoaded()
    {
        if (ConnectToStreamEngineDeviceUrl == "RGB" && webcamTexture != null)
        {
            if (webcamTexture.isPlaying)
            {
                webcamTexture.Stop();
            }

            webcamTexture.Play();
        }
    }

    [Serializable]
    public struct serializable_tobii_display_area_t
    {
        public Vector3 top_left_mm_xyz;
        public Vector3 top_right_mm_xyz;
        public Vector3 bottom_left_mm_xyz;
    }

    /// <summary>
    /// Splits an aspect ratio into its width and height parts.
    /// </summary>
    public static class AspectRatioSplitter
    {
        public static Vector2 SplitAspectRatio(float aspectRatio)
        {
            if (Mathf.Approximately(aspectRatio, 16f / 9f))
            {
                return new Vector2(16f, 9f);
            }
            if (Mathf.Approximately(aspectRatio, 4f / 3f))
            {
                return new Vector2(4f, 3f);
            }
            if (Mathf.Approximately(aspectRatio, 21f / 9f))
            {
                return new Vector2(21f, 9f);
            }
            if (Mathf.Approximately(aspectRatio, 5f / 4f))
            {
                return new Vector2(5f, 4f);
            }
            if (Mathf.Approximately(aspectRatio, 3f / 2f))
            {
                return new Vector2(3f, 2f);
            }

            int denominator = 100;
            int numerator = Mathf.RoundToInt(aspectRatio * denominator);
            int divisor = GCD(numerator, denominator);
            return new Vector2(numerator / divisor, denominator / divisor);
        }

        private static int GCD(int first, int second)
        {
            while (second != 0)
            {
                int remainderHolder = second;
                second = first % second;
                first = remainderHolder;
            }
            return first;
        }
    }

    #region Reconnect

    private IEnumerator ReconnectToDevice(IntPtr device)
    {
        _isReconnecting = true;
        yield return new WaitForSecondsRealtime(0.25f);
        Debug.Log("Reconnecting...");
        while (_isReconnecting)
        {
            if (Interop.tobii_device_reconnect(device) == tobii_error_t.TOBII_ERROR_NO_ERROR)
            {
                _isReconnecting = false;
            }

            yield return new WaitForSeconds(0.25f);
        }

        Debug.Log("Reconnected");
    }

    #endregion

    #region Callbacks

    private void OnUserPresence(tobii_user_presence_status_t status, long timestamp_us, IntPtr user_data)
    {
        Debug.Log("OnUserPresence(): " + status);
        
    }

    private void OnPresence(ref tobii_presence_t status, IntPtr user_data)
    {
        Debug.Log("OnPresence(): " + status);
        
    }

    private void OnEyePositionNormalized(ref tobii_eye_position_normalized_t eye_position, IntPtr user_data)
    {
        Debug.Log("OnEyePositionNormalized(): " + eye_position);
        _tobiiEyePositionNormalized = new Tobii_EyePosition
        {
            Timestamp = eye_position.timestamp_us,
            LeftValid = eye_position.left_validity == tobii_validity_t.TOBII_VALIDITY_VALID,
            RightValid = eye_position.right_validity == tobii_validity_t.TOBII_VALIDITY_VALID,
            Left = new Vector3(eye_position.left.x, eye_position.left.y, eye_position.left.z),
            Right = new Vector3(eye_position.right.x, eye_position.right.y, eye_position.right.z)
        };

        OnTobiiEyePosition.Invoke(_tobiiEyePositionNormalized);

        if (ConnectToStreamEngineDeviceUrl == "RGB" && (NexusHeadposeHack))
        {
            // set the head pose from the eye positions
            Vector3 pos = new Vector3(
                (eye_position.left.x + eye_position.right.x) / 2f,
                (eye_position.left.y + eye_position.right.y) / 2f,
                (eye_position.left.z + eye_position.right.z) / 2f);
            _tobiiHeadPose = new Tobii_HeadPose
            {
                Timestamp = eye_position.timestamp_us,
                IsValid = eye_position.left_validity == tobii_validity_t.TOBII_VALIDITY_VALID && eye_position.right_validity == tobii_validity_t.TOBII_VALIDITY_VALID,
                Position = pos,
                Rotation = new Vector3(0, 0, 0)
            };
            OnTobiiHeadPose.Invoke(HeadPose);
        }
    }


    /// <summary>
    /// The private int value that shows how big part of the smoothening effect is removed.
    /// </summary>
    /// <param name="percentile">Value between 0 and 100 which tells how heavy we want our noise removal.</param>
    public void SetPercentileNoise(float percentile, float increaseWithDistanceFromCenter)
    {
        _percentileNoise = percentile;
        _increaseWithDistanceFromCenter = increaseWithDistanceFromCenter;
    }

    /// <summary>
    /// Interim 
    /// </summary>
    /// <param name="percentile"></param>
    public void SetPercentileNoise(float percentile)
    {
        _percentileNoise = percentile;
    }

    /// <summary>
    /// Adds the local one-point calibration offset to the gaze point.
    /// </summary>
    /// <param name="gp">Gaze point in normalized user coordinates.</param>
    public void removeOnePointCalibrationOffset(ref Tobii_GazePoint gp)
    {
        gp.Point = gp.Point + _localOnePointCalibrationOffset;
    }

    /// <summary>
    /// Gaze point callback, that is called by SDK and sends the data to PFSDK.
    /// </summary>
    /// <param name="gaze_point">Tobii_GazePoint C++ struct. </param>
    /// <param name="user_data">Data that the user wants to send along with the callback. </param>
    private void OnGazePoint(ref tobii_gaze_point_t gaze_point, IntPtr user_data)
    {
        _tobiiGazePoint = SetTobiiGazePoint(ref gaze_point);
    }

    private void OnGazeData(ref tobii_gaze_data_t gaze_data, IntPtr user_data)
    {
        // Setting tobiiGazeData
        _tobiiGazeData = SetTobiiGazeData(ref gaze_data);
    }

    private void OnGaze(ref tobii_gaze_point_t gaze_point, nint userData)
    {
        if (ExternalTimeManager.Instance != null)
        {
            ExternalTimeManager.Instance.ReceiveExternalTimestamp(gaze_point.timestamp_us);
        }

        // Setting _tobiiGazePoint along with externalTime
        _tobiiGazePoint = SetTobiiGazePoint(ref gaze_point);
    }

    /// <summary>
    /// Primary Image that is called by SDK and sends data to PFSDK
    /// </summary>
    /// <param name="primary_camera_image">Reference to the Primary camera image</param>
    /// <param name="userData">Data that the user wants to send along with the callback.</param>
    private void OnPrimaryCameraImageCallback(ref tobii_primary_camera_image_t primary_camera_image, IntPtr userData)
    {
        OnTobiiPrimaryCameraImage.Invoke(primary_camera_image);
    }

    private void OnEyeOpennessCallback(ref tobii_absolute_eye_openness_t eye_openness, IntPtr userData)
    {
        OnTobiiEyeOpenness.Invoke(eye_openness);
    }

    private void OnUserPositionGuide(ref tobii_user_position_guide_t user_position_guide, IntPtr user_data)
    {
        OnTobiiUserPositionGuide.Invoke(user_position_guide);
    }

    /// <summary>
    /// Fill all the default information that is needed for the Tobii_GazePoint struct.
    /// </summary>
    /// <param name="gaze_point">Tobii_GazePoint C++ struct. </param>
    /// <returns></returns>
    private Tobii_GazePoint SetTobiiGazePoint(ref tobii_gaze_point_t gaze_point)
    {
        if (UseMouseSubstitute)
        {
            _normalizedGazePoint = new Vector2(Input.mousePosition.x / Screen.width, -Input.mousePosition.y / Screen.height + 1);
        }
        else
        {
            _normalizedGazePoint = new Vector2(gaze_point.position.x, gaze_point.position.y);
            // Conversion also done when exporting data in Export.cs
        }
        perlinX += 15.33f;
        perlinY += 15.6671f;
        _noise.x = (Mathf.PerlinNoise(perlinX, 0) - 0.5f) * Mathf.Pow(_percentileNoise, 10) / Mathf.Pow(99, 10);
        _noise.y = (Mathf.PerlinNoise(0, perlinY) - 0.5f) * Mathf.Pow(_percentileNoise, 10) / Mathf.Pow(99, 10);

        Tobii_GazePoint convertedGazePoint = new Tobii_GazePoint
        {
            Timestamp = gaze_point.timestamp_us,
            IsValid = gaze_point.validity == tobii_validity_t.TOBII_VALIDITY_VALID, // returns a bool
            Point = ViewBoundsProvider.ConvertedPoint(_normalizedGazePoint) // returns a Vector3
        };
        _tobiiGazePoints.Add(convertedGazePoint);
        _tobiiGazePoints.RemoveAll(gp => convertedGazePoint.Timestamp - gp.Timestamp > RecordingTime * 1000000);

        OnTobiiGazePoint.Invoke(convertedGazePoint);

        return convertedGazePoint;
    }

    private Tobii_GazeData SetTobiiGazeData(ref tobii_gaze_data_t gaze_data)
    {
        if (UseMouseSubstitute)
        {
            _normalizedGazePoint = new Vector2(Input.mousePosition.x / Screen.width, -Input.mousePosition.y / Screen.height + 1);
        }
        else
        {
            if (gaze_data.left.eye_position_validity == tobii_validity_t.TOBII_VALIDITY_VALID
                && gaze_data.right.eye_position_validity == tobii_validity_t.TOBII_VALIDITY_VALID)
            {
                _normalizedGazePoint = new Vector2((gaze_data.left.gaze_point_on_display_normalized_xy.x + gaze_data.right.gaze_point_on_display_normalized_xy.x) / 2, (gaze_data.left.gaze_point_on_display_normalized_xy.y + gaze_data.right.gaze_point_on_display_normalized_xy.y) / 2);
            }

            else if (gaze_data.left.eye_position_validity == tobii_validity_t.TOBII_VALIDITY_VALID && gaze_data.right.eye_position_validity != tobii_validity_t.TOBII_VALIDITY_VALID)
            {
                _normalizedGazePoint = new Vector2(gaze_data.left.gaze_point_on_display_normalized_xy.x, gaze_data.left.gaze_point_on_display_normalized_xy.y);
            }

            else if (gaze_data.left.eye_position_validity != tobii_validity_t.TOBII_VALIDITY_VALID && gaze_data.right.eye_position_validity == tobii_validity_t.TOBII_VALIDITY_VALID)
            {
                _normalizedGazePoint = new Vector2(gaze_data.right.gaze_point_on_display_normalized_xy.x, gaze_data.right.gaze_point_on_display_normalized_xy.y);
            }

        }

        Tobii_GazeData convertedGazeData = new Tobii_GazeData
        {
            tobii_Gaze_Data_T = gaze_data,
            Timestamp = gaze_data.timestamp_system_us,
            IsValid = gaze_data.left.eye_position_validity == tobii_validity_t.TOBII_VALIDITY_VALID || gaze_data.right.eye_position_validity == tobii_validity_t.TOBII_VALIDITY_VALID,
            Point = ViewBoundsProvider.ConvertedPoint(_normalizedGazePoint)
        };


        OnTobiiGazeData.Invoke(convertedGazeData);

        return convertedGazeData;
    }

    /// <summary>
    /// Gaze point callback, that is called by SDK and sends the data to PFSDK.
    /// </summary>
    /// <param name="gaze_point">tobii_responsive_gaze_point_t C++ struct. </param>
    /// <param name="user_data">Data that the user wants to send along with the callback. </param>
    private void OnResponsiveGazePoint(ref tobii_responsive_gaze_point_t gaze_point, IntPtr user_data)
    {
        if (UseMouseSubstitute)
        {
            _normalizedGazePoint = new Vector2(Input.mousePosition.x / Screen.width, -Input.mousePosition.y / Screen.height + 1);
        }
        else
        {
            _normalizedGazePoint = new Vector2(gaze_point.position.x, gaze_point.position.y);
        }
        perlinX += 15.33f;
        perlinY += 15.6671f;
        _noise.x = (Mathf.PerlinNoise(perlinX, 0) - 0.5f) * Mathf.Pow(_percentileNoise, 10) / Mathf.Pow(99, 10);
        _noise.y = (Mathf.PerlinNoise(0, perlinY) - 0.5f) * Mathf.Pow(_percentileNoise, 10) / Mathf.Pow(99, 10);

        _tobiiResponsiveGazePoint = new Tobii_GazePoint
        {
            Timestamp = gaze_point.timestamp_us,
            IsValid = gaze_point.validity == tobii_validity_t.TOBII_VALIDITY_VALID, // returns a bool
            Point = ViewBoundsProvider.ConvertedPoint(_normalizedGazePoint - _localOnePointCalibrationOffset + _noise) // returns a Vector3,
        };

        OnTobiiResponsiveGazePoint.Invoke(_tobiiResponsiveGazePoint);
    }

    private void OnHeadPose(ref tobii_head_pose_t head_pose, IntPtr user_data)
    {
        _tobiiHeadPose = new Tobii_HeadPose
        {
            Timestamp = head_pose.timestamp_us,
            IsValid =
                head_pose.position_validity == tobii_validity_t.TOBII_VALIDITY_VALID &&
                head_pose.rotation_x_validity == tobii_validity_t.TOBII_VALIDITY_VALID &&
                head_pose.rotation_y_validity == tobii_validity_t.TOBII_VALIDITY_VALID &&
                head_pose.rotation_z_validity == tobii_validity_t.TOBII_VALIDITY_VALID,
            Position = new Vector3(head_pose.position_xyz.x, head_pose.position_xyz.y, head_pose.position_xyz.z),
            Rotation = new Vector3(head_pose.rotation_xyz.x, head_pose.rotation_xyz.y, head_pose.rotation_xyz.z)
        };


        if (ConnectToStreamEngineDeviceUrl == "RGB")
        {
            // head pose position is ok but the rotation is not
            _tobiiHeadPose.Rotation.x = _tobiiHeadPose.Rotation.x * Mathf.Rad2Deg;
            _tobiiHeadPose.Rotation.y = -_tobiiHeadPose.Rotation.y * Mathf.Rad2Deg;
            _tobiiHeadPose.Rotation.z = -_tobiiHeadPose.Rotation.z * Mathf.Rad2Deg;

            // Keep rotation angles to 180.0 degrees
            if (_tobiiHeadPose.Rotation.y > 90.0f)
                _tobiiHeadPose.Rotation.y -= 180.0f;
            else if (_tobiiHeadPose.Rotation.y < -90.0f)
                _tobiiHeadPose.Rotation.y += 180.0f;
        }

        if (_tobiiHeadPose.IsValid || GetAppName() == "Tobii Nexus Config") // Never return away for Nexus config.
        {
            UserStatus = tobii_user_presence_status_t.TOBII_USER_PRESENCE_STATUS_PRESENT;
            PresenceStatus = new tobii_presence_t
            {
                timestamp_us = head_pose.timestamp_us,
                status = tobii_presence_status_t.TOBII_PRESENCE_STATUS_PRESENT
            };
        }
        else
        {
            UserStatus = tobii_user_presence_status_t.TOBII_USER_PRESENCE_STATUS_AWAY;
            PresenceStatus = new tobii_presence_t
            {
                timestamp_us = head_pose.timestamp_us,
                status = tobii_presence_status_t.TOBII_PRESENCE_STATUS_AWAY
            };
        }
        OnTobiiHeadPose.Invoke(_tobiiHeadPose);
    }

    private void OnGazeOrigin(ref tobii_gaze_origin_t gaze_origin, IntPtr user_data)
    {
        _tobiiGazeOrigin = new Tobii_GazeOrigin
        {
            Timestamp = gaze_origin.timestamp_us,
            LeftValid = gaze_origin.left_validity == tobii_validity_t.TOBII_VALIDITY_VALID,
            RightValid = gaze_origin.right_validity == tobii_validity_t.TOBII_VALIDITY_VALID,
            Left = new Vector3(gaze_origin.left.x, gaze_origin.left.y, gaze_origin.left.z),
            Right = new Vector3(gaze_origin.right.x, gaze_origin.right.y, gaze_origin.right.z)
        };

        OnTobiiGazeOrigin.Invoke(_tobiiGazeOrigin);
        
        if (ConnectToStreamEngineDeviceUrl == "RGB" && (NexusHeadposeHack))
        {
            // set the head pose from the eye positions
            Vector3 pos = new Vector3(
                (gaze_origin.left.x + gaze_origin.right.x) / 2f,
                (gaze_origin.left.y + gaze_origin.right.y) / 2f,
                (gaze_origin.left.z + gaze_origin.right.z) / 2f);
            _tobiiHeadPose = new Tobii_HeadPose
            {
                Timestamp = gaze_origin.timestamp_us,
                IsValid = gaze_origin.left_validity == tobii_validity_t.TOBII_VALIDITY_VALID && gaze_origin.right_validity == tobii_validity_t.TOBII_VALIDITY_VALID,
                Position = pos,
                Rotation = new Vector3(0, 0, 0)
            };
            OnTobiiHeadPose.Invoke(HeadPose);
        }
    }

    #endregion
    public void OnlyCalibrate()
    {
        Singleton<SceneHandler>.Instance.ChangeSceneByName("Gaze Calibrate");
    }

    #region Subscribe and Unsubscribe

    /// <summary>
    /// Tracker initial licensing.
    /// </summary>
    /// <param name="url">Device URL.</param>
    /// <returns>License for the device using URL provided. RGB-hardware and other hardware has different licenses.</returns> 
    private static string GetLicense(string url)
    {
        var appName = GetAppName();
        
        usedLicenseFile = appName switch
        {
            "Tobii UI Design Guide" => url == "RGB" ? NexusTobiiUIDesignGuideLicenseFile : ET5TobiiUIDesignGuideLicenseFile,
            "Tobii Nexus Config" => url == "RGB" ? TobiiNexusConfigLicenseFile : TobiiET5ConfigLicenseFile,
            _ => url == "RGB" ? NexusLicenseFile : ET5LicenseFile,
        };

        var textAsset = Resources.Load<TextAsset>(usedLicenseFile);
        var byteLicense = textAsset != null ? textAsset.bytes : null;

        Singleton<StreamEngineDevice>.Instance.tobiiLicenseReader = new TobiiLicenseManagement.TobiiLicenseReader(usedLicenseFile);

        return byteLicense == null ? null : Encoding.Unicode.GetString(byteLicense);
    }

    /// <summary> Subscribtion using callbacks</summary>
    /// <summary>Tracker data handling. It will return:
    /// GazePoint,
    /// Timestamp
    /// Validity
    /// /// </summary>
    /// 
    public void Subscribe()
    {
        _gazePointCallback = OnGazePoint; //We don't want to send GazePoints out from StreamEngine to Unity GazePoint-function if we are using RGB.
        _gazeCallback = OnGaze;
        if (ConnectToStreamEngineDeviceUrl == "RGB")
        {
            bGaze = SubscribeToRGBGaze(_streamEngineContext.DeviceContext, _gazeCallback);
        }
        else
        {
            bGaze = SubscribeToGazePoint(_streamEngineContext.DeviceContext, _gazePointCallback);
        }

        _gazeDataCallback = OnGazeData;
        bGazeData = SubscribeToGazeData(_streamEngineContext.DeviceContext, _gazeDataCallback);

        _responsiveGazePointCallback = OnResponsiveGazePoint;
        bResponsiveGaze = SubscribeToResponsiveGazePoint(_streamEngineContext.DeviceContext, _responsiveGazePointCallback);

        _headPoseCallback = OnHeadPose;
        bHeadpose = SubscribeToHeadPose(_streamEngineContext.DeviceContext, _headPoseCallback);

        _gazeOriginCallback = OnGazeOrigin;
        SubscribeToGazeOrigin(_streamEngineContext.DeviceContext, _gazeOriginCallback);

        _userPresenceCallback = OnUserPresence;
        SubscribeToUserPresence(_streamEngineContext.DeviceContext, _userPresenceCallback);

        _presenceCallback = OnPresence;
        SubscribeToPresence(_streamEngineContext.DeviceContext, _presenceCallback);

        _eyePositionNormalizedCallback = OnEyePositionNormalized;
        SubscribeToEyePositionNormalized(_streamEngineContext.DeviceContext, _eyePositionNormalizedCallback);

        _primaryCameraImageCallback = OnPrimaryCameraImageCallback;
        SubscribeToPrimaryCameraImage(_streamEngineContext.DeviceContext, _primaryCameraImageCallback, default);

        _eyeOpennessCallback = OnEyeOpennessCallback;
        if (SubscribeToEyeOpenness(_streamEngineContext.DeviceContext, _eyeOpennessCallback))
        {
            IsEyeOpennessSupported = true;
        }

        _userPositionGuideCallback = OnUserPositionGuide;
        if (SubscribeToUserPositionGuide(_streamEngineContext.DeviceContext, _userPositionGuideCallback))
        {
            IsUserPositionGuideSupported = true;
        }

        if (NoTobiiSensorSignalsSupported != null)
        {
            bool noData = !bGaze && !bHeadpose;
            NoTobiiSensorSignalsSupported.SetActive(noData);
        }
    }

    public void Unsubscribe()
    {
        UnsubscribeToGaze(_streamEngineContext.DeviceContext);
        UnsubscribeToPresence(_streamEngineContext.DeviceContext);
        _userPresenceCallback = null;

        UnsubscribeToGazePoint(_streamEngineContext.DeviceContext);
        _gazePointCallback = null;

        UnsubscribeToResponsiveGazePoint(_streamEngineContext.DeviceContext);
        _responsiveGazePointCallback = null;

        UnsubscribeToHeadPose(_streamEngineContext.DeviceContext);
        _headPoseCallback = null;

        UnsubscribeToGazeOrigin(_streamEngineContext.DeviceContext);
        _gazeOriginCallback = null;

        UnsubscribeToPrimaryCameraImage(_streamEngineContext.DeviceContext);
        _primaryCameraImageCallback = null;

        UnsubscribeToEyeOpenness(_streamEngineContext.DeviceContext);
        _eyeOpennessCallback = null;

        UnSubscribeToUserPositionGuide(_streamEngineContext.DeviceContext, _userPositionGuideCallback);
        _userPositionGuideCallback = null;
    }


    /// <summary>
    /// Subscribe to the user position guide stream of the tracker/device.
    /// </summary>
    /// <param name="device">Pointer to the device context to use.</param>
    /// <param name="callback">The callback. E.g. <see cref="OnUserPositionGuide"/></param>
    private static bool SubscribeToUserPositionGuide(IntPtr device, tobii_user_position_guide_callback_t callback)
    {
        var error = Interop.tobii_user_position_guide_subscribe(device, callback, IntPtr.Zero);
        if (error == tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            return true;
        }

        Debug.Log("Failed to subscribe to user position guide stream. " + error);
        return false;
    }

    /// <summary>
    /// Subscribe for user presence for the tracker/device (uses The Aware algorithms)
    /// </summary>
    /// <param name="device">Pointer to the device context to use.</param>
    /// <param name="callback">The callback. E.g. <see cref="OnUserPresence"/></param>
    /// <returns>True if the subscribe succeeded.</returns>
    private static bool SubscribeToUserPresence(IntPtr device, tobii_user_presence_callback_t callback)
    {
        var error = Interop.tobii_user_presence_subscribe(device, callback, IntPtr.Zero);
        if (error == tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            return true;
        }

        Debug.Log("Failed to subscribe to presence stream. " + error);
        return false;
    }

    /// <summary>
    /// Subscribe for presence for the tracker/device. The presence stream is not available, so this always reports failure.
    /// </summary>
    /// <param name="device">Pointer to the device context to use.</param>
    /// <param name="callback">The callback. E.g. <see cref="OnPresence"/></param>
    /// <returns>Always false.</returns>
    private static bool SubscribeToPresence(IntPtr device, tobii_presence_callback_t callback)
    {
        Debug.Log("Failed to subscribe to presence stream. ");
        return false;
    }

    /// <summary>
    /// Subscribe to the RGB Gaze stream of the tracker/device.
    /// </summary>
    /// <param name="device">Pointer to the device context to use.</param>
    /// <param name="callback">The callback. E.g. <see cref="GazePoint"/></param>
    /// <returns>True if the subscribe succeeded.</returns>
    private static bool SubscribeToRGBGaze(IntPtr device, tobii_gaze_callback_t callback)
    {
        var error = Interop.tobii_gaze_subscribe(device, callback, IntPtr.Zero);
        if (error == tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            return true;
        }

        Debug.Log("Failed to subscribe to RGB gaze stream. " + error);
        return false;
    }

    /// <summary>
    /// Subscribe to the gaze point stream of the tracker/device.
    /// </summary>
    /// <param name="device">Pointer to the device context to use.</param>
    /// <param name="callback">The callback. E.g. <see cref="GazePoint"/></param>
    /// <returns>True if the subscribe succeeded.</returns>
    private static bool SubscribeToGazePoint(IntPtr device, tobii_gaze_point_callback_t callback)
    {
        var error = Interop.tobii_gaze_point_subscribe(device, callback, IntPtr.Zero);
        if (error == tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            return true;
        }

        Debug.Log("Failed to subscribe to gaze point stream." + error);
        return false;
    }

    private static bool SubscribeToGazeData(IntPtr device, tobii_gaze_data_callback_t callback)
    {
        var error = Interop.tobii_gaze_data_subscribe(device, callback, IntPtr.Zero);
        if (error == tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            StreamEngineDevice.bSubscribedToGazeData = true;
            return true;
        }

        Debug.Log("Failed to subscribe to gaze data stream." + error);
        return false;
    }

    /// <summary>
    /// Subscribe to the responsive gaze point stream of the tracker/device.
    /// </summary>
    /// <param name="device">Pointer to the device context to use.</param>
    /// <param name="callback">The callback. E.g. <see cref="GazePoint"/></param>
    /// <returns>True if the subscribe succeeded.</returns>
    private static bool SubscribeToResponsiveGazePoint(IntPtr device,
        tobii_responsive_gaze_point_callback_t callback)
    {
        var error = Interop.tobii_responsive_gaze_point_subscribe(device, callback, IntPtr.Zero);
        if (error == tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            return true;
        }

        Debug.Log("Failed to subscribe to responsive gaze stream." + error);
        return false;
    }

    /// <summary>
    /// Subscribe to the head pose stream of the tracker/device.
    /// </summary>
    /// <param name="device">Pointer to the device context to use.</param>
    /// <param name="callback">The callback. E.g. <see cref="GazePoint"/></param>
    /// <returns>True if the subscribe succeeded.</returns>
    private static bool SubscribeToHeadPose(IntPtr device, tobii_head_pose_callback_t callback)
    {
        var error = Interop.tobii_head_pose_subscribe(device, callback, IntPtr.Zero);
        if (error == tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            return true;
        }

        Debug.Log("Failed to subscribe to head pose stream." + error);
        return false;
    }

    /// <summary>
    /// Subscribe to the gaze origin stream of the tracker/device.
    /// </summary>
    /// <param name="device">Pointer to the device context to use.</param>
    /// <param name="callback">The callback. E.g. <see cref="GazePoint"/></param>
    /// <returns>True if the subscribe succeeded.</returns>
    private static bool SubscribeToGazeOrigin(IntPtr device, tobii_gaze_origin_callback_t callback)
    {
        var error = Interop.tobii_gaze_origin_subscribe(device, callback, IntPtr.Zero);
        if (error == tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            return true;
        }

        Debug.Log("Failed to subscribe to gaze origin stream." + error);
        return false;
    }

    /// <summary>
    /// Subscribe to the eye position normalized stream of the tracker/device.
    /// </summary>
    /// <param name="device">Pointer to the device context to use.</param>
    /// <param name="callback">The callback. E.g. <see cref="GazePoint"/></param>
    /// <returns>True if the subscribe succeeded.</returns>
    private static bool SubscribeToEyePositionNormalized(IntPtr device,
        tobii_eye_position_normalized_callback_t callback)
    {
        var error = Interop.tobii_eye_position_normalized_subscribe(device, callback, IntPtr.Zero);
        if (error == tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            return true;
        }

        Debug.Log("Failed to subscribe to eye position normalized stream." + error);
        return false;
    }

    /// <summary>
    /// Subscribe to the PrimaryCameraImage stream of the device.
    /// </summary>
    /// <param name="device">Pointer to the device context to use.</param>
    /// <param name="callback">The callback. E.g. <see cref="OnPrimaryCameraImageCallback"/></param>
    /// <returns>True if the subscribe succeeded.</returns>
    public static bool SubscribeToPrimaryCameraImage(IntPtr device, tobii_primary_camera_image_callback_t callback, IntPtr userdata)
    {
        var error = Tobii.StreamEngine.PartnerInterop.tobii_primary_camera_image_subscribe(device, callback, userdata);
        if (error == tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            return true;
        }

        Debug.Log("Failed to subscribe to eye position normalized stream." + error);
        return false;
    }

    public static bool PrimaryCameraImageUnSubscribe(IntPtr device)
    {
        var error = Tobii.StreamEngine.PartnerInterop.tobii_primary_camera_image_unsubscribe(device);
        if (error == tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            return true;
        }

        return false;
    }

    public static bool SubscribeToEyeOpenness(IntPtr device, tobii_absolut_eye_openness_callback_t callback)
    {
        var error = Tobii.StreamEngine.PartnerInterop.tobii_absolute_eye_openness_subscribe(device, callback, IntPtr.Zero);
        if (error == tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Unsubscribe from the user position guide stream of the tracker/device.
    /// </summary>
    /// <param name="device">Pointer to the device context to use.</param>
    /// <returns>True if the unsubscribe succeeded.</returns>
    private static bool UnSubscribeToUserPositionGuide(IntPtr device, tobii_user_position_guide_callback_t callback)
    {
        var error = Interop.tobii_user_position_guide_unsubscribe(device);
        if (error == tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            return true;
        }

        Debug.Log("Failed to unsubscribe to user position guide stream. " + error);
        return false;
    }
    /// <summary>
    /// Unsubscribe from the eye position normalized stream of the tracker/device.
    /// </summary>
    /// <param name="device">Pointer to the device context to use.</param>
    /// <returns>True if the unsubscribe succeeded.</returns>
    private static bool UnsubscribeToEyePositionNormalized(IntPtr device)
    {
        var error = Interop.tobii_eye_position_normalized_unsubscribe(device);
        if (error == tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Unsubscribe from the rgb gaze stream of the tracker/device.
    /// </summary>
    /// <param name="device">Pointer to the device context to use.</param>
    /// <returns>True if the unsubscribe succeeded.</returns>
    private static bool UnsubscribeToGaze(IntPtr device)
    {

        var error = Interop.tobii_gaze_unsubscribe(device);
        if (error == tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Unsubscribe from the presence stream of the tracker/device.
    /// </summary>
    /// <param name="device">Pointer to the device context to use.</param>
    /// <returns>True if the unsubscribe succeeded.</returns>
    private static bool UnsubscribeToPresence(IntPtr device)
    {
        var error = Interop.tobii_user_presence_unsubscribe(device);
        if (error == tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Unsubscribe from the gaze point stream of the tracker/device.
    /// </summary>
    /// <param name="device">Pointer to the device context to use.</param>
    /// <returns>True if the unsubscribe succeeded.</returns>
    private static bool UnsubscribeToGazePoint(IntPtr device)
    {
        var error = Interop.tobii_gaze_point_unsubscribe(device);
        if (error == tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            return true;
        }

        return false;
    }

    private static bool UnsubscribeToResponsiveGazePoint(IntPtr device)
    {
        var error = Interop.tobii_responsive_gaze_point_unsubscribe(device);
        if (error == tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            return true;
        }

        return false;
    }

    private static bool UnsubsribeToGazeData(IntPtr device)
    {
        var error = Interop.tobii_gaze_data_unsubscribe(device);
        if (error == tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// Unsubscribe to the gaze origin stream of the tracker/device.
    /// </summary>
    /// <param name="deviceContext">Pointer to the device context to use.</param>
    /// <returns>True if the unsubscribe succeeded.</returns>
    private static bool UnsubscribeToGazeOrigin(IntPtr deviceContext)
    {
        var error = Interop.tobii_gaze_origin_unsubscribe(deviceContext);
        if (error == tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Unsubscribe from the head pose stream of the tracker/device.
    /// </summary>
    /// <param name="deviceContext">Pointer to the device context to use.</param>
    /// <returns>True if the unsubscribe succeeded.</returns>
    private static bool UnsubscribeToHeadPose(IntPtr deviceContext)
    {
        var error = Interop.tobii_head_pose_unsubscribe(deviceContext);
        if (error == tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Unsubscribe from the PrimaryCameraImage stream of the tracker/device. Not performed; always returns false.
    /// </summary>
    /// <param name="deviceContext">Pointer to the device context to use.</param>
    /// <returns>Always false.</returns>
    private static bool UnsubscribeToPrimaryCameraImage(IntPtr deviceContext)
    {
        return false;
    }
    private static bool UnsubscribeToEyeOpenness(IntPtr deviceContext)
    {
        var error = Tobii.StreamEngine.PartnerInterop.tobii_absolute_eye_openness_unsubscribe(deviceContext);
        if (error == tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            return true;
        }

        return false;
    }
    #endregion

    #region Destroy/Shutdown

    /// <summary>
    /// Destroys an API context.
    /// </summary>
    /// <param name="apiContext">Reference to the IntPtr to destroy.</param>
    /// <returns>True if the context was destroyed.</returns>
    public static bool DestroyApiContext(IntPtr apiContext)
    {
        var error = Interop.tobii_api_destroy(apiContext);
        if (error == tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            return true;
        }

        Debug.LogError($@"Failed to destroy api context. {error}");
        return false;
    }

    public string GetCurrentDeviceType()
    {
        return TrackerType;
    }
    /// <summary>
    /// Destroys a device context.
    /// </summary>
    /// <param name="device">Reference to the <see cref="IntPtr"/> to destroy.</param>
    /// <returns>True if the context was destroyed.</returns>
    public static bool DestroyDeviceContext(IntPtr device)
    {
        var error = Interop.tobii_device_destroy(device);
        if (error == tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            return true;
        }

        Debug.LogError($@"Failed to destroy device context. {error}");
        return false;
    }

    /// <summary>
    /// Stops the stopwatch.
    /// </summary>
    /// <param name="stopwatch"></param>
    /// <returns></returns>
    private static long StopStopwatch(Stopwatch stopwatch)
    {
        stopwatch.Stop();
        return stopwatch.ElapsedMilliseconds;
    }

    /// <summary>
    /// Starts the stopwatch
    /// </summary>
    /// <param name="stopwatch"></param>
    private static void StartStopwatch(Stopwatch stopwatch)
    {
        stopwatch.Reset();
        stopwatch.Start();
    }

    #endregion

    /// <summary>
    /// Set the 1-point offset from last performed local! calibration.
    /// </summary>
    /// <param name="pt">offset in .</param>
    public void SetOnePointCalibrationOffset(Vector2 pt)
    {
        if (Vector2.Distance(_normalizedGazePoint, pt) < 0.4f)
        {
            _localOnePointCalibrationOffset = _normalizedGazePoint - pt;
            return;
        }

        Debug.Log("One point local calibration failed.");
    }

    /// <summary>
    /// Clear the current 1-point correction offset.
    /// </summary>
    public void ClearOnePointCalibrationOffset()
    {
        _localOnePointCalibrationOffset = new Vector2(0.0f, 0.0f);
    }


    /// <summary>
    /// Calculates the signal rating of the tracker.
    /// </summary>
    /// <returns>Multiplied value for the smoothing factor.</returns>
    private float GetTrackerSignalQualityRating(string url)
    {
        string trackerName = url.Substring(url.LastIndexOf("/") + 1);

        if (trackerName.StartsWith("IS50F"))
        {
            return 0.0f;
        }
        else if (trackerName.StartsWith("IS508"))
        {
            return 0.8f;
        }
        else
        {
            return 0.0f;
        }
    }

    /// <summary>
    /// Get the display area (screen size) in meters.
    /// </summary>
    /// <returns>Display width and height in meters.</returns>
    public Vector2 GetDisplayAreaInMeters()
    {
        tobii_display_area_t displayArea = new tobii_display_area_t();

        var error = Interop.tobii_get_display_area(this._streamEngineContext.DeviceContext, out displayArea);
        if (error != tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            Debug.Log("Error: " + error + " :Interop.tobii_get_display_area(streamEngineDevice.Device, out displayArea) ");
            return new Vector2();
        }

        Debug.Log(string.Format("GetDisplayAreaInMeters: Display area: top left {0}, top right {1}, bottom left {2} ",
            TobiiVector3AsUnityVector3(displayArea.top_left_mm_xyz),
            TobiiVector3AsUnityVector3(displayArea.top_right_mm_xyz),
            TobiiVector3AsUnityVector3(displayArea.bottom_left_mm_xyz)));

        Vector2 result = new Vector2()
        {
            x = (float)Math.Sqrt(Math.Pow(displayArea.top_right_mm_xyz.x - displayArea.top_left_mm_xyz.x, 2) +
                                Math.Pow(displayArea.top_right_mm_xyz.y - displayArea.top_left_mm_xyz.y, 2) +
                                Math.Pow(displayArea.top_right_mm_xyz.z - displayArea.top_left_mm_xyz.z, 2)),
            y = (float)Math.Sqrt(Math.Pow(displayArea.top_left_mm_xyz.x - displayArea.bottom_left_mm_xyz.x, 2) +
                                Math.Pow(displayArea.top_left_mm_xyz.y - displayArea.bottom_left_mm_xyz.y, 2) +
                                Math.Pow(displayArea.top_left_mm_xyz.z - displayArea.bottom_left_mm_xyz.z, 2))
        } / 1000;

        return result;
    }
    private Vector3 TobiiVector3AsUnityVector3(TobiiVector3 tv3)
    {
        return new Vector3(tv3.x, tv3.y, tv3.z);
    }

    /// <summary>
    /// Gets the world scale in both x and y corrected using the current display area.
    /// </summary>
    /// <param name="distanceInMeters">Distance in meters that the object scale should be conserved in.</param>
    /// <param name="cam">The camera that is scaling towards the distance.</param>
    /// <param name="sizeInCM">How wide in centimeters the object should be at above distance.</param>
    /// <returns>Calculated world scale to use.</returns>
    public float GetWorldScaleFromCM(float distanceInMeters, Camera cam, float sizeInCM)
    {
        if (displayAreaInMeters.x == 0 && displayAreaInMeters.y == 0)
        {
            displayAreaInMeters = DisplaySizeInCM / 100;
        }

        float screenWidthM = displayAreaInMeters.x;

        if (screenWidthM < 0.1f)
        {
            screenWidthM = (Display.displays[cam.targetDisplay].renderingWidth / (Screen.dpi / 2.54f) / 100);
        }

        float screenWidthCM = screenWidthM * 100;

        //calculate how wide the number in cm should be
        float sizeInPixels = Display.displays[cam.targetDisplay].renderingWidth / screenWidthCM * sizeInCM;
        Vector3 startPosition = cam.ScreenToWorldPoint(new Vector3(0, 0, distanceInMeters));
        Vector3 endPosition = cam.ScreenToWorldPoint(new Vector3(sizeInPixels, 0, distanceInMeters));
        return Vector3.Distance(startPosition, endPosition);
    }

    /// <summary>
    /// Set the IPD for nexus. Called when we adjust the position sliders. Not supported; always returns false.
    /// </summary>
    /// <param name="ipd_mm"></param>
    public bool SetIPDValue(float ipd_mm)
    {
        return false;
    }



    /// <summary>
    /// Converts millimeters to meters.
    /// </summary>
    /// <param name="vMm"> Distance in millimeters.</param>
    private static Vector3 MmToMeters(Vector3 vMm)
    {
        return vMm / 1000f;
    }


    /// <summary>
    /// Set the display settings that tell the tracker where the screen is and how big it's 
    /// </summary>
    /// <param name="screenAreaInCm">Screen size in centimeters</param>
    public void PushDisplaySettings(Vector2 screenAreaInCm)
    {
        _displaySizeInCM = screenAreaInCm;

        Vector3 topLeft = new Vector3();
        Vector3 topRight = new Vector3();
        Vector3 bottomLeft = new Vector3();

        if (displayAndCameraConfigOverride != null) {
            topLeft = displayAndCameraConfigOverride.top_left_mm_xyz.ToUnityVector3();
            topRight = displayAndCameraConfigOverride.top_right_mm_xyz.ToUnityVector3();
            bottomLeft = displayAndCameraConfigOverride.bottom_left_mm_xyz.ToUnityVector3();
            _displaySizeInCM = new Vector2(
                Vector3.Distance(topLeft, topRight) / 10f,
                Vector3.Distance(topLeft, bottomLeft) / 10f
            );
            Debug.Log($"Display settings from DisplayAndCameraConfigOverride JSON (precedence 3): TL:{topLeft} TR:{topRight} BL:{bottomLeft} SizeCM:{_displaySizeInCM}");
        }
        
        if (deviceOverridesData != null && deviceOverridesData.display_corners.enabled)
        {
            topLeft = MmToMeters(new Vector3(deviceOverridesData.display_corners.top_left.x_mm, deviceOverridesData.display_corners.top_left.y_mm, deviceOverridesData.display_corners.top_left.z_mm));
            topRight = MmToMeters(new Vector3(deviceOverridesData.display_corners.top_right.x_mm, deviceOverridesData.display_corners.top_right.y_mm, deviceOverridesData.display_corners.top_right.z_mm));
            bottomLeft = MmToMeters(new Vector3(deviceOverridesData.display_corners.bottom_left.x_mm, deviceOverridesData.display_corners.bottom_left.y_mm, deviceOverridesData.display_corners.bottom_left.z_mm));
            _displaySizeInCM = new Vector2(Vector3.Distance(topLeft, topRight) * 100, Vector3.Distance(topLeft, bottomLeft) * 100);
            Debug.Log("Display settings from DeviceOverrides.JSON: " + topLeft + " " + topRight + " " + bottomLeft);
        }
        else
        {
            if (deviceOverridesData != null && deviceOverridesData.display.enabled)
            {
                screenAreaInCm = new Vector2(deviceOverridesData.display.width_mm / 10f, deviceOverridesData.display.height_mm / 10f);
                _displaySizeInCM = screenAreaInCm;
                Debug.Log($"Display size override from DeviceOverrides.json (precedence 2): {screenAreaInCm}");
            }

            //for et5 calculate the position based on the mounting and sensor
            if (ConnectToStreamEngineDeviceUrl != "RGB")
            {
                GameObject tempRoot = new GameObject("TempModel");
                GameObject trackerOrigin = new GameObject("Tracker");
                trackerOrigin.transform.parent = tempRoot.transform;
                trackerOrigin.transform.localPosition = GetExternalPositionTransformInMetersFromBottomOfScreen();
                GameObject sensorOrigin = new GameObject("Sensor");
                sensorOrigin.transform.parent = trackerOrigin.transform;
                Transform sensorOriginTransform = GetSensorOriginTransformInMetersFromTrackerOrigin();
                sensorOrigin.transform.localPosition = sensorOriginTransform.localPosition;
                sensorOrigin.transform.localRotation = sensorOriginTransform.localRotation;

                GameObject tl = new GameObject("TopLeft");
                tl.transform.parent = tempRoot.transform;
                tl.transform.localPosition = new Vector3(screenAreaInCm.x / 100 / 2f, screenAreaInCm.y / 100, 0f);

                GameObject tr = new GameObject("TopRight");
                tr.transform.parent = tempRoot.transform;
                tr.transform.localPosition = new Vector3(-screenAreaInCm.x / 100 / 2f, screenAreaInCm.y / 100, 0f);

                GameObject bl = new GameObject("BottomLeft");
                bl.transform.parent = tempRoot.transform;
                bl.transform.localPosition = new Vector3(screenAreaInCm.x / 100f / 2f, 0f, 0f);

                tl.transform.parent = sensorOrigin.transform;
                tr.transform.parent = sensorOrigin.transform;
                bl.transform.parent = sensorOrigin.transform;

                topLeft = tl.transform.localPosition;
                topRight = tr.transform.localPosition;
                bottomLeft = bl.transform.localPosition;

                Destroy(tempRoot);
            }

            //for nexus use the cam and screen dims
            else
            {

                topLeft = new Vector3(screenAreaInCm.x / 100f / 2f, -0.005f, 0f);
                topRight = new Vector3(-screenAreaInCm.x / 100f / 2f, -0.005f, 0f);
                bottomLeft = new Vector3(screenAreaInCm.x / 100f / 2f, -(screenAreaInCm.y / 100f), 0);

                PlayerPrefs.SetFloat("DisplaySetup_topLeftX", topLeft.x);
                PlayerPrefs.SetFloat("DisplaySetup_topLeftY", topLeft.y);
                PlayerPrefs.SetFloat("DisplaySetup_topLeftZ", topLeft.z);
                PlayerPrefs.SetFloat("DisplaySetup_topRightX", topRight.x);
                PlayerPrefs.SetFloat("DisplaySetup_topRightY", topRight.y);
                PlayerPrefs.SetFloat("DisplaySetup_topRightZ", topRight.z);
                PlayerPrefs.SetFloat("DisplaySetup_bottomLeftX", bottomLeft.x);
                PlayerPrefs.SetFloat("DisplaySetup_bottomLeftY", bottomLeft.y);
                PlayerPrefs.SetFloat("DisplaySetup_bottomLeftZ", bottomLeft.z);
                PlayerPrefs.Save();
                Debug.Log("Display settings (in meters) saved to PlayerPrefs: " +
                  topLeft + " " + topRight + " " + bottomLeft);
            }


        }

        Tobii.ReferenceBool result = new Tobii.ReferenceBool(false);
        ApplyDisplaySettings(result, topLeft, topRight, bottomLeft);
    }

    public Vector2 GetDisplaySizeInCMFromDPI()
    {
        DisplayDimensions displayDimensions = new DisplayDimensions();
        Vector2 displaySizeInCm = displayDimensions.GetDisplaySizeInCm();

        if (displaySizeInCm != Vector2.zero)
        {
            Debug.Log("Manufacturer's declared display dimensions: " + displaySizeInCm);
            return displaySizeInCm;
        }

        StatisticsRecorder.Record("manufacturer.provided.display.dimensions", displaySizeInCm.ToString());

        // DPI can be 0 in some environments...
        float d = Screen.dpi;
        if (d == 0)
        {
            d = 96;
        }
        Resolution[] res = Screen.resolutions;
        float dpiCorrectedH = res[res.Length - 1].width / d;
        float dpiCorrectedV = res[res.Length - 1].height / d;

        Vector2 dpibasedDisplaySize = new Vector2(dpiCorrectedH * 2.54f, dpiCorrectedV * 2.54f);
        Vector2 displaysize = dpibasedDisplaySize * 0.82f; // add correction because the diaps are badly reported
        Debug.Log("Estimated display dimensions as deteremined by display resolution and DPI: " + dpibasedDisplaySize + ", adjusting based on experience: " + displaysize);
        return displaysize;
    }

    private Vector2 GetDisplaySizeInCMFromTracker()
    {
        tobii_display_area_t displayArea = new tobii_display_area_t();

        var error = Interop.tobii_get_display_area(this._streamEngineContext.DeviceContext, out displayArea);
        if (error != tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            Debug.Log("Error: " + error + " :Interop.tobii_get_display_area(streamEngineDevice.Device, out displayArea) ");
            return new Vector2();
        }

        Debug.Log(string.Format("GetDisplaySizeInCMFromTracker: Display area: top left {0}, top right {1}, bottom left {2} ",
            TobiiVector3AsUnityVector3(displayArea.top_left_mm_xyz),
            TobiiVector3AsUnityVector3(displayArea.top_right_mm_xyz),
            TobiiVector3AsUnityVector3(displayArea.bottom_left_mm_xyz)));

        Vector2 result = new Vector2()
        {
            x = (float)Math.Sqrt(Math.Pow(displayArea.top_right_mm_xyz.x - displayArea.top_left_mm_xyz.x, 2) +
                                Math.Pow(displayArea.top_right_mm_xyz.y - displayArea.top_left_mm_xyz.y, 2) +
                                Math.Pow(displayArea.top_right_mm_xyz.z - displayArea.top_left_mm_xyz.z, 2)),
            y = (float)Math.Sqrt(Math.Pow(displayArea.top_left_mm_xyz.x - displayArea.bottom_left_mm_xyz.x, 2) +
                                Math.Pow(displayArea.top_left_mm_xyz.y - displayArea.bottom_left_mm_xyz.y, 2) +
                                Math.Pow(displayArea.top_left_mm_xyz.z - displayArea.bottom_left_mm_xyz.z, 2))
        } / 10;
        return result;
    }

    private Task<bool> setDisplaySettingTask;

    public void ApplyDisplaySettings(Tobii.ReferenceBool success, Vector3 topleftInMeters, Vector3 toprightInMeters, Vector3 bottomleftInMeters)
    {
        if (setDisplaySettingTask == null || setDisplaySettingTask.IsCompleted)
        {
            Debug.Log(string.Format("Starting ApplyDisplaySettings thread"));

            setDisplaySettingTask = Task.Run(() => SetTrackerDisplaySettings(topleftInMeters, toprightInMeters, bottomleftInMeters));
        }
    }

    public void ApplyDisplaySettingsNative(Tobii.ReferenceBool success, tobii_display_area_t display_area)
    {
        if (setDisplaySettingTask == null || setDisplaySettingTask.IsCompleted)
        {
            Debug.Log(string.Format("Starting ApplyDisplaySettings thread"));

            setDisplaySettingTask = Task.Run(() => SetTrackerDisplaySettingsNative(display_area));
        }
    }

    private Task<bool> SetTrackerDisplaySettings(Vector3 topleftInMeters, Vector3 toprightInMeters, Vector3 bottomleftInMeters)
    {
        tobii_display_area_t display_area = new tobii_display_area_t();

        if (this.Device == IntPtr.Zero)
            return Task.FromResult(true);

        tobii_geometry_mounting_t geometryMounting = new tobii_geometry_mounting_t();

        var error = Interop.tobii_get_geometry_mounting(this.Device, out geometryMounting);
        if (error != tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            Debug.Log(string.Format("Error tobii_get_geometry_mounting: {0}", error));
            return Task.FromResult(false);
        }

        error = Interop.tobii_calculate_display_area_basic(this.Device, DisplaySizeInCM.x / 10f, DisplaySizeInCM.y / 10f, 0.0f, ref geometryMounting, out display_area);
        if (error != tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            Debug.Log(string.Format("Error tobii_calculate_display_area_basic: {0}", error));
            return Task.FromResult(false);
        }

        display_area.top_left_mm_xyz = new TobiiVector3
        {
            x = -topleftInMeters.x * 1000,
            y = topleftInMeters.y * 1000,
            z = topleftInMeters.z * 1000
        };
        display_area.top_right_mm_xyz = new TobiiVector3
        {
            x = -toprightInMeters.x * 1000,
            y = toprightInMeters.y * 1000,
            z = toprightInMeters.z * 1000
        };
        display_area.bottom_left_mm_xyz = new TobiiVector3
        {
            x = -bottomleftInMeters.x * 1000,
            y = bottomleftInMeters.y * 1000,
            z = bottomleftInMeters.z * 1000
        };
        if (displayAndCameraConfigOverride != null) {
            display_area.top_left_mm_xyz = new TobiiVector3
            {
                x = displayAndCameraConfigOverride.top_left_mm_xyz.x,
                y = displayAndCameraConfigOverride.top_left_mm_xyz.y,
                z = displayAndCameraConfigOverride.top_left_mm_xyz.z
            };
            display_area.top_right_mm_xyz = new TobiiVector3
            {
                x = displayAndCameraConfigOverride.top_right_mm_xyz.x,
                y = displayAndCameraConfigOverride.top_right_mm_xyz.y,
                z = displayAndCameraConfigOverride.top_right_mm_xyz.z
            };
            display_area.bottom_left_mm_xyz = new TobiiVector3
            {
                x = displayAndCameraConfigOverride.bottom_left_mm_xyz.x,
                y = displayAndCameraConfigOverride.bottom_left_mm_xyz.y,
                z = displayAndCameraConfigOverride.bottom_left_mm_xyz.z
            };
            Debug.Log("SetTrackerDisplaySettings: USING DISPLAY SETTINGS FROM " + displayAndCameraConfigOverrideFileName);
        }

        Debug.Log(string.Format("SetTrackerDisplaySettings: Setting display area: top left {0}, top right {1}, bottom left {2} ",
            TobiiVector3AsUnityVector3(display_area.top_left_mm_xyz),
            TobiiVector3AsUnityVector3(display_area.top_right_mm_xyz),
            TobiiVector3AsUnityVector3(display_area.bottom_left_mm_xyz)));

        error = Interop.tobii_set_display_area(this.Device, ref display_area);
        if (error != tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            Debug.Log(string.Format("Error tobii_set_display_area: {0}", error));
            return Task.FromResult(false);
        }

        Debug.Log("Display area successfully configured asynchronously!");


        if (Singleton<ConfigurationManager>.Instance.LoadedConfig.DisplaySetupConfiguration.SaveDSDataToJSON)
        {
            SaveDisplaySettingsToJSON(display_area);
        }

        return Task.FromResult(true);
    }

    private Task<bool> SetTrackerDisplaySettingsNative(tobii_display_area_t display_area)
    {
        if (this.Device == IntPtr.Zero)
            return Task.FromResult(true);

        tobii_geometry_mounting_t geometryMounting = new tobii_geometry_mounting_t();

        var error = Interop.tobii_get_geometry_mounting(this.Device, out geometryMounting);
        if (error != tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            Debug.Log(string.Format("Error tobii_get_geometry_mounting: {0}", error));
            return Task.FromResult(false);
        }

        Debug.Log(string.Format("Setting display area: top left {0}, top right {1}, bottom left {2} ",
            TobiiVector3AsUnityVector3(display_area.top_left_mm_xyz),
            TobiiVector3AsUnityVector3(display_area.top_right_mm_xyz),
            TobiiVector3AsUnityVector3(display_area.bottom_left_mm_xyz)));

        error = Interop.tobii_set_display_area(this.Device, ref display_area);
        if (error != tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            Debug.Log(string.Format("Error tobii_set_display_area: {0}", error));
            return Task.FromResult(false);
        }

        Debug.Log("Display area successfully configured asynchronously!");

        return Task.FromResult(true);

    }

    private void SaveDisplaySettingsToJSON(tobii_display_area_t display_area)
    {
        serializable_tobii_display_area_t serializableDisplayArea = new serializable_tobii_display_area_t();

        serializableDisplayArea.top_left_mm_xyz.x = Mathf.RoundToInt(display_area.top_left_mm_xyz.x);
        serializableDisplayArea.top_left_mm_xyz.y = Mathf.RoundToInt(display_area.top_left_mm_xyz.y);
        serializableDisplayArea.top_left_mm_xyz.z = Mathf.RoundToInt(display_area.top_left_mm_xyz.z);
        serializableDisplayArea.bottom_left_mm_xyz.x = Mathf.RoundToInt(display_area.bottom_left_mm_xyz.x);
        serializableDisplayArea.bottom_left_mm_xyz.y = Mathf.RoundToInt(display_area.bottom_left_mm_xyz.y);
        serializableDisplayArea.bottom_left_mm_xyz.z = Mathf.RoundToInt(display_area.bottom_left_mm_xyz.z);
        serializableDisplayArea.top_right_mm_xyz.x = Mathf.RoundToInt(display_area.top_right_mm_xyz.x);
        serializableDisplayArea.top_right_mm_xyz.y = Mathf.RoundToInt(display_area.top_right_mm_xyz.y);
        serializableDisplayArea.top_right_mm_xyz.z = Mathf.RoundToInt(display_area.top_right_mm_xyz.z);

        string ds_json = JsonUtility.ToJson(serializableDisplayArea);

        // Combine Application.streamAssetsPath with the name of the file to serialize
        string jsonFilePath = Application.streamingAssetsPath + "/DisplaySettings.json";
        File.WriteAllText(jsonFilePath, ds_json);

        Debug.Log("Display settings saved to " + jsonFilePath);

    }
    public void SetDisplaySettingsFromJSON(Tobii.ReferenceBool success, string filename)
    {
        Debug.Log("SetDisplaySettingsFromJSON: " + filename);

        if (!File.Exists(filename))
        {
            Debug.Log("Error: File does not exist: " + filename);
            return;
        }

        // Read json from file
        string ds_json = File.ReadAllText(filename);
        if (ds_json == null)
        {
            Debug.Log("Error: json == null" + this);
            return;
        }

        // Parse and deserialize the file to retrieve struct
        serializable_tobii_display_area_t display_settings_json = new serializable_tobii_display_area_t();
        display_settings_json = JsonUtility.FromJson<serializable_tobii_display_area_t>(ds_json);

        // fill in struct
        tobii_display_area_t display_area = new tobii_display_area_t();
        display_area.top_left_mm_xyz = new TobiiVector3
        {
            x = display_settings_json.top_left_mm_xyz.x,
            y = display_settings_json.top_left_mm_xyz.y,
            z = display_settings_json.top_left_mm_xyz.z
        };
        display_area.top_right_mm_xyz = new TobiiVector3
        {
            x = display_settings_json.top_right_mm_xyz.x,
            y = display_settings_json.top_right_mm_xyz.y,
            z = display_settings_json.top_right_mm_xyz.z
        };
        display_area.bottom_left_mm_xyz = new TobiiVector3
        {
            x = display_settings_json.bottom_left_mm_xyz.x,
            y = display_settings_json.bottom_left_mm_xyz.y,
            z = display_settings_json.bottom_left_mm_xyz.z
        };

        ApplyDisplaySettingsNative(success, display_area);
    }

    public void GetTrackerDisplaySettings(out Vector3 topleft, out Vector3 topright, out Vector3 bottomleft)
    {
        if (!IsConnected)
        {
            Debug.Log("Error: this.IsConnected == false" + this);
        }

        tobii_display_area_t display_area = new tobii_display_area_t();

        var error = Interop.tobii_get_display_area(this.Device, out display_area);
        Debug.Log(string.Format("GetTrackerDisplaySettings: Display area: top left {0}, top right {1}, bottom left {2} ",
            TobiiVector3AsUnityVector3(display_area.top_left_mm_xyz),
            TobiiVector3AsUnityVector3(display_area.top_right_mm_xyz),
            TobiiVector3AsUnityVector3(display_area.bottom_left_mm_xyz)));

        topleft = new Vector3(-display_area.top_left_mm_xyz.x, display_area.top_left_mm_xyz.y, display_area.top_left_mm_xyz.z) / 1000;
        topright = new Vector3(-display_area.top_right_mm_xyz.x, display_area.top_right_mm_xyz.y, display_area.top_right_mm_xyz.z) / 1000;
        bottomleft = new Vector3(-display_area.bottom_left_mm_xyz.x, display_area.bottom_left_mm_xyz.y, display_area.bottom_left_mm_xyz.z) / 1000;
    }

    /// <summary>
    /// Return the location in the tracker's coordinate system where the Sensor is (eye tracking camera basically)
    /// </summary>
    /// <returns>Transform with the sensor's position and rotation relative to the tracker origin</returns>
    public Transform GetSensorOriginTransformInMetersFromTrackerOrigin()
    {
        GameObject temp = new GameObject("TrackerGO");

        if (!IsConnected)
        {
            Debug.Log("Error: this.IsConnected == false" + this);
            return temp.transform;
        }

        tobii_geometry_mounting_t geometryMounting = new tobii_geometry_mounting_t();

        var error = Interop.tobii_get_geometry_mounting(this.Device, out geometryMounting);
        if (error != tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            Debug.Log("Error: " + error + " :Interop.tobii_get_geometry_mounting(this.Device, out geometryMounting) ");
            return temp.transform;
        }
        // Not sure for the direction of the numbers in these calculations. probably they are fine.
        temp.transform.localPosition = TobiiVector3AsUnityVector3(geometryMounting.internal_offset_mm_xyz) / 1000;
        temp.transform.localRotation = Quaternion.Euler(-geometryMounting.angle_deg, 0, 0);

        return temp.transform;
    }

    /// <summary>
    /// Return the location where the tracker's coordinate system (X=0, Y=0) is in Unity's coordinate system
    /// </summary>
    /// <returns></returns>
    public Vector3 GetExternalPositionTransformInMetersFromBottomOfScreen()
    {
        if (!IsConnected)
        {
            Debug.Log("Error: this.IsConnected == false" + this);
            return Vector3.zero;
        }

        tobii_geometry_mounting_t geometryMounting = new tobii_geometry_mounting_t();

        var error = Interop.tobii_get_geometry_mounting(this.Device, out geometryMounting);
        if (error != tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            Debug.Log("Error: " + error + " :Interop.tobii_get_geometry_mounting(this.Device, out geometryMounting) ");
            return Vector3.zero;

        }

        Vector3 externalPos = TobiiVector3AsUnityVector3(geometryMounting.external_offset_mm_xyz) / 1000;
        externalPos = new Vector3(externalPos.x, -externalPos.y, externalPos.z);
        return externalPos;
    }

    public static string GetAppName()
    {
        return Application.productName;
    }

    public void ShowWarningPopup(string title, string description)
    {
        if (transform.childCount > 0)
            return;

        GameObject obj = Instantiate(GenericWarningPopupPrefab, this.transform);

        Debug.Log("ShowWarningPopup: " + obj);
        obj.GetComponent<DefaultWarningPopupHandler>().SetText(title, description);
    }

    private void OnApplicationQuit()
    {
        Cleanup();
    }

    public string[] GetDeviceInfoForStatistics()
    {
        tobii_error_t error;

        tobii_device_info_t deviceInfo = new tobii_device_info_t();

        //Get eye tracker info
        error = Interop.tobii_get_device_info(Device, ref deviceInfo);
        if (error == tobii_error_t.TOBII_ERROR_NO_ERROR)
        {
            //Optically create a new object to not reference the local variable
            return new[]{
                    deviceInfo.firmware_version,
                    deviceInfo.generation,
                    deviceInfo.hw_calibration_date,
                    deviceInfo.hw_calibration_version,
                    deviceInfo.integration_id,
                    deviceInfo.integration_type,
                    deviceInfo.lot_id,
                    deviceInfo.model,
                    deviceInfo.runtime_build_version,
                    deviceInfo.serial_number
                };
        }
        else
        {
            Debug.LogError("unable to obtain eye tracking device information, error =" + error.ToString());
            return null;
        }
    }

    private void Cleanup()
    {
        Debug.Log("Cleanup() - StreamEngineDevice.");

        if (_streamEngineContext == null)
        {
            return;
        }

        tobii_error_t error = tobii_error_t.TOBII_ERROR_NO_ERROR;

        Unsubscribe();

        nint deviceContext = _streamEngineContext.DeviceContext;

        if (_streamEngineContext.DeviceContext != IntPtr.Zero)
        {
            //unsubscribe from stream
            Debug.Log("Unsubscribe from gaze.");
            error = Interop.tobii_gaze_unsubscribe(_streamEngineContext.DeviceContext);
            if (error != tobii_error_t.TOBII_ERROR_NO_ERROR)
            {
                Debug.Log($@"Failed to unsubscribe from gaze {error}");
            }

            Debug.Log("Unsubscribe from headpose.");
            error = Interop.tobii_head_pose_unsubscribe(_streamEngineContext.DeviceContext);
            if (error != tobii_error_t.TOBII_ERROR_NO_ERROR)
            {
                Debug.Log($@"Failed to unsubscribe from headpose {error}");
            }

            Debug.Log("tobii_processor_destroy.");
            TobiiProcessor.Interop.tobii_processor_destroy(tobii_processor);

            Debug.Log("tobii_device_destroy.");
            error = Interop.tobii_device_destroy(_streamEngineContext.DeviceContext);
            if (error != tobii_error_t.TOBII_ERROR_NO_ERROR)
            {
                Debug.Log($@"Failed to destroy device context {error}");
            }
        }
    }

    private void OnDestroy()
    {
        cancellationTokenSource.Cancel();
        if (workerThread != null && workerThread.IsAlive)
        {
            workerThread.Join();
        }
    }
}
