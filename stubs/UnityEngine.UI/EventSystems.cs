// Stand-in for Unity's UnityEngine.EventSystems (EventSystem, event data, handler interfaces, ExecuteEvents, input modules): not Unity's code; only the members the game calls.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public enum MoveDirection { Left, Up, Right, Down, None }

    public abstract class AbstractEventData
    {
        public virtual bool used { get; private set; }
        public virtual void Use() => used = true;
        public virtual void Reset() => used = false;
    }

    public class BaseEventData : AbstractEventData
    {
        protected readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem) => m_EventSystem = eventSystem;

        public BaseInputModule currentInputModule => m_EventSystem != null ? m_EventSystem.currentInputModule : null;

        public GameObject selectedObject
        {
            get => m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null;
            set => m_EventSystem?.SetSelectedGameObject(value, this);
        }
    }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 moveVector { get; set; }
        public MoveDirection moveDir { get; set; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject lastPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public List<GameObject> hovered = new List<GameObject>();
        public bool eligibleForClick { get; set; }
        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public float clickTime { get; set; }
        public int clickCount { get; set; }
        public bool dragging { get; set; }
        public InputButton button { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public float distance;
        public int index;
        public int depth;
        public int sortingOrder;
        public Vector2 screenPosition;
        public bool isValid => gameObject != null;
        public void Clear() => this = default;
        public override string ToString() => gameObject == null ? "" : "Name: " + gameObject.name;
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface IUpdateSelectedHandler : IEventSystemHandler { void OnUpdateSelected(BaseEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static readonly EventFunction<IPointerEnterHandler> pointerEnterHandler = (h, d) => h.OnPointerEnter((PointerEventData)d);
        public static readonly EventFunction<IPointerExitHandler> pointerExitHandler = (h, d) => h.OnPointerExit((PointerEventData)d);
        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown((PointerEventData)d);
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp((PointerEventData)d);
        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick((PointerEventData)d);
        public static readonly EventFunction<IDragHandler> dragHandler = (h, d) => h.OnDrag((PointerEventData)d);
        public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, d) => h.OnEndDrag((PointerEventData)d);
        public static readonly EventFunction<ISelectHandler> selectHandler = (h, d) => h.OnSelect(d);
        public static readonly EventFunction<IDeselectHandler> deselectHandler = (h, d) => h.OnDeselect(d);
        public static readonly EventFunction<IUpdateSelectedHandler> updateSelectedHandler = (h, d) => h.OnUpdateSelected(d);
        public static readonly EventFunction<IMoveHandler> moveHandler = (h, d) => h.OnMove((AxisEventData)d);
        public static readonly EventFunction<ISubmitHandler> submitHandler = (h, d) => h.OnSubmit(d);
        public static readonly EventFunction<ICancelHandler> cancelHandler = (h, d) => h.OnCancel(d);

        static List<T> Handlers<T>(GameObject go) where T : IEventSystemHandler
        {
            var list = new List<T>();
            if (go == null || !go.activeInHierarchy)
            {
                return list;
            }
            foreach (var c in go.GetComponents<Component>())
            {
                if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled))
                {
                    list.Add(h);
                }
            }
            return list;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler => Handlers<T>(go).Count > 0;

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = Handlers<T>(target);
            foreach (var h in handlers)
            {
                try
                {
                    functor(h, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root != null ? root.transform : null; t != null; t = t.parent)
            {
                if (CanHandleEvent<T>(t.gameObject))
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (var t = root != null ? root.transform : null; t != null; t = t.parent)
            {
                if (Execute(t.gameObject, eventData, callbackFunction))
                {
                    return t.gameObject;
                }
            }
            return null;
        }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();

        public static EventSystem current
        {
            // The most recently enabled or assigned system is current here. Unity keeps the first
            // enabled one current, and when assigned a system it never enabled it logs an error
            // instead of registering it.
            get => systems.Count > 0 ? systems[systems.Count - 1] : null;
            set
            {
                systems.Remove(value);
                if (value != null)
                {
                    systems.Add(value);
                }
            }
        }

        public GameObject firstSelectedGameObject;
        public bool sendNavigationEvents = true;
        public GameObject currentSelectedGameObject { get; private set; }
        public BaseInputModule currentInputModule { get; private set; }
        public bool alreadySelecting { get; private set; }
        /// <summary>
        /// Always true here, whereas Unity's EventSystem tracks application focus and reports false
        /// while the application lacks it.
        /// </summary>
        public bool isFocused => true;

        protected override void OnEnable() => current = this;

        protected override void OnDisable() => systems.Remove(this);

        protected override void Start()
        {
            if (currentSelectedGameObject == null && firstSelectedGameObject != null)
            {
                SetSelectedGameObject(firstSelectedGameObject);
            }
        }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            if (selected == currentSelectedGameObject)
            {
                return;
            }
            alreadySelecting = true;
            try
            {
                ExecuteEvents.Execute(currentSelectedGameObject, pointer, ExecuteEvents.deselectHandler);
                currentSelectedGameObject = selected;
                ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
            }
            finally
            {
                alreadySelecting = false;
            }
        }

        // Hits every active Graphic marked as raycast target whose rectangle holds the pointer; topmost first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            // Only the Graphic list is consulted here, so no raycaster components are needed and
            // physics objects are never hit. Unity gathers and sorts results from each enabled
            // raycaster, graphic and physics alike.
            foreach (var g in Graphic.Hit(eventData.position))
            {
                raycastResults.Add(new RaycastResult { gameObject = g.gameObject, depth = g.Depth, sortingOrder = g.SortingOrder, screenPosition = eventData.position, index = raycastResults.Count });
            }
        }

        public bool IsPointerOverGameObject() => currentInputModule != null && currentInputModule.IsPointerOverGameObject(PointerInputModule.kMouseLeftId);

        protected virtual void Update()
        {
            if (current != this)
            {
                return;
            }
            // The first active module on this object is picked and processed here. Unity also
            // ticks each module, asks whether a module should activate, and calls the activate and
            // deactivate methods when it switches modules.
            if (currentInputModule == null || !currentInputModule.IsActive())
            {
                currentInputModule = null;
                foreach (var m in GetComponents<BaseInputModule>())
                {
                    if (m.IsActive())
                    {
                        currentInputModule = m;
                        break;
                    }
                }
            }
            currentInputModule?.Process();
        }
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        protected List<RaycastResult> m_RaycastResultCache = new List<RaycastResult>();
        EventSystem m_EventSystem;

        protected EventSystem eventSystem => m_EventSystem != null ? m_EventSystem : (m_EventSystem = GetComponent<EventSystem>());

        public abstract void Process();

        public virtual bool IsPointerOverGameObject(int pointerId) => false;

        protected static RaycastResult FindFirstRaycast(List<RaycastResult> candidates)
        {
            foreach (var r in candidates)
            {
                if (r.gameObject != null)
                {
                    return r;
                }
            }
            return new RaycastResult();
        }

        static List<GameObject> Chain(GameObject go)
        {
            var list = new List<GameObject>();
            for (var t = go != null ? go.transform : null; t != null; t = t.parent)
            {
                list.Add(t.gameObject);
            }
            return list;
        }

        // Sends exit to the objects the pointer left and enter to those it reached, up to their common parent.
        protected void HandlePointerExitAndEnter(PointerEventData data, GameObject newEnterTarget)
        {
            if (newEnterTarget == data.pointerEnter && newEnterTarget != null)
            {
                return;
            }
            var oldChain = Chain(data.pointerEnter);
            var newChain = Chain(newEnterTarget);
            foreach (var go in oldChain)
            {
                if (!newChain.Contains(go))
                {
                    ExecuteEvents.Execute(go, data, ExecuteEvents.pointerExitHandler);
                    data.hovered.Remove(go);
                }
            }
            data.pointerEnter = newEnterTarget;
            foreach (var go in newChain)
            {
                if (!oldChain.Contains(go))
                {
                    ExecuteEvents.Execute(go, data, ExecuteEvents.pointerEnterHandler);
                    data.hovered.Add(go);
                }
            }
        }

        protected AxisEventData GetAxisEventData(float x, float y, float moveDeadZone)
        {
            var data = new AxisEventData(eventSystem) { moveVector = new Vector2(x, y), moveDir = MoveDirection.None };
            if (x * x + y * y >= moveDeadZone * moveDeadZone)
            {
                data.moveDir = Math.Abs(x) > Math.Abs(y) ? (x > 0 ? MoveDirection.Right : MoveDirection.Left) : (y > 0 ? MoveDirection.Up : MoveDirection.Down);
            }
            return data;
        }

        protected BaseEventData GetBaseEventData() => new BaseEventData(eventSystem);
    }

    public abstract class PointerInputModule : BaseInputModule
    {
        public const int kMouseLeftId = -1;
        public const int kMouseRightId = -2;
        public const int kMouseMiddleId = -3;
        protected Dictionary<int, PointerEventData> m_PointerData = new Dictionary<int, PointerEventData>();

        protected bool GetPointerData(int id, out PointerEventData data, bool create)
        {
            if (!m_PointerData.TryGetValue(id, out data) && create)
            {
                data = new PointerEventData(eventSystem) { pointerId = id };
                m_PointerData[id] = data;
                return true;
            }
            return false;
        }

        public override bool IsPointerOverGameObject(int pointerId) => m_PointerData.TryGetValue(pointerId, out var d) && d.pointerEnter != null;

        protected virtual void ProcessMove(PointerEventData pointerEvent) => HandlePointerExitAndEnter(pointerEvent, pointerEvent.pointerCurrentRaycast.gameObject);

        protected virtual void ProcessDrag(PointerEventData pointerEvent)
        {
            if (pointerEvent.pointerDrag == null || (pointerEvent.delta.x == 0 && pointerEvent.delta.y == 0))
            {
                return;
            }
            // Here any nonzero movement while pressed starts a drag, with no drag threshold and no
            // begin-drag event. Unity waits until the pointer has moved the event system's pixel
            // drag threshold from the press position, and it sends begin-drag first.
            pointerEvent.dragging = true;
            pointerEvent.eligibleForClick = false;
            ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.dragHandler);
        }
    }

    // Reads the stand-in Input: "Horizontal"/"Vertical" axes move the selection, "Submit"/"Cancel" buttons, the left mouse button and Input.mousePosition drive the pointer.
    public class StandaloneInputModule : PointerInputModule
    {
        Vector2 m_LastMove;
        float m_NextMove;
        bool m_Pressed;

        public override void Process()
        {
            if (!eventSystem.isFocused)
            {
                return;
            }
            bool used = SendUpdateEventToSelectedObject();
            if (eventSystem.sendNavigationEvents)
            {
                if (!used)
                {
                    used |= SendMoveEventToSelectedObject();
                }
                if (!used)
                {
                    SendSubmitEventToSelectedObject();
                }
            }
            // Pointer input is handled after navigation here, whereas Unity's standalone module
            // handles touches or the mouse before the move and submit events.
            ProcessMouseEvent();
        }

        protected bool SendUpdateEventToSelectedObject()
        {
            if (eventSystem.currentSelectedGameObject == null)
            {
                return false;
            }
            var data = GetBaseEventData();
            ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.updateSelectedHandler);
            return data.used;
        }

        protected bool SendMoveEventToSelectedObject()
        {
            // Smoothed axes are read here, and a vector shorter than 0.5 counts as released.
            // Unity's module reads the raw axes, treats only a zero vector as released, and snaps
            // an axis to a full step on its button's first press.
            var move = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
            if (move.x * move.x + move.y * move.y < 0.25f)
            {
                m_LastMove = new Vector2(0, 0);
                return false;
            }
            float now = Time.unscaledTime;
            bool sameDir = move.x * m_LastMove.x + move.y * m_LastMove.y > 0;
            if (sameDir && now < m_NextMove)
            {
                return false;
            }
            m_NextMove = now + (sameDir ? 0.1f : 0.5f);
            m_LastMove = move;
            var axis = GetAxisEventData(move.x, move.y, 0.6f);
            if (axis.moveDir != MoveDirection.None)
            {
                ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, axis, ExecuteEvents.moveHandler);
            }
            return axis.used;
        }

        protected bool SendSubmitEventToSelectedObject()
        {
            if (eventSystem.currentSelectedGameObject == null)
            {
                return false;
            }
            var data = GetBaseEventData();
            if (Input.GetButtonDown("Submit"))
            {
                ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.submitHandler);
            }
            if (Input.GetButtonDown("Cancel"))
            {
                ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.cancelHandler);
            }
            return data.used;
        }

        protected void ProcessMouseEvent()
        {
            // Only the left button is tracked here and no scroll event is sent, whereas Unity's
            // module also handles the right and middle buttons and the scroll wheel.
            GetPointerData(kMouseLeftId, out var pd, true);
            var mouse = Input.mousePosition;
            var pos = new Vector2(mouse.x, mouse.y);
            pd.delta = new Vector2(pos.x - pd.position.x, pos.y - pd.position.y);
            pd.position = pos;
            eventSystem.RaycastAll(pd, m_RaycastResultCache);
            pd.pointerCurrentRaycast = FindFirstRaycast(m_RaycastResultCache);
            m_RaycastResultCache.Clear();
            var go = pd.pointerCurrentRaycast.gameObject;
            ProcessMove(pd);
            bool down = Input.GetMouseButton(0);
            if (down && !m_Pressed)
            {
                pd.eligibleForClick = true;
                pd.delta = new Vector2(0, 0);
                pd.dragging = false;
                pd.pressPosition = pos;
                pd.pointerPressRaycast = pd.pointerCurrentRaycast;
                if (ExecuteEvents.GetEventHandler<ISelectHandler>(go) != eventSystem.currentSelectedGameObject)
                {
                    eventSystem.SetSelectedGameObject(null, pd);
                }
                var pressed = ExecuteEvents.ExecuteHierarchy(go, pd, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
                float time = Time.unscaledTime;
                pd.clickCount = pressed == pd.lastPress && time - pd.clickTime < 0.3f ? pd.clickCount + 1 : 1;
                pd.clickTime = time;
                pd.pointerPress = pressed;
                pd.lastPress = pressed;
                pd.rawPointerPress = go;
                // No initialize-potential-drag event is sent to the drag target here, unlike
                // Unity, which sends it on press.
                pd.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
            }
            else if (down)
            {
                ProcessDrag(pd);
            }
            else if (m_Pressed)
            {
                ExecuteEvents.Execute(pd.pointerPress, pd, ExecuteEvents.pointerUpHandler);
                if (pd.pointerPress != null && pd.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(go) && pd.eligibleForClick)
                {
                    ExecuteEvents.Execute(pd.pointerPress, pd, ExecuteEvents.pointerClickHandler);
                }
                // No drop event is sent to the object under the pointer when a drag ends here,
                // unlike Unity, which sends drop before end-drag when no click fired.
                if (pd.pointerDrag != null && pd.dragging)
                {
                    ExecuteEvents.Execute(pd.pointerDrag, pd, ExecuteEvents.endDragHandler);
                }
                pd.eligibleForClick = false;
                pd.pointerPress = null;
                pd.rawPointerPress = null;
                pd.pointerDrag = null;
                pd.dragging = false;
            }
            m_Pressed = down;
        }
    }
}
