using System.Collections;
using System.Linq;
using UnityEngine;

public class MagnifyingGlass : MonoBehaviour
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
    float smoothing = 0.2f;
    bool isNexus;
    float displayWidthInCentimeters = 38f;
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
        holeMaterial.SetFloat("_ZoomAmount", magnification);

        // Get display width in units of centimeters
        displayWidthInCentimeters = _device.DisplaySizeInCM.x; // wdt in cm

        Vector3 sphereCenterOnScreenPx = Camera.main.WorldToScreenPoint(transform.position);
        // Find width and height in pixels on screen
        float sphereWidthInPx = GetSphereWidthInPixels(sphereCenterOnScreenPx);

        // Use ratio between width and height to scale the sphere relative to magnification
        // if screen has higher ppi meaning more pixel per centimeter then objects displayed have less width in px.
        // To do the correct magnification to ensure the object we have to scale by cm
        float sphereWidthInCM = ((sphereWidthInPx / UnityEngine.Screen.width) * displayWidthInCentimeters);

        transform.localScale = (transform.localScale / sphereWidthInCM) * magnifyingGlassSizeInCM;
        Debug.Log("Sphere Width in CMs: " + sphereWidthInCM);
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
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.O))
        {
            holeMaterial.SetFloat("_ZoomAmount", toggleMagnification ? 0 : magnification);
            toggleMagnification = !toggleMagnification;
        }

        if (camera == null)
        {
            camera = Camera.main;
        }

        Tobii_GazePoint gp = _device.ResponsiveGazePoint;
        if (isNexus) gp = _device.GazePoint;


        if (gp.IsValid)
        {
            lastGoodPos = camera.ScreenToWorldPoint(new Vector3(gp.ScreenPoint.x, gp.ScreenPoint.y, 0.4f));
            lastGoodPos2 = (new Vector2(gp.ScreenPoint.x / Screen.width, gp.ScreenPoint.y / Screen.height));
        }

        transform.position = Vector3.SmoothDamp(transform.position, lastGoodPos, ref currentSphereVelocity, smoothing);
        targetPos = Vector2.SmoothDamp(targetPos, lastGoodPos2, ref currentRayVelocity, smoothing);

        holeMaterial.SetVector("_GazePointScreenPosition", new Vector4(targetPos.x, targetPos.y, 0, 0));
    }
}
