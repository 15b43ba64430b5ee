// Stand-in for UnityEngine.RectTransformUtility: screen points to a rect's plane. Without a camera
// (a screen-space overlay canvas) screen pixels are world units; with one, the camera's ray
// through the point meets the rect's plane.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = screenPoint;
            if (cam == null) return true;
            Ray ray = cam.ScreenPointToRay(screenPoint);
            Vector3 normal = rect.rotation * Vector3.back;
            float denominator = Vector3.Dot(ray.direction, normal);
            if (Mathf.Abs(denominator) < 1e-6f) return false;
            float distance = Vector3.Dot(rect.position - ray.origin, normal) / denominator;
            worldPoint = ray.GetPoint(distance);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 world)) return false;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }
}
