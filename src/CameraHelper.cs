using UnityEngine;

public static class CameraHelper
{
    /// <summary>
    /// The camera tagged MainCamera, or else the first active camera.
    /// </summary>
    public static Camera GetMainCamera()
    {
        return Camera.main != null ? Camera.main : Object.FindObjectOfType<Camera>();
    }
}
