/*
 * Drives a live signals view. Once the shared StreamEngineDevice is connected, it routes the
 * webcam image into a UI Image, subscribes to tracker events, and shows or hides the gaze marker
 * from the signals configuration. Gaze origin events feed two real-time charts, one per eye, at
 * most about thirty points a second, and store the eye positions. LateUpdate polls the device's
 * latest head pose, gaze origin and gaze point to move a head cube, two eye markers and a gaze
 * marker. Update refreshes a frame-rate label once a second.
 */
using System.Collections;
using System.Collections.Generic;
using ChartAndGraph;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SignalsSceneHandler : MonoBehaviour
{
    [SerializeField]
    private GraphChart graphChart1;
    [SerializeField]
    private GraphChart graphChart2;
    [SerializeField]
    private Image image;
    [SerializeField]
    private TMP_Text textNexusFPS;
    [SerializeField]
    private Transform leftEye;
    [SerializeField]
    private Transform rightEye;
    [SerializeField]
    private Transform gazePointTransform;
    [SerializeField]
    private Canvas canvas;

    public float gazePointTransformDistance = 10.0f;
    public float rotationSmoothing = 0.1f;

    private double lastTime;
    StreamEngineDevice _device;

    private Vector3 headRot;
    private Vector3 headPos;
    private Vector3 rawXYZ = new Vector3(0f, 0f, 600);
    private Vector3 rawRot = new Vector3(0f, 0f, 0f);
    [SerializeField]
    private Transform headCube;

    private float lastTimestamp = 0;

    private List<long> eventTimestamps = new List<long>();

    private Vector3 lastGoodPos;
    private Vector3 leftEyePos;
    private Vector3 rightEyePos;
    private Vector3 leftEyePosForGraph;
    private Vector3 rightEyePosForGraph;


    private Tobii_GazePoint gazePoint;

    // Start is called before the first frame update
    IEnumerator Start()
    {
        
        _device = StreamEngineDevice.Instance;

        // The coroutine resumes each frame until Instance is assigned and reports a connection;
        // only then are the image, listeners and gaze marker set up.
        yield return new WaitUntil(() => _device != null && _device.IsConnected);

        _device.webCamImage = image;

        _device.OnTobiiGazeOrigin.AddListener(OnGazeOriginEvent);
        _device.OnTobiiGazePoint.AddListener(OnGazeEvent);
        _device.OnTobiiHeadPose.AddListener(OnHeadPoseEvent);

        var signalsConfig = Singleton<ConfigurationManager>.Instance.LoadedConfig.SignalsConfiguration;
        gazePointTransform.gameObject.SetActive(signalsConfig.ShowGazePoint);
    }

    private bool state = true;

    private void Update()
    {
        // GetKey on LeftControl combined with GetKeyDown on A fires once per press of A while
        // Control is held, and it flips both charts together.
        if(Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.A))
        {
            state = !state;
            graphChart1.gameObject.SetActive(state);
            graphChart2.gameObject.SetActive(state);
        }

        var time = Time.time;
        // Runs at most once per second of game time: with lastTimestamp at 3.0, the label
        // refreshes on the first frame where Time.time exceeds 4.0.
        if(lastTimestamp + 1 < time)
        {
            lastTimestamp = time;
            var fps = eventTimestamps.Count;
            eventTimestamps.Clear();

            textNexusFPS.text = _device.FrameRatesString;
        }
    }

    void LateUpdate() {
        var hp = _device.HeadPose;
        var go = _device.GazeOrigin;
        // Only a valid pose moves the head cube; otherwise the cube keeps its last placement. NaN
        // components become 0, so one bad axis does not spoil the whole transform.
        if (hp.IsValid) {
            headPos.x = float.IsNaN(hp.Position.x) ? 0f : hp.Position.x;
            headPos.y = float.IsNaN(hp.Position.y) ? 0f : hp.Position.y;
            headPos.z = float.IsNaN(hp.Position.z) ? 0f : hp.Position.z;
            headRot.x = float.IsNaN(hp.Rotation.x) ? 0f : hp.Rotation.x;
            headRot.y = float.IsNaN(hp.Rotation.y) ? 0f : hp.Rotation.y;
            headRot.z = float.IsNaN(hp.Rotation.z) ? 0f : hp.Rotation.z;
            // Each axis is clamped to ±1600, and z is then shifted by 650, so a head at z 650
            // lands at 0. Dividing by 1000 below scales the result, e.g. x 500 becomes 0.5.
            rawXYZ = new Vector3(Mathf.Clamp(headPos.x, -1600, 1600), Mathf.Clamp(headPos.y, -1600, 1600),
                Mathf.Clamp(headPos.z, -1600, 1600) - 650f);
            rawRot = new Vector3(
                Mathf.Clamp(headRot.x, -360, 360),
                Mathf.Clamp(headRot.y, -360, 360),
                Mathf.Clamp(headRot.z, -360, 360));
            headCube.position = rawXYZ / 1000;
            headCube.eulerAngles = rawRot;
        }
        // The eye markers use positions stored by the latest gaze origin event, divided by 1500. A
        // marker moves only when the device's current gaze origin marks that eye valid.
        if (_device.GazeOrigin.LeftValid) {
            leftEye.transform.position = leftEyePosForGraph / 1500;
        }
        if (_device.GazeOrigin.RightValid) {
            rightEye.transform.position = rightEyePosForGraph / 1500;
        }
        
        // Gaze Point Transform
        if (_device.GazePoint.IsValid) {
            // Screen coordinates are projected to gazePointTransformDistance in front of the main
            // camera. While the gaze point is invalid, lastGoodPos keeps the marker at its
            // previous spot.
            lastGoodPos = Camera.main.ScreenToWorldPoint(new Vector3(_device.GazePoint.ScreenPoint.x, _device.GazePoint.ScreenPoint.y, gazePointTransformDistance));
        }
        gazePointTransform.position = lastGoodPos;
    }

    /// <summary>
    /// Charts the sample first, then stores both eye positions for LateUpdate without checking
    /// validity; the halved copies are updated only for valid eyes.
    /// </summary>
    public void OnGazeOriginEvent(Tobii_GazeOrigin gazeOrigin) {
        AddPointToGraphs(gazeOrigin);

        leftEyePosForGraph = gazeOrigin.Left;
        rightEyePosForGraph = gazeOrigin.Right;
        if (gazeOrigin.LeftValid) {
            leftEyePos = gazeOrigin.Left / 2f;
        }
        if (gazeOrigin.RightValid) {
            rightEyePos = gazeOrigin.Right / 2f;
        }
    }

    private void AddPointToGraphs(Tobii_GazeOrigin gOrigin) {
        // Dividing by 1,000,000 turns a microsecond timestamp into seconds. A point is charted
        // only when more than 1/30 s has passed since the last one: after a point at 0.000 s, a
        // sample at 0.030 s is skipped and one at 0.040 s is charted.
        double time = gOrigin.Timestamp / 1000000.0;

        if (lastTime + 0.033333335f < time) {
            lastTime = time;

            // Each chart receives one eye's origin with its components divided by 10. The
            // categories Yaw, Pitch and Roll hold the y, x and z components respectively.
            graphChart1.DataSource.AddPointToCategoryRealtime("Yaw", time, gOrigin.Left.y / 10.0f, 0.0, -1);
            graphChart1.DataSource.AddPointToCategoryRealtime("Pitch", time, gOrigin.Left.x / 10.0f, 0.0, -1);
            graphChart1.DataSource.AddPointToCategoryRealtime("Roll", time, gOrigin.Left.z / 10.0f, 0.0, -1);

            graphChart2.DataSource.AddPointToCategoryRealtime("Yaw", time, gOrigin.Right.y / 10.0f, 0.0, -1);
            graphChart2.DataSource.AddPointToCategoryRealtime("Pitch", time, gOrigin.Right.x / 10.0f, 0.0, -1);
            graphChart2.DataSource.AddPointToCategoryRealtime("Roll", time, gOrigin.Right.z / 10.0f, 0.0, -1);
        }
    }

    public void OnHeadPoseEvent(Tobii_HeadPose hPose) {
        // Head position and rotation are read in LateUpdate()
    }

    private void AddHeadPosePointToGraphs(Tobii_HeadPose headPose) {
        float time = Time.time;

        if(lastTime + 0.033333335f < time) {
            lastTime = time;

            graphChart1.DataSource.AddPointToCategoryRealtime("Yaw", System.DateTime.Now, headPose.Position.x / 10.0f, 0.0, -1);
            graphChart1.DataSource.AddPointToCategoryRealtime("Pitch", System.DateTime.Now, headPose.Position.y / 10.0f, 0.0, -1);
            graphChart1.DataSource.AddPointToCategoryRealtime("Roll", System.DateTime.Now, headPose.Position.z / 10.0f, 0.0, -1);

            graphChart2.DataSource.AddPointToCategoryRealtime("Yaw", System.DateTime.Now, headPose.Rotation.x / 10.0f, 0.0, -1);
            graphChart2.DataSource.AddPointToCategoryRealtime("Pitch", System.DateTime.Now, headPose.Rotation.y / 10.0f, 0.0, -1);
            graphChart2.DataSource.AddPointToCategoryRealtime("Roll", System.DateTime.Now, headPose.Rotation.z / 10.0f, 0.0, -1);
        }
    }

    public void OnGazeEvent(Tobii_GazePoint gPoint) {
    }

    /// <summary>
    /// Each slider handler writes its value to one named coefficient property on the webcam Image's
    /// material.
    /// </summary>
    public void OnRedSliderChanged(float value) {
        image.material.SetFloat("_RedCoefficient", value);
    }

    public void OnGreenSliderChanged(float value) {
        image.material.SetFloat("_GreenCoefficient", value);
    }

    public void OnBlueSliderChanged(float value) {
        image.material.SetFloat("_BlueCoefficient", value);
    }

    private void OnDestroy()
    {
        if (_device != null)
        {
            _device.OnTobiiGazeOrigin.RemoveListener(OnGazeOriginEvent);
            _device.OnTobiiGazePoint.RemoveListener(OnGazeEvent);
            _device.OnTobiiHeadPose.RemoveListener(OnHeadPoseEvent);
        }
    }
}
