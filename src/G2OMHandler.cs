/*
 * Feeds the Tobii G2OM object-selection library a gaze ray each frame and exposes the objects it
 * reports as focused. Start finds the eye-tracking device and creates the G2OM instance, which
 * Update needs. Update turns the chosen gaze point and the camera into device data and ticks G2OM.
 * OnDestroy releases the instance. Each read of GazeFocusedObjects builds a fresh copy of G2OM's
 * list.
 */
using System.Collections.Generic;
using Tobii.G2OM;
using UnityEngine;

public class G2OMHandler : MonoBehaviour
{
    /// <summary>
    /// Screen-space offset added to the gaze point before the ray is cast.
    /// </summary>
    public Vector2 offset;
    public List<FocusedCandidate> GazeFocusedObjects
    {
        get { return getCombinedList(); }
    } 

    public bool useResponsiveGazePoint;

    [SerializeField] StreamEngineDevice _streamEngineDevice;

    [SerializeField] Camera _camera;

   G2OM _g2omA;


    void Start()
    {
        if (_streamEngineDevice == null)
            _streamEngineDevice = Singleton<StreamEngineDevice>.Instance;

        _g2omA = G2OM.Create();
    }

    void Update()
    {
        if (_camera == null)
        {
            // The frame on which the camera is found skips the tick, and ticking starts on the
            // next frame.
            _camera = CameraHelper.GetMainCamera();
            return;
        }

        G2OM_DeviceData g2omData = CreateG2OMData(_camera, useResponsiveGazePoint? _streamEngineDevice.ResponsiveGazePoint:_streamEngineDevice.GazePoint);
          _g2omA.Tick(g2omData);

    }

    G2OM_DeviceData CreateG2OMData(Camera camera, Tobii_GazePoint gazePoint)
    {
       

            Ray gazeRay = camera.ScreenPointToRay(gazePoint.ScreenPoint+offset);
        

        // The timestamp uses unscaled time, so it keeps advancing when Time.timeScale is zero.
        // Gaze validity is passed as a byte next to the ray.
        var g2omData = new G2OM_DeviceData
        {
            timestamp = Time.unscaledTime,
            gaze_ray_world_space = new G2OM_GazeRay
            {
                ray = G2OM_UnityExtensionMethods.CreateRay(gazeRay.origin, gazeRay.direction),
                is_valid = gazePoint.IsValid.ToByte()
            },
            camera_right_direction_world_space = camera.transform.right.AsG2OMVector3(),
            camera_up_direction_world_space = camera.transform.up.AsG2OMVector3()
        };

        return g2omData;
    }

    /// <summary>
    /// Takes effect on the next Update. A null camera makes Update look up the main camera again.
    /// </summary>
    public void changeCamera(Camera newCam)
    {
        _camera = newCam;
      
    }

    void OnDestroy()
    {
        // This guard makes a second destroy a no-op.
        if (_g2omA == null)
            return;

        _g2omA.Destroy();
        _g2omA = null;
    }

    List<FocusedCandidate> getCombinedList()
    {
        // A new list, so callers can keep or modify it without touching G2OM's own collection.
        List<FocusedCandidate> combinedList = new List<FocusedCandidate>();

        foreach(FocusedCandidate fC in _g2omA.GazeFocusedObjects)
        {
            combinedList.Add(fC);
        }

        return combinedList;
    }
}
