// Stand-in for the Universal Render Pipeline's script side (UnityEngine.Rendering.Universal): the
// camera's additional data with its camera stack, and the depth-of-field volume component.
using System.Collections.Generic;

namespace UnityEngine.Rendering.Universal
{
    public class UniversalAdditionalCameraData : MonoBehaviour
    {
        public List<Camera> cameraStack { get; } = new List<Camera>();
    }

    public static class CameraExtensions
    {
        // The camera's data component, added to its object on first request.
        public static UniversalAdditionalCameraData GetUniversalAdditionalCameraData(this Camera camera)
        {
            var data = camera.GetComponent<UniversalAdditionalCameraData>();
            return data != null ? data : camera.gameObject.AddComponent<UniversalAdditionalCameraData>();
        }
    }

    public class DepthOfField : VolumeComponent
    {
        // URP's default: focus at 10 m, never closer than 0.1 m.
        public MinFloatParameter focusDistance = new MinFloatParameter(10f, 0.1f);
    }
}
