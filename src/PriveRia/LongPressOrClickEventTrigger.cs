/*
 * Fires onClick once for each pointer click the EventSystem reports, which needs a raycast-target
 * graphic on this object.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace PriveRia
{
    // 区分点击与长按（收藏列表项）：点击触发 onClick；onLongPress 是给调用方挂长按处理的事件，这里只接收点击
    public class LongPressOrClickEventTrigger : MonoBehaviour, IPointerClickHandler
    {
        public UnityEvent onClick = new UnityEvent();
        public UnityEvent onLongPress = new UnityEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            onClick.Invoke();
        }
    }
}
