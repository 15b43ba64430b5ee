/*
 * Once at start, scales a viewport transform to the physical screen size in metres and moves a
 * navigation pane to its lower edge. The size comes from the display size reported by the eye
 * tracker. When that option is off, it comes from screen resolution and DPI.
 */
using UnityEngine;
using UnityEngine.UI;


public class HandleAspectRatio : MonoBehaviour {

    public bool UseTrackersScreenSize = true;
    Vector2 forceScreenSize = new Vector2(0, 0);
    public Transform viewPort;
    public Transform NaviPane;

    StreamEngineDevice _streamEngineDevice;

    Vector2 saveScreenRes;
    void Start ()
    {
        _streamEngineDevice = Singleton<StreamEngineDevice>.Instance;

        if (forceScreenSize == Vector2.zero)
        {
            saveScreenRes = new Vector2(Screen.currentResolution.width, Screen.currentResolution.height);
        }
        else
            saveScreenRes = forceScreenSize;

        RescaleContent();
    }


    // Update is called once per frame
    void Update () {
      
    }

    void RescaleContent(){

        // Pixels divided by pixels per centimetre (dpi / 2.54) give centimetres, and /100 gives
        // metres. For example, 1920 px at 96 dpi is about 50.8 cm, or 0.508 m. With
        // forceScreenSize at zero, these start as 0.
        float width = forceScreenSize.x / (Screen.dpi / 2.54f)/100.0f;
        float height = forceScreenSize.y / (Screen.dpi / 2.54f) / 100.0f;

        if (UseTrackersScreenSize)
        {
            // The tracker reports centimetres, and dividing by 100 gives metres.
            Vector2 trackerScreenSizeInMeters = _streamEngineDevice.DisplaySizeInCM/100;

            width = trackerScreenSizeInMeters.x;
            height = trackerScreenSizeInMeters.y;
        }
        else if (forceScreenSize == Vector2.zero)
        {
            width = Screen.currentResolution.width / (Screen.dpi / 2.54f) / 100.0f;
            height = Screen.currentResolution.height / (Screen.dpi / 2.54f) / 100.0f;
        }

        saveScreenRes = new Vector2(Screen.currentResolution.width, Screen.currentResolution.height);
        viewPort.localScale = new Vector3(width, height, 1.0f);
        // Pane scale is the smaller of the width and the width of a 16:9 area of this height. For
        // example, 0.6 x 0.3 m gives min(0.6, 0.533) = 0.533.
        float heightEvaluated = Mathf.Min(width, 16 * height / 9);
        NaviPane.localScale = new Vector3(heightEvaluated, heightEvaluated, heightEvaluated);
        // Puts the pane half the viewport height below the origin, keeping its x and z.
        NaviPane.position = new Vector3(NaviPane.position.x, -height / 2, NaviPane.position.z);
    }

}
