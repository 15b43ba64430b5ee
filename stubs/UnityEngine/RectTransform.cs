// Stand-in for UnityEngine.RectTransform and Canvas: anchors, pivot, size and the rect computed
// from the parent's rect; a root canvas in screen space covers the screen. Nothing is drawn.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class RectTransform : Transform
    {

        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchoredPosition;
        Vector2 m_SizeDelta = new Vector2(100f, 100f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }

        public Vector2 anchoredPosition
        {
            get { SyncRoot(); return m_AnchoredPosition; }
            set => m_AnchoredPosition = value;
        }

        public Vector2 sizeDelta
        {
            get { SyncRoot(); return m_SizeDelta; }
            set => m_SizeDelta = value;
        }

        // A root canvas that renders in screen space has the screen's size, its centre at the middle.
        bool IsScreenRoot => ScreenCanvas != null;

        void SyncRoot()
        {
            if (!IsScreenRoot) return;
            // The canvas's scaleFactor is not applied here or in DrivenPose: a root screen canvas
            // keeps the screen's pixel size at scale one, where Unity divides its size by the
            // scale factor and scales the canvas up by it.
            m_SizeDelta = new Vector2(Screen.width, Screen.height);
            m_AnchoredPosition = new Vector2(Screen.width / 2f, Screen.height / 2f);
        }

        // A root canvas (no canvas above it) that renders in screen space covers the screen: without a
        // camera one unit is one pixel with the origin at the bottom left; with one it stands in front
        // of that camera at its plane distance, scaled so that one unit is one pixel there.
        Canvas ScreenCanvas
        {
            get
            {
                if (gameObject == null) return null;
                Canvas c = gameObject.GetComponent<Canvas>();
                if (c == null || c.renderMode == RenderMode.WorldSpace) return null;
                return parent == null || parent.GetComponentInParent<Canvas>() == null ? c : null;
            }
        }

        internal override bool DrivenPose(out Vector3 pos, out Quaternion rot, out Vector3 scale)
        {
            Canvas canvas = ScreenCanvas;
            pos = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            rot = Quaternion.identity;
            scale = Vector3.one;
            if (canvas == null) return false;
            Camera cam = canvas.renderMode == RenderMode.ScreenSpaceCamera ? canvas.worldCamera : null;
            if (cam == null) return true;
            float s = cam.orthographic ? 2f * cam.orthographicSize / Screen.height
                : 2f * canvas.planeDistance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad) / Screen.height;
            pos = cam.transform.position + cam.transform.forward * canvas.planeDistance;
            rot = cam.transform.rotation;
            scale = new Vector3(s, s, s);
            return true;
        }

        Rect ParentRect => parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);

        public Rect rect
        {
            get
            {
                Rect pr = ParentRect;
                Vector2 size = sizeDelta + Vector2.Scale(anchorMax - anchorMin, pr.size);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                Vector2 anchor = anchorMin + Vector2.Scale(anchorMax - anchorMin, pivot);
                return pr.min + Vector2.Scale(anchor, pr.size);
            }
        }

        public override Vector3 localPosition
        {
            get
            {
                Vector2 p = AnchorReference + anchoredPosition;
                return new Vector3(p.x, p.y, m_LocalPosition.z);
            }
            set
            {
                m_AnchoredPosition = (Vector2)value - AnchorReference;
                m_LocalPosition = new Vector3(0f, 0f, value.z);
            }
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, pivot);
            }
        }

        internal override void CopyLocal(Transform other)
        {
            base.CopyLocal(other);
            if (other is RectTransform r)
            {
                m_AnchorMin = r.m_AnchorMin;
                m_AnchorMax = r.m_AnchorMax;
                m_AnchoredPosition = r.m_AnchoredPosition;
                m_SizeDelta = r.m_SizeDelta;
                m_Pivot = r.m_Pivot;
            }
        }

        public void GetLocalCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin, 0f);
            corners[1] = new Vector3(r.xMin, r.yMax, 0f);
            corners[2] = new Vector3(r.xMax, r.yMax, 0f);
            corners[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
        }

    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
        /// <summary>
        /// sortingOrder and overrideSorting are only stored here, as nothing is drawn; in Unity
        /// they order the canvases' rendering and raycasts.
        /// </summary>
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
        public Canvas rootCanvas => isRootCanvas ? this : transform.parent.GetComponentInParent<Canvas>().rootCanvas;
    }

    public sealed class CanvasGroup : Behaviour
    {
        /// <summary>
        /// These values are only stored by this class; in Unity alpha fades the group's graphics,
        /// and interactable and blocksRaycasts gate input for the group's children.
        /// </summary>
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
}
