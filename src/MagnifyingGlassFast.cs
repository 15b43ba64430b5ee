using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


// Sample for magnifying glass that responds faster by updating on every gaze point event
public class MagnifyingGlassFast : MonoBehaviour
{
    [SerializeField] private new Camera camera;
    [SerializeField] private Material holeMaterial;
    private StreamEngineDevice _device;

    // FOR DEMO DO NOT EDIT
    public float magnifyingGlassSizeInCM = 14;
    public float magnification = 1.5f;

    Vector3 lastGoodPos;
    Vector2 lastGoodPos2;

    Vector3 currentSphereVelocity = Vector3.zero;
    Vector2 currentRayVelocity = Vector2.zero;
    Vector2 targetPos = Vector2.zero;
    public float smoothing;

    bool isNexus;

    float saveDepth;
    float displayWidthInCentimeters = 38f;

    OneEuroFilter oneEuroFilter;
    public float _minCutoff = 0.01f;
    public float _beta = 0.001f;
    public float _dCutOff = 1.0f;
    public float _delta = 400f;

    public float minCutoff { get { return oneEuroFilter.MinCutoff; } set { oneEuroFilter.MinCutoff = value; } }

    public float beta { get { return oneEuroFilter.Beta; } set { oneEuroFilter.Beta = value; } }

    public float derivateCutoff { get { return oneEuroFilter.DCutOff; } set { oneEuroFilter.DCutOff = value; } }

    List<Vector2> gazePoints = new List<Vector2>();

    Vector3 vel = Vector3.zero;
    Vector2 newPos = Vector2.zero;

    bool toggleMagnification = false;
    IEnumerator Start()
    {
        if (camera == null)
        {
            camera = Camera.main;
        }
        _device = StreamEngineDevice.Instance;
        yield return new WaitUntil(() => _device != null && _device.IsConnected == true);

        string tobiiDeviceName = new string("");
        _device.GetTobiiDeviceName(out tobiiDeviceName);
        if (_device.GetTobiiDeviceName(out tobiiDeviceName))
        {
            isNexus = (tobiiDeviceName == "SENSE" || tobiiDeviceName == "NEXUS");
        }


        _device.OnTobiiGazePoint.AddListener(OnGazeData);

        oneEuroFilter = new OneEuroFilter(60f, 1f, 0f, 1f);
        oneEuroFilter.Beta = _beta;
        oneEuroFilter.MinCutoff = _minCutoff;
        oneEuroFilter.DCutOff = _dCutOff;
        saveDepth = transform.position.z;
        holeMaterial.SetFloat("_ZoomAmount", 0);

        // Get display width in units of centimeters
        displayWidthInCentimeters = _device.DisplaySizeInCM.x; // wdt in cm

        Vector3 sphereCenterOnScreenPx = Camera.main.WorldToScreenPoint(transform.position);
        // Find width and height in pixels on screen
        float sphereWidthInPx = GetSphereWidthInPixels(sphereCenterOnScreenPx);

        // Use ratio between width and height to scale the sphere relative to magnification
        // if screen has higher ppi meaning more pixel per centimeter then objects displayed have less width in px.
        // To do the correct magnification to ensure the object we have to scale by cm
        float sphereWidthInCM = ((sphereWidthInPx / UnityEngine.Screen.width) * displayWidthInCentimeters);

        // The configured size, whether or not the scene handler has set it yet.
        magnifyingGlassSizeInCM = ConfigurationManager.Instance.LoadedConfig.MagnifyingGlassConfiguration.MagnifyingGlassSize;
        transform.localScale = (transform.localScale / sphereWidthInCM) * magnifyingGlassSizeInCM;


    }

    public  void OnGazeData(Tobii_GazePoint gp)
    {
        Vector2 tempPos = gp.ScreenPoint;
        tempPos.x = Mathf.Clamp(tempPos.x, 0, Screen.width);
        tempPos.y = Mathf.Clamp(tempPos.y, 0, Screen.height);
        if (newPos == Vector2.zero)
            newPos = tempPos;

        float maxDisplacementInPixels = ((_delta / displayWidthInCentimeters) * Screen.width);
        float distance = Vector2.Distance(newPos, tempPos);
        if (distance > maxDisplacementInPixels)
        {
            newPos = tempPos;
        }

        transform.position = Vector3.SmoothDamp(transform.position, camera.ScreenToWorldPoint(new Vector3(newPos.x, newPos.y, 0.4f)), ref vel, smoothing); ;
        lastGoodPos2 = new Vector2(newPos.x / Screen.width, newPos.y / Screen.height);
        holeMaterial.SetVector("_GazePointScreenPosition", new Vector4(lastGoodPos2.x, lastGoodPos2.y, 0, 0));
    }

    // The additional scale factor on the sphere, is needed to calculate the relative size of the sphere on a screen.
    // We use the fact that perspective is inversly proportional to the distance from the camera, more specifically the dot product of 
    // the objects center with the forward vector of the camera. 
    private float GetSphereWidthInPixels(Vector3 screenPos)
    {
        // We know that the perspective calculation that yields the final pixel coordinates 
        // is inversly proportional to w which is distance of the particle to the camera.
        float perspectiveInScreenSpace = screenPos.z;

        // We apply that to our sphere, the main idea is that the width in pixels is proportional to the world scale of the object divided
        // by the distance to the camera.
        float additionalScaleFactor = transform.localScale.x / perspectiveInScreenSpace;

        return (float)Screen.width * additionalScaleFactor;
    }

    void OnDestroy()
    {
        if (_device != null)
            _device.OnTobiiGazePoint.RemoveListener(OnGazeData);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.O))
        {
            holeMaterial.SetFloat("_ZoomAmount", toggleMagnification ? 0 : magnification);
            toggleMagnification = !toggleMagnification;
        }
    }
}
