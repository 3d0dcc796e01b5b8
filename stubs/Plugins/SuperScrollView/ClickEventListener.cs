// Stand-in for SuperScrollView: ClickEventListener, the demo's tap handler that the app hangs on list items.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SuperScrollView
{
    public class ClickEventListener : MonoBehaviour, IPointerClickHandler
    {
        Action<GameObject> clickedHandler;

        // The listener on the object, added if it has none.
        public static ClickEventListener Get(GameObject obj)
        {
            ClickEventListener listener = obj.GetComponent<ClickEventListener>();
            if (listener == null)
            {
                listener = obj.AddComponent<ClickEventListener>();
            }
            return listener;
        }

        public void SetClickEventHandler(Action<GameObject> handler)
        {
            clickedHandler = handler;
        }

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            if (clickedHandler != null)
            {
                clickedHandler(gameObject);
            }
        }
    }
}
