// Stand-in for the Unity engine: the UI's controls, which keep their values and fire their events.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && interactable)
            {
                onClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on;

        public bool isOn
        {
            get { return on; }
            set
            {
                if (on != value)
                {
                    on = value;
                    onValueChanged.Invoke(value);
                }
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && interactable)
            {
                isOn = !isOn;
            }
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public class SubmitEvent : UnityEvent<string>
        {
        }

        string value = string.Empty;

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        public bool shouldHideMobileInput { get; set; }

        public string text
        {
            get { return value; }
            set
            {
                string next = value ?? string.Empty;
                if (this.value != next)
                {
                    this.value = next;
                    onValueChanged.Invoke(next);
                }
            }
        }
    }

    public class Slider : Selectable
    {
        /// <summary>
        /// The value is not clamped to a range and fires no onValueChanged event here, unlike
        /// Unity's Slider.
        /// </summary>
        public float value { get; set; }
    }

    public class Scrollbar : Selectable
    {
        public float value { get; set; }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public bool vertical { get; set; } = true;

        Scrollbar scrollbar;

        // On a blank prefab the scroll bar that the prefab held is made when first asked for.
        public Scrollbar verticalScrollbar
        {
            get
            {
                if (scrollbar == null && gameObject.blank)
                {
                    scrollbar = transform.Find("Scrollbar Vertical").GetComponent<Scrollbar>();
                }
                return scrollbar;
            }
            set { scrollbar = value; }
        }

        public Vector2 velocity { get; set; }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }

        /// <summary>
        /// Velocity is just the last drag delta and no content moves, whereas Unity moves the
        /// content and derives velocity from its motion.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            velocity = eventData.delta;
        }

        /// <summary>
        /// The velocity is zeroed here, where Unity keeps it so the content glides on with inertia.
        /// </summary>
        public virtual void OnEndDrag(PointerEventData eventData)
        {
            velocity = new Vector2(0f, 0f);
        }
    }
}
