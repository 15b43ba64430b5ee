// Stand-in for UnityEngine.UI.LayoutGroup and GridLayoutGroup: the grid's settings as values; children are not arranged.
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
    }
}
