// Stand-in for UnityEngine.UI.LayoutGroup and GridLayoutGroup: the grid's settings as values; the grid
// places its active children in cells from the upper left, row by row, in its LateUpdate
// (Unity rebuilds layouts before drawing). No padding, alignment or other start corners.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour { }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        [SerializeField] Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_Spacing = Vector2.zero;
        [SerializeField] Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] int m_ConstraintCount = 2;

        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
        public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }
        public Constraint constraint { get => m_Constraint; set => m_Constraint = value; }
        public int constraintCount { get => m_ConstraintCount; set => m_ConstraintCount = Mathf.Max(1, value); }

        void LateUpdate()
        {
            var children = new System.Collections.Generic.List<RectTransform>();
            // Unity also leaves out children whose LayoutElement sets ignoreLayout; here every
            // active RectTransform child takes a cell.
            foreach (Transform child in transform)
                if (child is RectTransform rt && child.gameObject.activeSelf) children.Add(rt);
            Vector2 step = m_CellSize + m_Spacing;
            int columns = m_Constraint == Constraint.FixedColumnCount ? m_ConstraintCount
                : m_Constraint == Constraint.FixedRowCount ? Mathf.CeilToInt(children.Count / (float)m_ConstraintCount - 0.001f)
                : Mathf.FloorToInt((((RectTransform)transform).rect.width + m_Spacing.x + 0.001f) / step.x);
            columns = Mathf.Max(1, columns);
            for (int i = 0; i < children.Count; i++)
            {
                RectTransform rt = children[i];
                rt.anchorMin = rt.anchorMax = new Vector2(0f, 1f);
                rt.sizeDelta = m_CellSize;
                rt.anchoredPosition = new Vector2(i % columns * step.x + m_CellSize.x * rt.pivot.x, -(i / columns * step.y + m_CellSize.y * (1f - rt.pivot.y)));
            }
        }
    }
}
