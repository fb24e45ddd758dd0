using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Vertical list that only keeps items for the rows in view. FakeContentRect is the scrolled
    /// content (a ScrollRect's content): it is sized to hold every row, and the items taken from
    /// Pool are laid out on it in a grid of Column columns, rows Height apart, top-left first. When
    /// the content moves, the items are given the data of the rows now in view through SetData.
    /// Items are taken from Pool but never put back here: whoever calls Setup or Refresh must have
    /// released the items shown before (Action_OnGet sees every item taken).
    /// </summary>
    public abstract class VerticalInfinityScroll<TItem, TData> : MonoBehaviour where TItem : MonoBehaviour, IPoolItem
    {
        [SerializeField] protected RectTransform FakeContentRect;
        /// <summary>
        /// The visible window; this object's rect when not set.
        /// </summary>
        [SerializeField] protected RectTransform ViewportRect;
        [SerializeField] protected float Height = 100f;
        [SerializeField] protected float Width = 100f;
        [SerializeField] protected int Column = 1;
        /// <summary>
        /// Extra rows kept below the window, so items are ready before they scroll in.
        /// </summary>
        [SerializeField] protected int BufferRows = 1;

        public abstract PrefabPool<TItem> Pool { get; }

        /// <summary>
        /// The list given to Setup or Refresh (not a copy); owners read it to find an item's row.
        /// </summary>
        public List<TData> Datas { get; private set; } = new List<TData>();
        /// <summary>
        /// Range of data indices that have an item, m_LastIndex below m_FirstIndex when none.
        /// </summary>
        protected int m_FirstIndex;
        protected int m_LastIndex = -1;
        protected Action<TItem> Action_OnGet;

        /// <summary>
        /// Items showing a data index, and items taken but not showing anything.
        /// </summary>
        private readonly Dictionary<int, TItem> shown = new Dictionary<int, TItem>();
        private readonly Stack<TItem> spare = new Stack<TItem>();
        private float lastContentY;

        protected virtual void Awake()
        {
            if (ViewportRect == null)
            {
                ViewportRect = transform as RectTransform;
            }
        }

        /// <summary>
        /// Shows the data from the top.
        /// </summary>
        public virtual void Setup(List<TData> data)
        {
            if (FakeContentRect != null)
            {
                FakeContentRect.anchoredPosition = new Vector2(FakeContentRect.anchoredPosition.x, 0);
            }
            Rebuild(data);
        }

        /// <summary>
        /// Shows the data keeping the scroll position.
        /// </summary>
        public virtual void Refresh(List<TData> data)
        {
            Rebuild(data);
        }

        public abstract void SetData(TItem content, TData data);

        private void Rebuild(List<TData> data)
        {
            Datas = data ?? new List<TData>();
            shown.Clear();
            spare.Clear();
            if (FakeContentRect != null)
            {
                FakeContentRect.sizeDelta = new Vector2(FakeContentRect.sizeDelta.x, RowCount * RowHeight);
            }
            UpdateContentBuffer();
        }

        private float RowHeight => Height > 0 ? Height : 1f;

        private int Columns => Column > 0 ? Column : 1;

        private int RowCount => (Datas.Count + Columns - 1) / Columns;

        /// <summary>
        /// Brings the items in line with the current scroll position; call it after moving
        /// FakeContentRect by hand.
        /// </summary>
        protected void UpdateContentBuffer()
        {
            if (FakeContentRect == null)
            {
                return;
            }
            lastContentY = FakeContentRect.anchoredPosition.y;
            if (Datas.Count == 0)
            {
                m_FirstIndex = 0;
                m_LastIndex = -1;
            }
            else
            {
                float viewHeight = ViewportRect != null ? ViewportRect.rect.height : 0f;
                float top = Mathf.Max(0f, lastContentY);
                int firstRow = Mathf.Clamp(Mathf.FloorToInt(top / RowHeight), 0, RowCount - 1);
                int lastRow = Mathf.Clamp(Mathf.FloorToInt((top + viewHeight) / RowHeight) + BufferRows, firstRow, RowCount - 1);
                m_FirstIndex = firstRow * Columns;
                m_LastIndex = Mathf.Min(Datas.Count - 1, (lastRow + 1) * Columns - 1);
            }

            // Items whose index left the window are freed first, so an item is only ever handed a
            // row that no other item shows.
            var left = new List<int>();
            foreach (var pair in shown)
            {
                if (pair.Key < m_FirstIndex || pair.Key > m_LastIndex)
                {
                    left.Add(pair.Key);
                }
            }
            foreach (var index in left)
            {
                var item = shown[index];
                shown.Remove(index);
                item.gameObject.SetActive(false);
                spare.Push(item);
            }

            for (int index = m_FirstIndex; index <= m_LastIndex; index++)
            {
                if (shown.ContainsKey(index))
                {
                    continue;
                }
                TItem item;
                if (spare.Count > 0)
                {
                    item = spare.Pop();
                }
                else
                {
                    item = Pool.Get();
                    Action_OnGet?.Invoke(item);
                    item.transform.SetParent(FakeContentRect, false);
                }
                item.gameObject.SetActive(true);
                var rt = item.transform as RectTransform;
                if (rt != null)
                {
                    rt.anchoredPosition = new Vector2((index % Columns) * Width, -(index / Columns) * RowHeight);
                }
                shown[index] = item;
                SetData(item, Datas[index]);
            }
        }

        protected virtual void LateUpdate()
        {
            if (FakeContentRect != null && FakeContentRect.anchoredPosition.y != lastContentY)
            {
                UpdateContentBuffer();
            }
        }
    }
}
