/*
 * Gives any UGUI object a click callback. Get reuses the object's existing listener or adds one,
 * and a pointer click passes the object to onClick when it is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace PriveRia
{
    // 点击监听（NGUI 风格，用于 UGUI 物体）
    public class UIEventListener : MonoBehaviour, IPointerClickHandler
    {
        public delegate void VoidDelegate(GameObject go);

        /// <summary>
        /// This is a single delegate that callers assign with "=", so each assignment replaces the
        /// earlier handler.
        /// </summary>
        public VoidDelegate onClick;

        public static UIEventListener Get(GameObject go)
        {
            UIEventListener listener = go.GetComponent<UIEventListener>();
            return listener != null ? listener : go.AddComponent<UIEventListener>();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (onClick != null)
            {
                onClick(gameObject);
            }
        }
    }
}
