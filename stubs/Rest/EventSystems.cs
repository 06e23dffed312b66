// Stand-in for the Unity engine: UnityEngine.EventSystems (pointer events; the host sends them through EventSystem).
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Start() { }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current => FindObjectOfType<EventSystem>();

        // Host side: one pointer. Each call returns false, and sends nothing, while the current EventSystem
        // is disabled. As in Unity, an event goes to the first object, from the target up through its
        // parents, that has a handler for it.
        static GameObject _pressed;
        static PointerEventData _pointer;
        static bool _dragging;

        static bool Blocked
        {
            get
            {
                var system = current;
                return system != null && !system.enabled;
            }
        }

        public static bool Send<T>(GameObject target, Action<T> call) where T : IEventSystemHandler
        {
            if (Blocked)
                return false;
            var handlers = new List<T>();
            for (var t = target.transform; t != null && handlers.Count == 0; t = t.parent)
                foreach (var h in t.gameObject.GetComponents<T>())
                    if (!(h is Behaviour b) || b.isActiveAndEnabled)
                        handlers.Add(h);
            foreach (var h in handlers)
                call(h);
            return true;
        }

        public static bool Down(GameObject target, Vector2 position)
        {
            _pointer = new PointerEventData { position = position };
            _dragging = false;
            _pressed = Send<IPointerDownHandler>(target, h => h.OnPointerDown(_pointer)) ? target : null;
            return _pressed != null;
        }

        // Moves the held pointer; the first move begins a drag.
        public static bool DragBy(Vector2 delta)
        {
            if (_pressed == null || Blocked)
                return false;
            // Any first move begins the drag here, however small; Unity begins a drag only once
            // the pointer has moved past the event system's drag threshold.
            if (!_dragging)
            {
                _pointer.delta = Vector2.zero;
                Send<IBeginDragHandler>(_pressed, h => h.OnBeginDrag(_pointer));
                _dragging = true;
            }
            _pointer.delta = delta;
            _pointer.position = _pointer.position + delta;
            return Send<IDragHandler>(_pressed, h => h.OnDrag(_pointer));
        }

        // Releases the held pointer: ends a drag, or else clicks.
        public static bool Up()
        {
            var target = _pressed;
            if (target == null || !Send<IPointerUpHandler>(target, h => h.OnPointerUp(_pointer)))
                return false;
            _pressed = null;
            _pointer.delta = Vector2.zero;
            if (_dragging)
                return Send<IEndDragHandler>(target, h => h.OnEndDrag(_pointer));
            return Send<IPointerClickHandler>(target, h => h.OnPointerClick(_pointer));
        }

        public static bool Click(GameObject target, Vector2 position)
        {
            return Down(target, position) && Up();
        }
    }
}
