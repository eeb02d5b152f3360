// Stands in for the Unity engine's UnityEngine.EventSystems (for running the game's scripts here):
// the pointer and drag handler interfaces, the event data, EventSystem and ExecuteEvents. The
// engine's input module is replaced by PointerInput, through which the host delivers clicks,
// presses, moves and releases over named objects.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }

        public bool used { get; private set; }

        public void Use() { used = true; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position;
        public Vector2 delta;
        public Vector2 pressPosition;
        public GameObject pointerEnter;
        public GameObject pointerPress;
        public GameObject pointerDrag;
        public bool dragging;
        public bool eligibleForClick;
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class UIBehaviour : MonoBehaviour
    {
        public bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();

        public static EventSystem current
        {
            get { return systems.Count > 0 ? systems[0] : null; }
        }

        void OnEnable() { systems.Add(this); }

        void OnDisable() { systems.Remove(this); }

        /// <summary>The UI objects under the pointer: the object the host put under it
        /// (Input.objectUnderPointer) and those of its parents that draw a raycast target,
        /// nearest first, unless a CanvasGroup above blocks raycasts.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            GameObject over = Input.objectUnderPointer;
            if (over == null || !over.activeInHierarchy || PointerInput.RaycastsBlocked(over)) return;
            for (Transform t = over.transform; t != null; t = t.parent)
            {
                Graphic g = t.gameObject.GetComponent<Graphic>();
                if (g != null && g.raycastTarget && g.isActiveAndEnabled)
                    raycastResults.Add(new RaycastResult { gameObject = t.gameObject });
            }
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick((PointerEventData)d);
        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown((PointerEventData)d);
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp((PointerEventData)d);
        public static readonly EventFunction<IPointerExitHandler> pointerExitHandler = (h, d) => h.OnPointerExit((PointerEventData)d);
        public static readonly EventFunction<IBeginDragHandler> beginDragHandler = (h, d) => h.OnBeginDrag((PointerEventData)d);
        public static readonly EventFunction<IDragHandler> dragHandler = (h, d) => h.OnDrag((PointerEventData)d);
        public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, d) => h.OnEndDrag((PointerEventData)d);

        static List<T> Handlers<T>(GameObject target) where T : IEventSystemHandler
        {
            var found = new List<T>();
            if (target == null || !target.activeInHierarchy) return found;
            foreach (Component c in target.GetComponents<Component>())
            {
                var b = c as Behaviour;
                if (c is T && (b == null || b.isActiveAndEnabled)) found.Add((T)(object)c);
            }
            return found;
        }

        /// <summary>Sends the event to every active and enabled handler on the object; a handler
        /// that throws is logged and the others still run. True when there was a handler.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = Handlers<T>(target);
            foreach (T handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                }
            }
            return handlers.Count > 0;
        }

        /// <summary>The object itself or its nearest parent that handles T.</summary>
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root == null ? null : root.transform; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }

        /// <summary>Sends the event to the object or its nearest parent that handles it, and
        /// returns that object.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            GameObject handler = GetEventHandler<T>(root);
            if (handler != null) Execute(handler, eventData, callbackFunction);
            return handler;
        }
    }

    /// <summary>The host's pointer: what the engine's input module does with a mouse over an
    /// object. Each call sets Input (position, button, object under the pointer) and sends the UI
    /// events the engine would send for it. A drag is Press, then Move once or more over later
    /// frames, then Release; Click is a press and release in one go.</summary>
    public static class PointerInput
    {
        static PointerEventData pointer;

        /// <summary>Where the object lies on the screen: the centre of its rect on a canvas
        /// without camera (screen pixels), else as the canvas's camera or the main camera sees it.</summary>
        public static Vector2 ScreenPoint(GameObject target)
        {
            Transform t = target.transform;
            var rt = t as RectTransform;
            Vector3 world = rt != null ? t.TransformPoint(rt.rect.center) : t.position;
            Canvas canvas = target.GetComponentInParent<Canvas>();
            Camera cam = canvas != null ? canvas.rootCanvas.worldCamera : Camera.main;
            if (canvas != null && cam == null) return world;
            return cam != null ? (Vector2)cam.WorldToScreenPoint(world) : (Vector2)world;
        }

        /// <summary>True when a CanvasGroup on the object or above it lets no raycast through.</summary>
        public static bool RaycastsBlocked(GameObject target)
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.gameObject.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && !g.blocksRaycasts) return true;
            }
            return false;
        }

        /// <summary>A click on the object: pointer down, up and click as the engine sends them.
        /// False when the object is inactive, behind a CanvasGroup that blocks raycasts, or
        /// nothing on it or above it takes pointer events.</summary>
        public static bool Click(GameObject target)
        {
            if (target == null || !target.activeInHierarchy || RaycastsBlocked(target)) return false;
            var data = new PointerEventData(EventSystem.current);
            data.position = data.pressPosition = ScreenPoint(target);
            data.pointerEnter = target;
            data.eligibleForClick = true;
            GameObject press = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            if (press == null) press = clickHandler;
            data.pointerPress = press;
            if (press == null) return false;
            ExecuteEvents.Execute(press, data, ExecuteEvents.pointerUpHandler);
            if (press == clickHandler) ExecuteEvents.Execute(press, data, ExecuteEvents.pointerClickHandler);
            return true;
        }

        /// <summary>The mouse button goes down over the object (null: over nothing).</summary>
        public static void Press(GameObject over)
        {
            Press(over == null ? (Vector2)Input.mousePosition : ScreenPoint(over), over);
        }

        public static void Press(Vector2 position, GameObject over)
        {
            if (over != null && (!over.activeInHierarchy || RaycastsBlocked(over))) over = null;
            Enter(position, over);
            Input.SetMouse(position, true);
            pointer.pressPosition = position;
            pointer.delta = new Vector2();
            pointer.eligibleForClick = true;
            pointer.dragging = false;
            GameObject press = ExecuteEvents.ExecuteHierarchy(over, pointer, ExecuteEvents.pointerDownHandler);
            pointer.pointerPress = press != null ? press : ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            pointer.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
        }

        /// <summary>The mouse moves onto the object (the button stays as it is).</summary>
        public static void Move(GameObject over)
        {
            Move(over == null ? (Vector2)Input.mousePosition : ScreenPoint(over), over);
        }

        public static void Move(Vector2 position, GameObject over)
        {
            if (over != null && (!over.activeInHierarchy || RaycastsBlocked(over))) over = null;
            Enter(position, over);
            Input.SetMouse(position, Input.GetMouseButton(0));
            if (!Input.GetMouseButton(0) || pointer.pointerDrag == null || pointer.delta == new Vector2()) return;
            if (!pointer.dragging)
            {
                ExecuteEvents.Execute(pointer.pointerDrag, pointer, ExecuteEvents.beginDragHandler);
                pointer.dragging = true;
                pointer.eligibleForClick = false;
                if (pointer.pointerPress != pointer.pointerDrag)
                {
                    ExecuteEvents.Execute(pointer.pointerPress, pointer, ExecuteEvents.pointerUpHandler);
                    pointer.pointerPress = null;
                }
            }
            ExecuteEvents.Execute(pointer.pointerDrag, pointer, ExecuteEvents.dragHandler);
        }

        /// <summary>The mouse button comes up over the object: pointer up, a click when it is
        /// released where it was pressed without a drag, and the end of a drag.</summary>
        public static void Release(GameObject over)
        {
            Release(over == null ? (Vector2)Input.mousePosition : ScreenPoint(over), over);
        }

        public static void Release(Vector2 position, GameObject over)
        {
            if (over != null && (!over.activeInHierarchy || RaycastsBlocked(over))) over = null;
            Enter(position, over);
            Input.SetMouse(position, false);
            ExecuteEvents.Execute(pointer.pointerPress, pointer, ExecuteEvents.pointerUpHandler);
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            if (pointer.eligibleForClick && pointer.pointerPress != null && pointer.pointerPress == clickHandler)
                ExecuteEvents.Execute(pointer.pointerPress, pointer, ExecuteEvents.pointerClickHandler);
            if (pointer.dragging)
                ExecuteEvents.Execute(pointer.pointerDrag, pointer, ExecuteEvents.endDragHandler);
            pointer.pointerPress = null;
            pointer.pointerDrag = null;
            pointer.dragging = false;
            pointer.eligibleForClick = false;
        }

        // Moves the pointer and sends pointer-exit to the objects it leaves.
        static void Enter(Vector2 position, GameObject over)
        {
            if (pointer == null) pointer = new PointerEventData(EventSystem.current) { position = position };
            pointer.delta = position - pointer.position;
            pointer.position = position;
            GameObject old = pointer.pointerEnter;
            for (Transform t = old == null ? null : old.transform; t != null; t = t.parent)
            {
                if (over != null && over.transform.IsChildOf(t)) break;
                ExecuteEvents.Execute(t.gameObject, pointer, ExecuteEvents.pointerExitHandler);
            }
            pointer.pointerEnter = over;
            Input.objectUnderPointer = over;
        }
    }
}
