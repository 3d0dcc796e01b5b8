// Stand-in for SuperScrollView: LoopListViewItem, the component on each item a LoopListView shows.
using UnityEngine;

namespace SuperScrollView
{
    public class LoopListViewItem : MonoBehaviour
    {
        RectTransform cachedRectTransform;

        // The prefab the item was made from: the list pools its spare items by it.
        internal string prefabName;

        public RectTransform CachedRectTransform
        {
            get
            {
                if (cachedRectTransform == null)
                {
                    cachedRectTransform = (RectTransform)transform;
                }
                return cachedRectTransform;
            }
        }

        // False on a new item; a pooled item keeps what the app set, so the app sets up a new one only once.
        public bool IsInitHandlerCalled { get; set; }

        public int ItemIndex { get; internal set; } = -1;

        // The space after the item, before the next one.
        public float Padding { get; set; }
    }
}
