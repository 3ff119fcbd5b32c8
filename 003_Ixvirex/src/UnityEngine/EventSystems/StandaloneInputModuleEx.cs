/*
 * Rewrites the standalone module's per-frame processing. Process first sends an update-selected
 * event. If navigation is enabled and nothing used that event, it sends a move event, and if that
 * is also unused, submit and cancel. Mouse events are handled afterwards in every case. A set of
 * allowed GameObjects can limit which objects may be pressed: while the set is not empty, a press
 * whose nearest event handler is outside it is recorded but given no press or drag target. Move
 * events are rate-limited through m_NextActionTime, which each allowed move attempt pushes
 * forward.
 */
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class StandaloneInputModuleEx : StandaloneInputModule, ITeachInputModule {

        #region ### Fields ###
        /// <summary>
        /// Unscaled time after which a held axis may send the next move event; starting at zero
        /// lets the first move through at once.
        /// </summary>
        protected float m_NextActionTime = 0f;

        /// <summary>
        /// Objects whose presses are let through; an empty set turns the filter off. Adding the
        /// same object twice keeps one entry.
        /// </summary>
        protected HashSet<GameObject> mAllowList = new HashSet<GameObject>();

        #endregion

        #region ### Properties ###

        #endregion

        #region ### Event ###

        #endregion

        #region ### Unity Function ###

        #endregion

        #region ### Interface ###
        public void AddAllowList(GameObject buttonGo) {
            mAllowList.Add(buttonGo);
        }

        public void RemoveAllowList(GameObject buttonGo) {
            mAllowList.Remove(buttonGo);
        }

        public void ClearAllowList() {
            mAllowList.Clear();
        }

        public void DebugAllowList() {
        }

        /// <summary>
        /// Scans the allow list and returns false only when go is in it, so true means the press
        /// must be blocked.
        /// </summary>
        private bool IsExclude(GameObject go) {
            foreach (var v in mAllowList) {
                if (v == go) {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region ### Operation ###

        /// <summary>
        /// On the frame an axis button goes down, any nonzero component is pushed to a full -1 or
        /// 1, so a light tap still navigates. Example: a raw x of 0.3 on the press frame becomes 1.
        /// On held frames the raw value passes through unchanged.
        /// </summary>
        protected virtual Vector2 GetRawMoveVector() {
            Vector2 move = new Vector2(Input.GetAxisRaw(horizontalAxis), Input.GetAxisRaw(verticalAxis));

            if (Input.GetButtonDown(horizontalAxis)) {
                if (move.x < 0) { move.x = -1f; }
                if (move.x > 0) { move.x = 1f; }
            }
            if (Input.GetButtonDown(verticalAxis)) {
                if (move.y < 0) { move.y = -1f; }
                if (move.y > 0) { move.y = 1f; }
            }
            return move;
        }

        /// <summary>
        /// A move is allowed on the frame either axis button goes down, or once unscaled time is
        /// past m_NextActionTime. Example: at 10 actions per second, after a move at 2.0 the next
        /// held move waits until after 2.1.
        /// </summary>
        protected virtual bool AllowMoveEventProcessing (float time) {
            bool allow = Input.GetButtonDown(horizontalAxis);

            allow |= Input.GetButtonDown(verticalAxis);

            allow |= time > m_NextActionTime;

            return allow;
        }


        /// <summary>
        /// Send update event to the currently selected object.
        /// </summary>
        protected bool SendUpdateEventToSelectedObject() {
            // With no selected object there is nothing to update; returning false lets Process go
            // on to move and submit.
            if (eventSystem.currentSelectedGameObject == null) {
                return false;
            }

            var data = GetBaseEventData();
            ExecuteEvents.Execute<IUpdateSelectedHandler> (eventSystem.currentSelectedGameObject, data, ExecuteEvents.updateSelectedHandler);
            // data.used tells Process whether the selected object used the update, which skips
            // move and submit for this frame.
            return data.used;
        }

        /// <summary>
        /// Send a move event to the currently selected object.
        /// </summary>
        protected bool SendMoveEventToSelectedObject() {
            float time = Time.unscaledTime;
            
            if (!AllowMoveEventProcessing(time)) {
                return false;
            }
            Vector2 movement = GetRawMoveVector ();
            // 0.6 is passed as the dead zone for the move direction. The event is only sent when
            // either raw component is nonzero.
            var axisEventData = GetAxisEventData (movement.x, movement.y, 0.6f);
            if (!Mathf.Approximately (axisEventData.moveVector.x, 0f)
                || !Mathf.Approximately (axisEventData.moveVector.y, 0f)) {
                ExecuteEvents.Execute<IMoveHandler> (eventSystem.currentSelectedGameObject, axisEventData,
                    ExecuteEvents.moveHandler);
            }
            // The next allowed time advances on every call that passes the check, even when no
            // move was sent because the axes were centred. Example: at 10 per second, time 5.0
            // gives 5.1. At 0 per second the float division gives infinity, so only a fresh button
            // press allows another move.
            m_NextActionTime = time + 1f / inputActionsPerSecond;
            return axisEventData.used;
        }

        /// <summary>
        /// If submit and cancel both go down in one frame, both run on the same event data, submit
        /// first.
        /// </summary>
        protected bool SendSubmitEventToSelectedObject() {
            if (eventSystem.currentSelectedGameObject == null) {
                return false;
            }

            var data = GetBaseEventData();
            if (Input.GetButtonDown(submitButton)) {
                ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.submitHandler);
            }

            if (Input.GetButtonDown(cancelButton)) {
                ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.cancelHandler);
            }
            return data.used;
        }

        /// <summary>
        /// Process the current mouse press.
        /// Mouse Downに経路追記
        /// </summary>
        protected void ProcessMousePress(PointerInputModule.MouseButtonEventData data) {
            var pointerEvent = data.buttonData;
            var currentOverGo = pointerEvent.pointerCurrentRaycast.gameObject;
            float timeNow = Time.unscaledTime;

            // PointerDown notification
            if (data.PressedThisFrame()) {
                pointerEvent.eligibleForClick = true;
                pointerEvent.delta = Vector2.zero;
                pointerEvent.dragging = false;
                pointerEvent.useDragThreshold = true;
                pointerEvent.pressPosition = pointerEvent.position;
                pointerEvent.pointerPressRaycast = pointerEvent.pointerCurrentRaycast;

                // This runs before the allow-list check, so a blocked press still clears the
                // selection when it lands on a different object.
                DeselectIfSelectionChanged(currentOverGo, pointerEvent);

                // allow list
                if (mAllowList.Count > 0) {
                    // The filter looks at the nearest object up the hierarchy that has any event
                    // handler, and that object must be in the set. A press on something with no
                    // handler at all is not filtered. A blocked press still records clickTime,
                    // rawPointerPress and clickCount 1, but gets no pointer-down and no stored
                    // drag handler.
                    GameObject evHandler = ExecuteEvents.GetEventHandler<IEventSystemHandler>(currentOverGo);
                    if (evHandler != null && IsExclude(evHandler)) {
                        pointerEvent.clickCount = 1;
                        pointerEvent.pointerPress = null;
                        pointerEvent.rawPointerPress = currentOverGo;
                        pointerEvent.clickTime = timeNow;
                        return;
                    }
                }

                // Walks up from the hit object and returns the one that handled pointer-down, or
                // null if none did.
                var newPressed = ExecuteEvents.ExecuteHierarchy(currentOverGo, pointerEvent, ExecuteEvents.pointerDownHandler);

                // We didn't find a press handler, so we search for a click handler.
                if (newPressed == null) {
                    newPressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(currentOverGo);
                }

                // Repeated presses on the same target count up while each comes within 0.3 seconds
                // of the one before. Example: presses at 1.00 and 1.25 give clickCount 2; a third
                // at 1.70 is 0.45 after clickTime 1.25, so the count resets to 1.
                float doubleClickInterval = 0.3f;
                if (newPressed == pointerEvent.lastPress) {
                    if (timeNow - pointerEvent.clickTime < doubleClickInterval) {
                        pointerEvent.clickCount++;
                    }else {
                        pointerEvent.clickCount = 1;
                    }
                } else {
                    pointerEvent.clickCount = 1;
                }

                pointerEvent.pointerPress = newPressed;
                pointerEvent.rawPointerPress = currentOverGo;
                pointerEvent.clickTime = timeNow;

                // Save the drag handler as well
                pointerEvent.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(currentOverGo);

                // Drag setup is only sent when some object in the hierarchy can be dragged.
                if (pointerEvent.pointerDrag != null) {
                    ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.initializePotentialDrag);
                }
            }

            // PointerUp notification
            if (data.ReleasedThisFrame()) {
                // Pointer-up goes to the object that took the press, even if the pointer has since
                // moved off it.
                ExecuteEvents.Execute(pointerEvent.pointerPress, pointerEvent, ExecuteEvents.pointerUpHandler);

                // see if we mouse up on the same element that we clicked on...
                var pointerClickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(currentOverGo);

                // PointerClick and Drop events
                if (pointerEvent.pointerPress == pointerClickHandler && pointerEvent.eligibleForClick) {
                    // A click is sent only when the release lands on the same click handler that
                    // took the press and the press is still eligible.
                    ExecuteEvents.Execute(pointerEvent.pointerPress, pointerEvent, ExecuteEvents.pointerClickHandler);
                } else if (pointerEvent.pointerDrag != null) {
                    // Otherwise, if a drag target was stored, a drop is sent up the hierarchy from
                    // the object under the pointer.
                    ExecuteEvents.ExecuteHierarchy(currentOverGo, pointerEvent, ExecuteEvents.dropHandler);
                }

                pointerEvent.eligibleForClick = false;
                pointerEvent.pointerPress = null;
                pointerEvent.rawPointerPress = null;

                // End-drag is sent only if dragging had actually started, not merely because a
                // drag target was stored.
                if (pointerEvent.pointerDrag != null && pointerEvent.dragging) {
                    ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.endDragHandler);
                }

                pointerEvent.dragging = false;
                pointerEvent.pointerDrag = null;

                // redo pointer enter / exit to refresh state
                // so that if we moused over somethings that ignored it before
                // due to having pressed on something else
                // it now gets it.
                if (currentOverGo != pointerEvent.pointerEnter) {
                    HandlePointerExitAndEnter(pointerEvent, null);
                    HandlePointerExitAndEnter(pointerEvent, currentOverGo);
                }
            }
        }

        /// <summary>
        /// Process all mouse events.
        /// 現在のマウス状態を取得。特にボタンの状態 押されているその他 0:Left 1:Right 2:Middle
        /// </summary>
        protected void ProcessMouseEvent() {
            // Holds the state of all three mouse buttons for this frame.
            var mouseData = GetMousePointerEventData();

            bool pressed = mouseData.AnyPressesThisFrame();
            bool released = mouseData.AnyReleasesThisFrame();
            var leftButtonData = mouseData.GetButtonState(PointerEventData.InputButton.Left).eventData;

            // When no button was pressed or released and the pointer neither moved nor scrolled,
            // every button is skipped, so a still, held button gets no drag calls that frame.
            if (!StandaloneInputModuleEx.UseMouse(pressed, released, leftButtonData.buttonData)) {
                return;
            }

            // Process the first mouse button fully
            ProcessMousePress(leftButtonData);
            // Only the left button gets ProcessMove for enter and exit; right and middle get press
            // and drag handling only.
            ProcessMove(leftButtonData.buttonData);
            ProcessDrag(leftButtonData.buttonData);

            // Now process right
            ProcessMousePress(mouseData.GetButtonState(PointerEventData.InputButton.Right).eventData);
            ProcessDrag(mouseData.GetButtonState(PointerEventData.InputButton.Right).eventData.buttonData);

            // Now process middle
            ProcessMousePress(mouseData.GetButtonState(PointerEventData.InputButton.Middle).eventData);
            ProcessDrag(mouseData.GetButtonState(PointerEventData.InputButton.Middle).eventData.buttonData);

            // The wheel delta is read from the left button's data and sent to the nearest scroll
            // handler above the object under the pointer.
            if (!Mathf.Approximately(leftButtonData.buttonData.scrollDelta.sqrMagnitude, 0.0f)) {
              var scrollHandler = ExecuteEvents.GetEventHandler<IScrollHandler>(leftButtonData.buttonData.pointerCurrentRaycast.gameObject);
              ExecuteEvents.ExecuteHierarchy(scrollHandler, leftButtonData.buttonData, ExecuteEvents.scrollHandler);
            }
        }

        public override void Process() {
            var handled = SendUpdateEventToSelectedObject(); // updated event

            if (eventSystem.sendNavigationEvents) {
                if (!handled) {
                    // Only reached when the update event was not used; its result decides whether
                    // submit and cancel run.
                    handled |= SendMoveEventToSelectedObject();
                }

                if (!handled) {
                    // The submit result is not needed, because mouse processing follows in every
                    // case.
                    SendSubmitEventToSelectedObject();
                }

            }

            // Mouse input runs even when keyboard navigation handled the frame.
            ProcessMouseEvent();
        }
        #endregion

        #region ### Converters ###

        /// <summary>
        /// UseMouseFlag 結果
        /// </summary>
        protected static bool UseMouse(bool pressed, bool released, PointerEventData data) {
            // The mouse counts as active on a press or release of any button, or when the left
            // button's pointer moved or scrolled.
            return pressed || released || data.IsPointerMoving() || data.IsScrolling();
        }
        #endregion

        #region ### Event Callback ###

        #endregion

        /// <summary>
        /// Nested handler interface whose OnPointerDown takes BaseEventData rather than
        /// PointerEventData.
        /// </summary>
        public interface IPointerMessageTarget : IEventSystemHandler {
            void OnPointerDown(BaseEventData eventData);
        }

        /// <summary>
        /// Forwards to the component's own enabled flag, so code holding an ITeachInputModule can
        /// turn the module on or off.
        /// </summary>
        bool ITeachInputModule.enabled {
            get { return base.enabled; }
            set { base.enabled = value; }
        }
    }
}
