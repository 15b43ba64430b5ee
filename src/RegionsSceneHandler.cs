/*
 * Waits for a connected eye tracker and sets the particle size from the device name. Then, each
 * frame with a valid gaze point, it moves the gazePoint transform and the VFX spawn position to
 * that point projected into the world.
 */
using System.Collections;
using System.Collections.Generic;
using Tobii.StreamEngine;
using UnityEngine;
using UnityEngine.VFX;

public class RegionsSceneHandler : MonoBehaviour
{
    public Transform gazePoint;
    private StreamEngineDevice streamEngineDevice;
    public VisualEffect vfx;
    bool isNexus = false;

    private IEnumerator Start()
    {
        streamEngineDevice = StreamEngineDevice.Instance;
        yield return new WaitUntil(() => streamEngineDevice != null && streamEngineDevice.IsConnected);

        string deviceName = "";
        streamEngineDevice.GetTobiiDeviceName(out deviceName);

        if (streamEngineDevice.GetTobiiDeviceName(out deviceName))
        {
            // Only these two names get size 0.12; other devices, or a failed lookup, get 0.08.
            isNexus = deviceName == "SENSE" || deviceName == "NEXUS";
        }
        vfx.SetFloat("Size", isNexus ? 0.12f : 0.08f);
    }

    private void Update()
    {
        var gazePoint = streamEngineDevice.GazePoint;
        if (gazePoint.IsValid)
        {
            vfx.SetFloat("SpawnRate", 60.0f);

            // Depth -z puts the point on the z = 0 plane when the camera faces +z.
            var gpWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(gazePoint.ScreenPoint.x, gazePoint.ScreenPoint.y, -Camera.main.transform.position.z));
            this.gazePoint.position = gpWorldPos;
            vfx.SetVector3("SpawnPosition", new Vector3(gpWorldPos.x, gpWorldPos.y, 0));
        }
    }
}
