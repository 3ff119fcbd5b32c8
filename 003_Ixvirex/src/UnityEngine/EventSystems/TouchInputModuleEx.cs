/*
 * Touch input module with the same allow-list press filter as the standalone module. Process uses
 * the left mouse button as a fake touch when the device reports no touch support, and otherwise
 * walks every real touch. Each pointer goes through ProcessTouchPress, then move and drag while it
 * is held, or removal of its pointer data once it is released. Unlike the mouse path, a release
 * also sends pointer-exit and clears pointerEnter, since a lifted finger no longer hovers.
 */
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{

    public class TouchInputModuleEx : TouchInputModule, ITeachInputModule {

        #region ### Fields ###

        /// <summary>
        /// Read on every Process call; when touch is unsupported, the mouse drives FakeTouches.
        /// </summary>
        protected bool useFakeInput {
            get { return !Input.touchSupported; }
        }
        /// <summary>
        /// Objects whose presses are let through; an empty set turns the filter off and duplicates
        /// are kept once.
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
        public void AddAllowList(GameObject go) {
            mAllowList.Add(go);
        }

        public void RemoveAllowList(GameObject go) {
            mAllowList.Remove(go);
        }

        public void ClearAllowList() {
            mAllowList.Clear();
        }

        public void DebugAllowList() {
        }

        /// <summary>
        /// Returns false only when go is in the allow list, so true means the press is blocked.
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
        /// Original TouchInputModule.ProcessTouchPress
        /// allowList比較を追加
        /// </summary>
        protected virtual void ProcessTouchPress(PointerEventData e, bool pressed, bool released) {
            GameObject currentOverGo = e.pointerCurrentRaycast.gameObject;
            float unscaledTime = Time.unscaledTime;
            GameObject newPressed;

            if (pressed) {
                e.eligibleForClick = true;
                e.delta = Vector2.zero;
                e.dragging = false;
                e.useDragThreshold = true;
                e.pressPosition = e.position;
                e.pointerPressRaycast = e.pointerCurrentRaycast;
                DeselectIfSelectionChanged(currentOverGo, e);

                // As in the mouse module, the nearest object with any event handler must be in the
                // set. Because this check runs before enter handling, a blocked press gets no
                // pointer-enter either.
                if (mAllowList.Count > 0) {
                    GameObject evHandler = ExecuteEvents.GetEventHandler<IEventSystemHandler>(currentOverGo);
                    if (evHandler != null && IsExclude(evHandler)) {
                        e.clickCount = 1;
                        e.pointerPress = null;
                        e.rawPointerPress = currentOverGo;
                        e.clickTime = unscaledTime;
                        return;
                    }
                }

                // Touches have no hover, so enter is sent at press time, before pointer-down.
                if (e.pointerEnter != currentOverGo) {
                    HandlePointerExitAndEnter(e, currentOverGo);
                    e.pointerEnter = currentOverGo;
                }

                newPressed = ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(currentOverGo, e, ExecuteEvents.pointerDownHandler);

                if (newPressed == null) {
                    newPressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(currentOverGo);
                }

                // Example: taps on the same target at 3.00 and 3.20 give clickCount 2. A tap at
                // 3.40 after one at 3.00 would reset the count to 1.
                if (newPressed == e.lastPress) {
                    float elapsed = unscaledTime - e.clickTime;
                    if (elapsed < 0.3f) {
                        e.clickCount++;
                    } else {
                        e.clickCount = 1;
                    }
                } else {
                    e.clickCount = 1;
                }

                e.pointerPress = newPressed;
                e.rawPointerPress = currentOverGo;
                e.clickTime = unscaledTime;
                e.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(currentOverGo);
                if (e.pointerDrag != null) {
                    ExecuteEvents.Execute<IInitializePotentialDragHandler>(e.pointerDrag, e, ExecuteEvents.initializePotentialDrag);
                }
            }

            if (released) {
                ExecuteEvents.Execute<IPointerUpHandler>(e.pointerPress, e, ExecuteEvents.pointerUpHandler);
                // Reuses newPressed for the click handler under the finger at release, to compare
                // it with the pressed one.
                newPressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(currentOverGo);
                if (e.pointerPress == newPressed && e.eligibleForClick) {
                    ExecuteEvents.Execute<IPointerClickHandler>(e.pointerPress, e, ExecuteEvents.pointerClickHandler);
                } else if (e.pointerDrag != null) {
                    ExecuteEvents.ExecuteHierarchy<IDropHandler>(currentOverGo, e, ExecuteEvents.dropHandler);
                }

                e.eligibleForClick = false;
                e.pointerPress = null;
                e.rawPointerPress = null;
                if (e.pointerDrag != null && e.dragging) {
                    ExecuteEvents.Execute<IEndDragHandler>(e.pointerDrag, e, ExecuteEvents.endDragHandler);
                }

                e.dragging = false;
                e.pointerDrag = null;
                // Lifting ends the hover: exit goes up from the entered object, and clearing
                // pointerEnter makes the next press send enter again.
                ExecuteEvents.ExecuteHierarchy<IPointerExitHandler>(e.pointerEnter, e, ExecuteEvents.pointerExitHandler);
                e.pointerEnter = null;
            }
        }

        /// <summary>
        /// 擬似的にTouchで動作できるようにする
        /// </summary>
        protected virtual void FakeTouches() {
            var pointerData = GetMousePointerEventData();
            var leftData = pointerData.GetButtonState(PointerEventData.InputButton.Left).eventData;

            // Zeroing the delta on the press frame stops the fake touch from jumping by the
            // mouse's earlier movement.
            if (leftData.PressedThisFrame()) {
                leftData.buttonData.delta = Vector2.zero;
            }

            ProcessTouchPress(leftData.buttonData, leftData.PressedThisFrame(), leftData.ReleasedThisFrame());

            // Move and drag run only while the left button is held, so the mouse behaves like a
            // finger and does not hover between presses.
            if (Input.GetMouseButton(0)) {
                ProcessMove(leftData.buttonData);
                ProcessDrag(leftData.buttonData);
            }
        }

        protected virtual void ProcessTouchEvents() {
            // GetTouchPointerEventData gives each finger its own event data and reports whether it
            // began or ended this frame.
            for (int i = 0; i < Input.touchCount; ++i) {
                Touch input = Input.GetTouch(i);
                bool pressed;
                bool released;

                PointerEventData pointerEvent = GetTouchPointerEventData(input, out pressed, out released);

                ProcessTouchPress(pointerEvent, pressed, released);

                if (!released) {
                    ProcessMove(pointerEvent);
                    ProcessDrag(pointerEvent);
                } else {
                    // Released pointers are removed so a later touch starts from fresh data.
                    RemovePointerData(pointerEvent);
                }
            }
        }

        /// <summary>
        /// Process all touch events.
        /// </summary>
        public override void Process() {
            if (useFakeInput) {
                FakeTouches();
            } else {
                ProcessTouchEvents();
            }
        }
        #endregion

        #region ### Converters ###

        #endregion

        #region ### Event Callback ###

        #endregion

        /// <summary>
        /// Forwards to the component's own enabled flag for callers holding an ITeachInputModule.
        /// </summary>
        bool ITeachInputModule.enabled {
            get { return base.enabled; }
            set { base.enabled = value; }
        }
    }
}
