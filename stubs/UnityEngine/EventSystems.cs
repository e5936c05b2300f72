// Stand-in for the Unity engine: the event system (UnityEngine.EventSystems): the current EventSystem with its
// selection and input module, event data and the handler interfaces.
using UnityEngine;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        public BaseInputModule currentInputModule => GetComponent<BaseInputModule>();

        /// <summary>
        /// Only stores the object; Unity also sends deselect and select events to the old and new
        /// selection.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
        }

        private void OnEnable()
        {
            // The latest enabled EventSystem becomes current, and disabling it leaves none
            // current; Unity keeps a list of enabled systems and falls back to the first of them.
            current = this;
        }

        private void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }
    }

    public class BaseInput : MonoBehaviour
    {
        public Vector2 mousePosition => Input.mousePosition;
    }

    public abstract class BaseInputModule : MonoBehaviour
    {
        public BaseInput input => GetComponent<BaseInput>() ?? gameObject.AddComponent<BaseInput>();
    }

    public class StandaloneInputModule : BaseInputModule
    {
    }

    public class BaseEventData
    {
        private readonly EventSystem eventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            this.eventSystem = eventSystem;
        }

        public BaseInputModule currentInputModule => eventSystem.currentInputModule;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left,
            Right
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }

        public InputButton button { get; set; }

        /// <summary>
        /// Read-only in Unity (taken from the raycast); settable here, where nothing is raycast.
        /// </summary>
        public Camera pressEventCamera { get; set; }

        public GameObject pointerPress { get; set; }
    }
}
