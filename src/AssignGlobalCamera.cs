/*
 * At start, points this object's Canvas, if it has one, at the main camera. If that camera has a
 * FollowTobiiHeadSignal, it also passes the two flags to it.
 */
using UnityEngine;

public class AssignGlobalCamera : MonoBehaviour
{
    public bool followHeadMotion = true;
    public bool followHeadRotation = false;

    private void Start()
    {
        Canvas canvas = GetComponent<Canvas>();
        
        if (canvas) 
            canvas.worldCamera = CameraHelper.GetMainCamera();

        if (CameraHelper.GetMainCamera().GetComponent<FollowTobiiHeadSignal>()) 
        {
            var comp = CameraHelper.GetMainCamera().GetComponent<FollowTobiiHeadSignal>();

            comp.followTobiiHead = followHeadMotion;
            comp.followTobiiHeadRotation = followHeadRotation;
        }
    }
}
