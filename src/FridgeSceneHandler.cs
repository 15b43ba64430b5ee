/*
 * Moves the scene camera to follow the viewer's tracked head, smoothing the motion each frame.
 * Start waits for the eye-tracker device to connect before reading this scene's settings, while
 * Update feeds the latest head pose into the camera position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Tobii.XR;
using Random = UnityEngine.Random;

public class FridgeSceneHandler : MonoBehaviour
{
    public Camera camera;
    public float headPoseSmoothTime = 0.2f;

    private FridgeConfiguration _config;

    private StreamEngineDevice streamEngineDevice;

    private Vector3 smoothedHeadPos;
    private Vector3 headPosVel = Vector3.zero;

    // Start is called before the first frame update
    IEnumerator Start()
    {
        streamEngineDevice = Singleton<StreamEngineDevice>.Instance;
        while (!streamEngineDevice.IsConnected)
        {
            yield return null;
        }
        _config = Singleton<ConfigurationManager>.Instance.LoadedConfig.FridgeConfiguration;
    }

    // Update is called once per frame
    void Update()
    {
        HandleHeadPose();
    }

    private void HandleHeadPose()
    {
        Tobii_HeadPose headPose = this.streamEngineDevice.GetComponent<StreamEngineDevice>().HeadPose;
        // Scales each axis down by 1000 and flips z, so a head at (100, 0, 600) targets (0.1, 0,
        // -0.6).
        Vector3 headPosePos = new Vector3(headPose.Position.x / 1000, headPose.Position.y /1000, -headPose.Position.z / 1000);

        smoothedHeadPos = Vector3.SmoothDamp(smoothedHeadPos, headPosePos, ref headPosVel, headPoseSmoothTime);

        this.camera.transform.position = smoothedHeadPos;
    }
}
