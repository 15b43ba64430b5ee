// Stand-in for UnityEngine.Camera: the perspective (or orthographic) mapping between the screen,
// the viewport and the world, with Unity's conventions (the camera looks along its forward, +z).
// Nothing is rendered.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        float? aspectOverride;
        Matrix4x4? projectionOverride;

        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public float depth { get; set; }
        public int targetDisplay { get; set; }
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public int pixelWidth => targetTexture != null ? targetTexture.width : Mathf.RoundToInt(Screen.width * rect.width);
        public int pixelHeight => targetTexture != null ? targetTexture.height : Mathf.RoundToInt(Screen.height * rect.height);

        public float aspect
        {
            get => aspectOverride ?? (pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight);
            set => aspectOverride = value;
        }


        // Unity keeps its cameras in depth order: the main camera is the first enabled one tagged MainCamera.
        public static Camera main =>
            Object.FindObjectsOfType<Camera>().Where(c => c.enabled && c.gameObject.CompareTag("MainCamera")).OrderBy(c => c.depth).FirstOrDefault();


        public Matrix4x4 projectionMatrix
        {
            get => projectionOverride ?? (orthographic
                ? Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane)
                : Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane));
            set => projectionOverride = value;
        }



        // Half extents of the view at distance 1 (perspective) or of the view (orthographic).
        Vector2 HalfExtent => orthographic
            ? new Vector2(orthographicSize * aspect, orthographicSize)
            : new Vector2(Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * aspect, Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad));

        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z);
        public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * pixelWidth, p.y * pixelHeight, p.z);

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector2 h = HalfExtent;
            float nx = v.x * 2f - 1f, ny = v.y * 2f - 1f;
            Vector3 local = orthographic ? new Vector3(nx * h.x, ny * h.y, v.z) : new Vector3(nx * h.x * v.z, ny * h.y * v.z, v.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            Vector2 h = HalfExtent;
            float d = orthographic || local.z == 0f ? 1f : local.z;
            return new Vector3((local.x / (d * h.x) + 1f) * 0.5f, (local.y / (d * h.y) + 1f) * 0.5f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));
        public Vector3 WorldToScreenPoint(Vector3 w) => ViewportToScreenPoint(WorldToViewportPoint(w));

        public Ray ViewportPointToRay(Vector3 v)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            Vector3 far = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane + 1f));
            // A perspective ray here starts at the camera's position, whereas Unity's starts on
            // the near clip plane; both point the same way.
            return new Ray(orthographic ? near : transform.position, orthographic ? far - near : near - transform.position);
        }

        public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));
    }
}
