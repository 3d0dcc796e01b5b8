// Stand-in for SuperScrollView: LoopListView (v1 API), a recycling list. It asks the app for the items in
// view, lays them out one after another by their size plus padding, recycles what leaves the view into a
// pool per prefab, follows the player's drags (over-pulled past the ends while the finger is down, springing
// back after) and, as the app's banner does, snaps to an item.
//
// Model: `pos` is how far the content is scrolled, from the content's start to the viewport's start (its
// top, or its left for a list laid out left to right). At rest it stays in [0, content size - viewport].
// Viewport coordinates have their origin at the viewport's top-left corner, y growing upwards, as in Unity.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SuperScrollView
{
    public enum ItemCornerEnum
    {
        LeftBottom = 0,
        LeftTop = 1
    }

    public class LoopListView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public Action mOnBeginDragAction;
        public Action mOnDragingAction;
        public Action mOnEndDragAction;
        public Action<LoopListView, LoopListViewItem> mOnSnapNearestChanged;

        // What a blank placeholder's RectTransform holds until something sizes it.
        const float BlankSize = 100f;

        Func<LoopListView, int, LoopListViewItem> onGetItemByIndex;
        int itemCount;
        // Each item's size plus padding as last seen; -1 for an item never shown.
        readonly List<float> sizes = new List<float>();
        // The items in view, by index.
        readonly List<LoopListViewItem> shown = new List<LoopListViewItem>();
        // Items that left the view in this layout pass (still active) and the pool (deactivated).
        readonly List<LoopListViewItem> recycled = new List<LoopListViewItem>();
        readonly List<LoopListViewItem> pool = new List<LoopListViewItem>();
        // Items handed out while the app builds one item; the ones it does not return go back.
        List<LoopListViewItem> lent;
        RectTransform content;
        bool vertical = true;
        bool snap;
        float pos;
        float lastDelta;
        bool dragging;
        bool laying;
        int snapTarget = -1;
        int nearest = -1;

        #region setup
        // The arrangement is the prefab's setting; here the app's use says it: its one snapping list (the
        // banner, given mOnSnapNearestChanged before InitListView) is a pager laid out left to right.
        public void InitListView(int itemTotalCount, Func<LoopListView, int, LoopListViewItem> onGetItemByIndex, LoopListViewInitParam initParam = null)
        {
            RecycleAll();
            this.onGetItemByIndex = onGetItemByIndex;
            snap = mOnSnapNearestChanged != null;
            vertical = !snap;
            itemCount = 0;
            sizes.Clear();
            SetCount(itemTotalCount);
            pos = 0f;
            snapTarget = -1;
            nearest = -1;
            Layout();
        }

        public void SetListItemCount(int itemCount, bool resetPos = true)
        {
            if (itemCount == this.itemCount)
            {
                return;
            }
            snapTarget = -1;
            SetCount(itemCount);
            if (resetPos || shown.Count == 0)
            {
                MovePanelToItemIndex(0, 0);
                return;
            }
            Layout();
        }

        void SetCount(int count)
        {
            itemCount = Math.Max(0, count);
            while (sizes.Count > itemCount)
            {
                sizes.RemoveAt(sizes.Count - 1);
            }
            while (sizes.Count < itemCount)
            {
                sizes.Add(-1f);
            }
        }

        // The list's ScrollRect content, which the real list puts its items under: where the view's prefab
        // holds the scroll view's "Viewport", the object in it (a window names it, e.g. its grid); else a child
        // "Content", made when missing.
        RectTransform Content
        {
            get
            {
                if (content == null)
                {
                    Transform viewport = null;
                    for (int i = 0; i < transform.childCount; i++)
                    {
                        viewport = transform.GetChild(i).name == "Viewport" && transform.GetChild(i).childCount > 0 ? transform.GetChild(i) : viewport;
                    }
                    Transform found = viewport != null ? viewport.GetChild(0) : transform.Find("Content");
                    if (found == null)
                    {
                        GameObject go = new GameObject("Content");
                        go.transform.SetParent(transform);
                        found = go.transform;
                    }
                    content = (RectTransform)found;
                }
                return content;
            }
        }
        #endregion

        #region what the app reads
        public int ShownItemCount
        {
            get { return shown.Count; }
        }

        public int CurSnapNearestItemIndex
        {
            get { return nearest; }
        }

        public ScrollRect ScrollRect
        {
            get
            {
                ScrollRect scroll = GetComponent<ScrollRect>();
                if (scroll == null)
                {
                    scroll = gameObject.AddComponent<ScrollRect>();
                }
                return scroll;
            }
        }

        public float ViewPortSize
        {
            get { return vertical ? ViewSize().y : ViewSize().x; }
        }

        public float ViewPortWidth
        {
            get { return ViewSize().x; }
        }

        // The list's own rect; a blank placeholder's (never sized) stands for a list filling the screen.
        Vector2 ViewSize()
        {
            Vector2 size = ((RectTransform)transform).sizeDelta;
            return IsBlank(size) ? new Vector2(Screen.width, Screen.height) : size;
        }

        static bool IsBlank(Vector2 size)
        {
            return size.x == BlankSize && size.y == BlankSize;
        }

        public LoopListViewItem GetShownItemByItemIndex(int itemIndex)
        {
            foreach (LoopListViewItem item in shown)
            {
                if (item != null && item.ItemIndex == itemIndex)
                {
                    return item;
                }
            }
            return null;
        }

        public Vector3 GetItemCornerPosInViewPort(LoopListViewItem item, ItemCornerEnum corner)
        {
            float[] starts = Starts();
            float start = starts[Math.Max(0, Math.Min(item.ItemIndex, itemCount))] - pos;
            Vector2 size = item.CachedRectTransform.sizeDelta;
            bool top = corner == ItemCornerEnum.LeftTop;
            if (vertical)
            {
                return new Vector3(0f, top ? -start : -start - size.y, 0f);
            }
            return new Vector3(start, top ? 0f : -size.y, 0f);
        }
        #endregion

        #region items
        // A spare item of the prefab (one just recycled first, then a pooled one), else a new one made from
        // the prefab under the list's content.
        public LoopListViewItem NewListViewItem(string itemPrefabName)
        {
            LoopListViewItem item = TakeSpare(recycled, itemPrefabName);
            if (item == null)
            {
                item = TakeSpare(pool, itemPrefabName);
                if (item != null)
                {
                    item.gameObject.SetActive(true);
                }
            }
            if (item == null)
            {
                GameObject go = Instantiate(Resources.Load<GameObject>(itemPrefabName));
                go.transform.SetParent(Content);
                item = go.GetComponent<LoopListViewItem>();
                if (item == null)
                {
                    item = go.AddComponent<LoopListViewItem>();
                }
                item.prefabName = itemPrefabName;
                // A pager's page fills the viewport, as its prefab would have been drawn.
                RectTransform rect = item.CachedRectTransform;
                if (snap && IsBlank(rect.sizeDelta))
                {
                    rect.SetSizeWithCurrentAnchors(vertical ? RectTransform.Axis.Vertical : RectTransform.Axis.Horizontal, ViewPortSize);
                }
            }
            item.Padding = 0f;
            if (lent != null)
            {
                lent.Add(item);
            }
            return item;
        }

        static LoopListViewItem TakeSpare(List<LoopListViewItem> spares, string prefabName)
        {
            spares.RemoveAll(i => i == null);
            LoopListViewItem item = spares.Find(i => i.prefabName == prefabName);
            if (item != null)
            {
                spares.Remove(item);
            }
            return item;
        }

        // Asks the app for an item; an exception is logged as Unity would and counts as no item.
        LoopListViewItem Ask(int index)
        {
            lent = new List<LoopListViewItem>();
            LoopListViewItem item = null;
            try
            {
                item = onGetItemByIndex(this, index);
            }
            catch (Exception e)
            {
                Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
                item = null;
            }
            foreach (LoopListViewItem other in lent)
            {
                if (other != item)
                {
                    recycled.Add(other);
                }
            }
            lent = null;
            if (item != null)
            {
                item.ItemIndex = index;
            }
            return item;
        }

        void Recycle(LoopListViewItem item)
        {
            shown.Remove(item);
            recycled.Add(item);
        }

        void RecycleAll()
        {
            foreach (LoopListViewItem item in shown.ToArray())
            {
                Recycle(item);
            }
            FlushRecycled();
        }

        void FlushRecycled()
        {
            foreach (LoopListViewItem item in recycled)
            {
                if (item != null)
                {
                    item.gameObject.SetActive(false);
                    pool.Add(item);
                }
            }
            recycled.Clear();
        }

        public void RefreshAllShownItem()
        {
            foreach (LoopListViewItem item in shown.ToArray())
            {
                Recycle(item);
            }
            Layout();
        }

        // Sizes are read from the items at each layout, so a changed size only needs a layout.
        public void OnItemSizeChanged(int itemIndex)
        {
            Layout();
        }
        #endregion

        #region layout
        float Size(LoopListViewItem item)
        {
            Vector2 size = item.CachedRectTransform.sizeDelta;
            return vertical ? size.y : size.x;
        }

        void Measure(LoopListViewItem item)
        {
            if (item.ItemIndex >= 0 && item.ItemIndex < itemCount)
            {
                sizes[item.ItemIndex] = Size(item) + item.Padding;
            }
        }

        // An item never shown is taken to be as big as the first one seen.
        float Guess()
        {
            foreach (float size in sizes)
            {
                if (size >= 0f)
                {
                    return size;
                }
            }
            return BlankSize;
        }

        // Where each item starts in the content; the last entry is the content's size.
        float[] Starts()
        {
            float guess = Guess();
            float[] starts = new float[itemCount + 1];
            for (int i = 0; i < itemCount; i++)
            {
                starts[i + 1] = starts[i] + (sizes[i] >= 0f ? sizes[i] : guess);
            }
            return starts;
        }

        // An item only touching the viewport's edge is out of view; an empty one (a hidden tip) is in view
        // when it lies within the viewport, its edges included.
        bool InView(float start, float size, float view)
        {
            if (size <= 0f)
            {
                return start >= pos && start <= pos + view;
            }
            return start < pos + view && start + size > pos;
        }

        // Shows exactly the items in view: keeps those still in view, recycles the others, asks the app for
        // those coming in; then places them in order and sizes the content.
        void Layout()
        {
            if (onGetItemByIndex == null || laying)
            {
                return;
            }
            laying = true;
            try
            {
                shown.RemoveAll(i => i == null);
                foreach (LoopListViewItem item in shown)
                {
                    Measure(item);
                }
                float view = ViewPortSize;
                float[] starts = Starts();
                foreach (LoopListViewItem item in shown.ToArray())
                {
                    int index = item.ItemIndex;
                    if (index >= itemCount || !InView(starts[index], Size(item), view))
                    {
                        Recycle(item);
                    }
                }
                List<LoopListViewItem> next = new List<LoopListViewItem>();
                float guess = Guess();
                float start = 0f;
                for (int i = 0; i < itemCount && start <= pos + view; i++)
                {
                    LoopListViewItem item = GetShownItemByItemIndex(i);
                    if (item == null && start + (sizes[i] >= 0f ? sizes[i] : guess) >= pos)
                    {
                        item = Ask(i);
                        if (item == null)
                        {
                            break;
                        }
                    }
                    if (item != null)
                    {
                        Measure(item);
                        if (InView(start, Size(item), view))
                        {
                            next.Add(item);
                        }
                        else
                        {
                            Recycle(item);
                        }
                    }
                    start += sizes[i] >= 0f ? sizes[i] : guess;
                }
                foreach (LoopListViewItem item in shown.ToArray())
                {
                    if (!next.Contains(item))
                    {
                        Recycle(item);
                    }
                }
                shown.Clear();
                shown.AddRange(next);
                FlushRecycled();
                Place();
            }
            finally
            {
                laying = false;
            }
        }

        void Place()
        {
            float[] starts = Starts();
            foreach (LoopListViewItem item in shown)
            {
                float start = starts[item.ItemIndex];
                item.CachedRectTransform.anchoredPosition = vertical ? new Vector2(0f, -start) : new Vector2(start, 0f);
                item.transform.SetAsLastSibling();
            }
            RectTransform panel = Content;
            panel.SetSizeWithCurrentAnchors(vertical ? RectTransform.Axis.Vertical : RectTransform.Axis.Horizontal, starts[itemCount]);
            panel.anchoredPosition = vertical ? new Vector2(0f, pos) : new Vector2(-pos, 0f);
        }

        // Where the content comes to rest: within its ends, and on a snapping list at the snap target or
        // else the nearest item.
        float RestPos()
        {
            float[] starts = Starts();
            float target = pos;
            int index = snapTarget >= 0 ? snapTarget : nearest;
            if (snap && index >= 0 && itemCount > 0)
            {
                target = starts[Math.Min(index, itemCount - 1)];
            }
            float max = Math.Max(0f, starts[itemCount] - ViewPortSize);
            return Math.Max(0f, Math.Min(target, max));
        }

        // Moves the content to show the item at the viewport's start, offset from it, at once.
        public void MovePanelToItemIndex(int itemIndex, float offset)
        {
            snapTarget = -1;
            float[] starts = Starts();
            float max = Math.Max(0f, starts[itemCount] - ViewPortSize);
            float target = starts[Math.Max(0, Math.Min(itemIndex, Math.Max(0, itemCount - 1)))] - offset;
            pos = Math.Max(0f, Math.Min(target, max));
            Layout();
        }

        // Time is simulated: each frame the content eases half way to where it rests (spring back, snap).
        void Update()
        {
            if (onGetItemByIndex == null)
            {
                return;
            }
            if (!dragging)
            {
                UpdateNearest();
                float rest = RestPos();
                pos = Math.Abs(rest - pos) < 0.5f ? rest : pos + (rest - pos) * 0.5f;
                if (pos == rest)
                {
                    snapTarget = -1;
                }
            }
            Layout();
            UpdateNearest();
        }
        #endregion

        #region snap
        public void SetSnapTargetItemIndex(int itemIndex)
        {
            if (itemCount > 0)
            {
                snapTarget = Math.Max(0, Math.Min(itemIndex, itemCount - 1));
            }
        }

        public void ClearSnapData()
        {
            snapTarget = -1;
        }

        // The shown item whose start is nearest the viewport's start; the app hears when it changes.
        void UpdateNearest()
        {
            if (!snap)
            {
                return;
            }
            float[] starts = Starts();
            LoopListViewItem best = null;
            foreach (LoopListViewItem item in shown)
            {
                if (best == null || Math.Abs(starts[item.ItemIndex] - pos) < Math.Abs(starts[best.ItemIndex] - pos))
                {
                    best = item;
                }
            }
            if (best != null && best.ItemIndex != nearest)
            {
                nearest = best.ItemIndex;
                if (mOnSnapNearestChanged != null)
                {
                    mOnSnapNearestChanged(this, best);
                }
            }
        }
        #endregion

        #region drag
        void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
        {
            dragging = true;
            snapTarget = -1;
            if (mOnBeginDragAction != null)
            {
                mOnBeginDragAction();
            }
        }

        // The content follows the finger, past the ends too while the finger is down. The player's drags are
        // vertical; on a list laid out left to right a drag up stands for a swipe to the left (next item).
        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            Vector2 delta = eventData.delta;
            lastDelta = vertical ? delta.y : delta.x != 0f ? -delta.x : delta.y;
            pos += lastDelta;
            Layout();
            UpdateNearest();
            if (mOnDragingAction != null)
            {
                mOnDragingAction();
            }
        }

        // The app reads the content's velocity when the finger lifts: that of the last drag step.
        void IEndDragHandler.OnEndDrag(PointerEventData eventData)
        {
            dragging = false;
            ScrollRect scroll = ScrollRect;
            float speed = lastDelta / Time.deltaTime;
            scroll.velocity = vertical ? new Vector2(0f, speed) : new Vector2(-speed, 0f);
            if (mOnEndDragAction != null)
            {
                mOnEndDragAction();
            }
            scroll.velocity = new Vector2(0f, 0f);
            lastDelta = 0f;
        }
        #endregion
    }
}
