// Stand-in for FancyScrollView of Unity UI Extensions (FancyScrollView, FancyScrollViewCell, ScrollPositionController).
// The controller keeps a scroll position in item units and eases it to a target over a duration;
// the view turns a position into cells: the cell at normalised position p (0 left edge, 0.5 centre,
// 1 right edge) shows item position - cellOffset / cellInterval + p / cellInterval. The cells' own
// animation, which the Animator stand-in does not play, is replaced by placing each visible cell
// along its container's width.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    public abstract class FancyScrollView<TData, TContext> : MonoBehaviour where TContext : class
    {
        [SerializeField, Range(float.Epsilon, 1f)] float cellInterval = 0.2f;
        [SerializeField, Range(0f, 1f)] float cellOffset = 0.5f;
        [SerializeField] bool loop;
        [SerializeField] GameObject cellPrefab;
        [SerializeField] Transform cellContainer;

        readonly List<FancyScrollViewCell<TData, TContext>> cells = new List<FancyScrollViewCell<TData, TContext>>();
        float currentPosition;

        protected List<TData> cellData = new List<TData>();
        protected TContext Context { get; private set; }

        protected void SetContext(TContext context)
        {
            Context = context;
            foreach (var cell in cells) cell.SetContext(context);
        }

        protected void UpdateContents() => UpdatePosition(currentPosition, true);

        protected void UpdatePosition(float position, bool forceUpdateContents = false)
        {
            currentPosition = position;
            float interval = Mathf.Max(cellInterval, 1e-2f);
            float visibleMin = position - cellOffset / interval;
            int dataStart = Mathf.CeilToInt(visibleMin);
            float firstPosition = (dataStart - visibleMin) * interval;
            int visible = Mathf.FloorToInt((1f - firstPosition) / interval + 1e-4f) + 1;

            while (cells.Count < visible)
            {
                var cell = CreateCell();
                if (cell == null) return;
                cells.Add(cell);
            }

            // A cell keeps its item while that item stays in view: cell i shows the items i, i + n, ...
            for (int count = 0; count < cells.Count; count++)
            {
                int dataIndex = dataStart + count;
                var cell = cells[LoopIndex(dataIndex, cells.Count)];
                if (count >= visible || !SetCellData(cell, dataIndex, forceUpdateContents))
                {
                    cell.SetVisible(false);
                    continue;
                }
                float p = firstPosition + count * interval;
                Place(cell, p);
                cell.UpdatePosition(p);
            }
        }

        bool SetCellData(FancyScrollViewCell<TData, TContext> cell, int dataIndex, bool force)
        {
            if (cellData.Count == 0) return false;
            if (loop) dataIndex = LoopIndex(dataIndex, cellData.Count);
            else if (dataIndex < 0 || dataIndex >= cellData.Count) return false;
            if (!force && cell.DataIndex == dataIndex && cell.IsVisible) return true;
            cell.DataIndex = dataIndex;
            cell.SetVisible(true);
            cell.UpdateContent(cellData[dataIndex]);
            return true;
        }

        void Place(FancyScrollViewCell<TData, TContext> cell, float p)
        {
            if (!(cell.transform is RectTransform rt)) return;
            float width = (cellContainer != null ? cellContainer : transform) is RectTransform c ? c.rect.width : 0f;
            rt.anchoredPosition = new Vector2((p - 0.5f) * width, rt.anchoredPosition.y);
        }

        // A prefab that the scene list does not describe is an empty object: it then gets this view's
        // cell type, with its references filled as for a prefab built from the list.
        FancyScrollViewCell<TData, TContext> CreateCell()
        {
            if (cellPrefab == null) return null;
            Type cellType = null;
            if (cellPrefab.GetComponent<FancyScrollViewCell<TData, TContext>>() == null && (cellType = ConcreteCellType()) == null) return null;

            GameObject go = Instantiate(cellPrefab, cellContainer != null ? cellContainer : transform);
            var cell = go.GetComponent<FancyScrollViewCell<TData, TContext>>();
            if (cell == null)
            {
                go.SetActive(false);
                cell = (FancyScrollViewCell<TData, TContext>)go.AddComponent(cellType);
                SerializedFields.FillReferences(cell, go.GetComponentsInChildren<Component>(true), 1);
            }
            cell.SetContext(Context);
            cell.SetVisible(false);
            cell.DataIndex = -1;
            return cell;
        }

        Type ConcreteCellType() => GetType().Assembly.GetTypes()
            .FirstOrDefault(t => !t.IsAbstract && typeof(FancyScrollViewCell<TData, TContext>).IsAssignableFrom(t));

        static int LoopIndex(int index, int length) => (index % length + length) % length;
    }

    public abstract class FancyScrollViewCell<TData, TContext> : MonoBehaviour where TContext : class
    {
        protected TContext Context { get; private set; }
        public int DataIndex { get; set; } = -1;
        public bool IsVisible => gameObject.activeSelf;

        public virtual void SetContext(TContext context) => Context = context;
        public virtual void SetVisible(bool visible) => gameObject.SetActive(visible);
        public abstract void UpdateContent(TData itemData);
        public abstract void UpdatePosition(float position);
    }

    public class ScrollPositionController : UIBehaviour
    {
        [SerializeField] bool loop;
        [SerializeField] int dataCount;

        float currentPosition, startPosition, endPosition, duration, startTime;
        bool autoScrolling;
        Action<float> onUpdatePosition;

        public void OnUpdatePosition(Action<float> callback) => onUpdatePosition = callback;

        public void SetDataCount(int count) => dataCount = count;

        public void ScrollTo(int index, float duration)
        {
            autoScrolling = true;
            this.duration = duration;
            startTime = Time.unscaledTime;
            startPosition = currentPosition;
            endPosition = loop ? ClosestPosition(index) : index;
        }

        void Update()
        {
            if (!autoScrolling) return;
            float t = duration > 0f ? Mathf.Clamp01((Time.unscaledTime - startTime) / duration) : 1f;
            UpdatePosition(Mathf.Lerp(startPosition, endPosition, EaseInOutCubic(t)));
            if (t >= 1f) autoScrolling = false;
        }

        void UpdatePosition(float position)
        {
            currentPosition = position;
            onUpdatePosition?.Invoke(position);
        }

        // With looping, the target is the copy of the index nearest the current position, so
        // going from the last item to the first moves one step forward.
        float ClosestPosition(int index)
        {
            if (dataCount <= 0) return index;
            float diff = LoopPosition(index) - LoopPosition(currentPosition);
            if (Mathf.Abs(diff) > dataCount * 0.5f) diff -= Mathf.Sign(diff) * dataCount;
            return currentPosition + diff;
        }

        float LoopPosition(float position) => (position % dataCount + dataCount) % dataCount;

        static float EaseInOutCubic(float t) =>
            t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) / 2f;
    }
}
