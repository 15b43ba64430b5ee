/*
 * On start, finds objects tagged OverlayCamera and adds the Camera of the first one found to this
 * camera's Universal Render Pipeline camera stack; it logs and stops when no tagged object exists.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

[RequireComponent(typeof (Camera))]
public class AssignOverlayCamera : MonoBehaviour
{
    Camera _camera;
    // Start is called before the first frame update
    void Start ()
    {
        _camera =  GetComponent<Camera> ();

        GameObject[] overlayCameras = GameObject.FindGameObjectsWithTag ("OverlayCamera");
        if (overlayCameras.Length == 0)
        {
            Debug.Log ("NOOVERLAYCAMsFOUND");
            return;
        }

        if (_camera != null)
        {

            // Only the first tagged object is stacked, and any further matches are ignored.
            _camera.GetUniversalAdditionalCameraData ().cameraStack.Add (overlayCameras[0].GetComponent<Camera> ());
        }
        else
        {
            Debug.Log ("CAM == null");
        }
    }
}
