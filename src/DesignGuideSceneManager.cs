/*
 * Prepares the design guide scene once the stream engine device is connected. It subscribes to the
 * device's greyscale camera images and shows each one in a raw image. It passes the responsive
 * gaze point setting to the gaze bubble handler and, when an object named G2OMHandler exists, to
 * that object's handler too. The camera image is shown only when the device reports its name as
 * SENSE or NEXUS.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DesignGuideSceneManager : MonoBehaviour
{
    public GameObject GazeBubblePrefab;
    public GazeBubbleHandler gazeBubbleHandler;
    public StreamEngineDevice _streamEngineDevice;
    public GazeBubbleHandler gazePointHandler;
    [SerializeField] private RawImage webcamRawImage;
    public GazeBubbleHandler GetGazeBubbleHandler()
    {
        return gazeBubbleHandler;
    }

    IEnumerator Start()
    {
        _streamEngineDevice = Singleton<StreamEngineDevice>.Instance;
        // The subscription and the name query below wait until the singleton exists and reports a
        // connection.
        yield return new WaitUntil(() => _streamEngineDevice != null && _streamEngineDevice.IsConnected);
        _streamEngineDevice.OnNexusGreyscaleImage.AddListener(OnNexusGreyscaleImage);
        DesignGuideConfiguration config = ConfigurationManager.Instance.LoadedConfig.DesignGuideConfiguration;
        gazeBubbleHandler.useResponsiveGazePoint = config.UseResponsiveGazePoint;
        GameObject G2OMHandler = GameObject.Find("G2OMHandler");
        if (G2OMHandler)
        {
            G2OMHandler.GetComponent<G2OMHandler>().useResponsiveGazePoint = config.UseResponsiveGazePoint;
        }
        string nameOfDevice = new string("");
        bool result = _streamEngineDevice.GetTobiiDeviceName(out nameOfDevice);
        // If the name cannot be read, the raw image keeps the active state the scene gave it.
        if (result)
        {
            if (nameOfDevice == "SENSE" || nameOfDevice == "NEXUS")
            {
                webcamRawImage.gameObject.SetActive(true);
            }
            else
            {
                webcamRawImage.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Each received texture replaces the previous one on the raw image; only the reference is
    /// assigned.
    /// </summary>
    public void OnNexusGreyscaleImage(Texture2D imageTexture2D)
    {
        webcamRawImage.texture = imageTexture2D;
    }
}
