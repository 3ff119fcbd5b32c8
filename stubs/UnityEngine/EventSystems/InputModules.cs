// Stand-in for the input modules of UnityEngine.EventSystems (BaseInputModule, PointerInputModule,
// StandaloneInputModule, TouchInputModule; engine not available): pointer data from Input, the
// protected helpers the tree's *InputModuleEx classes build on, enter/exit and drag delivery.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    [RequireComponent(typeof(EventSystem))]
    public abstract partial class BaseInputModule : UIBehaviour
    {
        protected List<RaycastResult> m_RaycastResultCache = new List<RaycastResult>();
        private EventSystem m_EventSystem;

        protected EventSystem eventSystem
        {
            get { return m_EventSystem != null ? m_EventSystem : (m_EventSystem = GetComponent<EventSystem>()); }
        }

        public abstract void Process();
        public virtual bool IsModuleSupported() { return true; }
        public virtual bool ShouldActivateModule() { return enabled && gameObject.activeInHierarchy; }
        public virtual void ActivateModule() { }
        public virtual void DeactivateModule() { }
        public virtual void UpdateModule() { }
        public virtual bool IsPointerOverGameObject(int pointerId) { return false; }

        protected static RaycastResult FindFirstRaycast(List<RaycastResult> candidates)
        {
            foreach (var r in candidates)
                if (r.gameObject != null) return r;
            return new RaycastResult();
        }

        protected static MoveDirection DetermineMoveDirection(float x, float y, float deadZone)
        {
            if (new Vector2(x, y).sqrMagnitude < deadZone * deadZone) return MoveDirection.None;
            if (Mathf.Abs(x) > Mathf.Abs(y)) return x > 0 ? MoveDirection.Right : MoveDirection.Left;
            return y > 0 ? MoveDirection.Up : MoveDirection.Down;
        }

        protected virtual AxisEventData GetAxisEventData(float x, float y, float moveDeadZone)
        {
            // A new AxisEventData comes back on every call, unlike Unity, which resets and returns
            // one cached instance, so here a later call never overwrites an earlier result.
            var data = new AxisEventData(eventSystem);
            data.moveVector = new Vector2(x, y);
            data.moveDir = DetermineMoveDirection(x, y, moveDeadZone);
            return data;
        }

        /// <summary>
        /// Also a new object on every call, where Unity resets and reuses one cached BaseEventData.
        /// </summary>
        protected virtual BaseEventData GetBaseEventData() { return new BaseEventData(eventSystem); }

        // Sends exit to the old hovered chain and enter to the new one, up to their common parent.
        protected void HandlePointerExitAndEnter(PointerEventData data, GameObject newEnterTarget)
        {
            if (data.pointerEnter == newEnterTarget && newEnterTarget != null)
                return;
            var newChain = new List<GameObject>();
            for (var t = newEnterTarget == null ? null : newEnterTarget.transform; t != null; t = t.parent)
                newChain.Add(t.gameObject);
            for (int i = data.hovered.Count - 1; i >= 0; i--)
            {
                var go = data.hovered[i];
                if (newChain.Contains(go)) continue;
                ExecuteEvents.Execute(go, data, ExecuteEvents.pointerExitHandler);
                data.hovered.RemoveAt(i);
            }
            data.pointerEnter = newEnterTarget;
            foreach (var go in newChain)
            {
                if (data.hovered.Contains(go)) continue;
                ExecuteEvents.Execute(go, data, ExecuteEvents.pointerEnterHandler);
                data.hovered.Add(go);
            }
        }
    }

    public abstract partial class PointerInputModule : BaseInputModule
    {
        public const int kMouseLeftId = -1;
        public const int kMouseRightId = -2;
        public const int kMouseMiddleId = -3;

        protected Dictionary<int, PointerEventData> m_PointerData = new Dictionary<int, PointerEventData>();
        private readonly MouseState m_MouseState = new MouseState();

        public class MouseButtonEventData
        {
            public PointerEventData.FramePressState buttonState;
            public PointerEventData buttonData;

            public bool PressedThisFrame()
            {
                return buttonState == PointerEventData.FramePressState.Pressed || buttonState == PointerEventData.FramePressState.PressedAndReleased;
            }

            public bool ReleasedThisFrame()
            {
                return buttonState == PointerEventData.FramePressState.Released || buttonState == PointerEventData.FramePressState.PressedAndReleased;
            }
        }

        protected class ButtonState
        {
            public PointerEventData.InputButton button;
            public MouseButtonEventData eventData = new MouseButtonEventData();
        }

        protected class MouseState
        {
            private readonly List<ButtonState> m_TrackedButtons = new List<ButtonState>();

            public bool AnyPressesThisFrame() { return m_TrackedButtons.Exists(b => b.eventData.PressedThisFrame()); }
            public bool AnyReleasesThisFrame() { return m_TrackedButtons.Exists(b => b.eventData.ReleasedThisFrame()); }

            public ButtonState GetButtonState(PointerEventData.InputButton button)
            {
                var state = m_TrackedButtons.Find(b => b.button == button);
                if (state == null)
                {
                    state = new ButtonState { button = button };
                    m_TrackedButtons.Add(state);
                }
                return state;
            }

            public void SetButtonState(PointerEventData.InputButton button, PointerEventData.FramePressState stateForMouseButton, PointerEventData data)
            {
                var state = GetButtonState(button);
                state.eventData.buttonState = stateForMouseButton;
                state.eventData.buttonData = data;
            }
        }

        protected bool GetPointerData(int id, out PointerEventData data, bool create)
        {
            if (m_PointerData.TryGetValue(id, out data) || !create)
                return false;
            data = new PointerEventData(eventSystem) { pointerId = id };
            m_PointerData.Add(id, data);
            return true;
        }

        protected void RemovePointerData(PointerEventData data)
        {
            m_PointerData.Remove(data.pointerId);
        }

        private void RaycastInto(PointerEventData data)
        {
            eventSystem.RaycastAll(data, m_RaycastResultCache);
            data.pointerCurrentRaycast = FindFirstRaycast(m_RaycastResultCache);
            m_RaycastResultCache.Clear();
        }

        protected PointerEventData GetTouchPointerEventData(Touch input, out bool pressed, out bool released)
        {
            PointerEventData data;
            bool created = GetPointerData(input.fingerId, out data, true);
            data.Reset();
            pressed = created || input.phase == TouchPhase.Began;
            released = input.phase == TouchPhase.Canceled || input.phase == TouchPhase.Ended;
            // Delta is zeroed only for a newly created pointer, unlike Unity, which also zeroes it
            // on TouchPhase.Began, so here a Began touch that reuses a stored fingerId reports the
            // jump from that finger's last position.
            data.delta = created ? Vector2.zero : input.position - data.position;
            data.position = input.position;
            data.button = PointerEventData.InputButton.Left;
            // A cancelled touch is still raycast here, whereas Unity gives it an empty
            // pointerCurrentRaycast.
            RaycastInto(data);
            return data;
        }

        protected virtual MouseState GetMousePointerEventData()
        {
            return GetMousePointerEventData(0);
        }

        // The left, right and middle buttons share one position and raycast.
        protected virtual MouseState GetMousePointerEventData(int id)
        {
            PointerEventData left;
            bool created = GetPointerData(kMouseLeftId, out left, true);
            left.Reset();
            Vector2 pos = Input.mousePosition;
            left.delta = created ? Vector2.zero : pos - left.position;
            left.position = pos;
            // Always zero here, unlike Unity, which reads Input.mouseScrollDelta, so scroll is
            // never reported; a locked cursor also keeps its real position instead of Unity's (-1,
            // -1) with zero delta.
            left.scrollDelta = Vector2.zero;
            left.button = PointerEventData.InputButton.Left;
            RaycastInto(left);

            var ids = new[] { kMouseLeftId, kMouseRightId, kMouseMiddleId };
            for (int i = 0; i < 3; i++)
            {
                PointerEventData data;
                GetPointerData(ids[i], out data, true);
                if (i > 0)
                {
                    data.Reset();
                    data.position = left.position;
                    data.delta = left.delta;
                    // Unity's copy also takes scrollDelta and pointerEnter from the left data;
                    // here the right and middle data keep their own pointerEnter.
                    data.pointerCurrentRaycast = left.pointerCurrentRaycast;
                    data.button = (PointerEventData.InputButton)i;
                }
                m_MouseState.SetButtonState((PointerEventData.InputButton)i, StateForMouseButton(i), data);
            }
            return m_MouseState;
        }

        private static PointerEventData.FramePressState StateForMouseButton(int buttonId)
        {
            bool pressed = Input.GetMouseButtonDown(buttonId), released = Input.GetMouseButtonUp(buttonId);
            if (pressed && released) return PointerEventData.FramePressState.PressedAndReleased;
            if (pressed) return PointerEventData.FramePressState.Pressed;
            if (released) return PointerEventData.FramePressState.Released;
            return PointerEventData.FramePressState.NotChanged;
        }

        protected virtual void ProcessMove(PointerEventData pointerEvent)
        {
            // Unity passes null here while Cursor.lockState is Locked, so only exits are sent;
            // this stub always uses the raycast hit, and ProcessDrag likewise ignores the lock.
            HandlePointerExitAndEnter(pointerEvent, pointerEvent.pointerCurrentRaycast.gameObject);
        }

        // Starts a drag once the pointer moved past the drag threshold, then sends drag events; a
        // drag cancels the pending click.
        protected virtual void ProcessDrag(PointerEventData pointerEvent)
        {
            if (!pointerEvent.IsPointerMoving() || pointerEvent.pointerDrag == null)
                return;
            if (!pointerEvent.dragging)
            {
                float threshold = eventSystem.pixelDragThreshold;
                if (pointerEvent.useDragThreshold && (pointerEvent.pressPosition - pointerEvent.position).sqrMagnitude < threshold * threshold)
                    return;
                ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.beginDragHandler);
                pointerEvent.dragging = true;
            }
            if (pointerEvent.pointerPress != pointerEvent.pointerDrag)
            {
                ExecuteEvents.Execute(pointerEvent.pointerPress, pointerEvent, ExecuteEvents.pointerUpHandler);
                pointerEvent.eligibleForClick = false;
                pointerEvent.pointerPress = null;
                pointerEvent.rawPointerPress = null;
            }
            ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.dragHandler);
        }

        public override bool IsPointerOverGameObject(int pointerId)
        {
            PointerEventData data;
            return m_PointerData.TryGetValue(pointerId, out data) && data.pointerEnter != null;
        }

        // Clears the selection when the press lands on something that cannot be selected.
        protected void DeselectIfSelectionChanged(GameObject currentOverGo, BaseEventData pointerEvent)
        {
            var selectHandlerGO = ExecuteEvents.GetEventHandler<ISelectHandler>(currentOverGo);
            if (selectHandlerGO != eventSystem.currentSelectedGameObject)
                eventSystem.SetSelectedGameObject(null, pointerEvent);
        }
    }

    public partial class StandaloneInputModule : PointerInputModule
    {
        [SerializeField] private string m_HorizontalAxis = "Horizontal";
        [SerializeField] private string m_VerticalAxis = "Vertical";
        [SerializeField] private string m_SubmitButton = "Submit";
        [SerializeField] private string m_CancelButton = "Cancel";
        [SerializeField] private float m_InputActionsPerSecond = 10;

        public string horizontalAxis { get { return m_HorizontalAxis; } set { m_HorizontalAxis = value; } }
        public string verticalAxis { get { return m_VerticalAxis; } set { m_VerticalAxis = value; } }
        public string submitButton { get { return m_SubmitButton; } set { m_SubmitButton = value; } }
        public string cancelButton { get { return m_CancelButton; } set { m_CancelButton = value; } }
        public float inputActionsPerSecond { get { return m_InputActionsPerSecond; } set { m_InputActionsPerSecond = value; } }

        // The tree's StandaloneInputModuleEx does the processing.
        public override void Process() { }
    }

    public partial class TouchInputModule : PointerInputModule
    {
        // The tree's TouchInputModuleEx does the processing.
        public override void Process() { }
    }
}
