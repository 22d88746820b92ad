// Stand-in for UnityEngine.EventSystems: the event system, pointer event data and EventTrigger, fed by the host.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType
    {
        PointerDown = 2,
        PointerUp = 3,
        PointerClick = 4,
        Drag = 5,
        BeginDrag = 13,
        EndDrag = 14
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        public int pixelDragThreshold = 10;

        [NonSerialized]
        internal GameObject selected;

        void OnEnable()
        {
            current = this;
        }

        void OnDisable()
        {
            if (current == this)
                current = null;
        }

        /// <summary>Stand-in hook for the host's input: delivers one pointer event to target, as the
        /// input module would. A press selects the target if it is an interactable Selectable (else
        /// clears the selection) and becomes the drag target; every enabled EventTrigger on it gets the
        /// event, and a Button the click.</summary>
        public static void SendPointer(GameObject target, EventTriggerType type, PointerEventData data)
        {
            if (!target.activeInHierarchy)
                return;
            if (type == EventTriggerType.PointerDown)
            {
                var selectable = target.GetComponent<Selectable>();
                data.selectedObject = selectable != null && selectable.isActiveAndEnabled && selectable.interactable ? target : null;
                data.pointerDrag = target;
            }
            foreach (var trigger in target.GetComponents<EventTrigger>())
                trigger.Execute(type, data);
            if (type == EventTriggerType.PointerClick)
            {
                foreach (var button in target.GetComponents<Button>())
                    button.OnPointerClick();
            }
        }
    }

    public class BaseEventData
    {
        readonly EventSystem eventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            this.eventSystem = eventSystem;
        }

        /// <summary>The event system's selected object.</summary>
        public GameObject selectedObject
        {
            get { return eventSystem.selected; }
            set { eventSystem.selected = value; }
        }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public Vector2 delta;
        public Camera pressEventCamera;
        public GameObject pointerDrag;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        /// <summary>Calls the entries of this event type, unless the trigger is disabled or inactive.</summary>
        internal void Execute(EventTriggerType type, BaseEventData data)
        {
            if (!isActiveAndEnabled)
                return;
            foreach (var entry in triggers.ToArray())
            {
                if (entry.eventID == type)
                    entry.callback.Invoke(data);
            }
        }
    }
}
