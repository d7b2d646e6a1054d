// Stand-in for UnityEngine.EventSystems: pointer event data, the click and pointer-up handler
// interfaces, EventTrigger's overridable pointer callbacks (pointer-up runs its PointerUp entries),
// and an EventSystem with no raycasters (nothing is hit headless; the host taps buttons and toggles
// by calling OnPointerClick, and lets go of a slider by calling OnPointerUp).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public abstract class AbstractEventData
    {
    }

    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        void OnEnable()
        {
            if (current == null)
            {
                current = this;
            }
        }

        void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }

        /// <summary>
        /// There are no raycasters headless, so nothing is hit.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
        }
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public enum EventTriggerType
    {
        PointerUp
    }

    /// <summary>
    /// Runs the entries set for an event (in a prefab: a slider's PointerUp) when it gets it.
    /// </summary>
    public class EventTrigger : MonoBehaviour, IPointerUpHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        public virtual void OnPointerDown(PointerEventData eventData)
        {
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            foreach (Entry entry in triggers)
            {
                if (entry.eventID == EventTriggerType.PointerUp)
                {
                    entry.callback.Invoke(eventData);
                }
            }
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
        }
    }
}
