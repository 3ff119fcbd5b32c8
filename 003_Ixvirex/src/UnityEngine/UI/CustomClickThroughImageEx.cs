/*
 * An Image that blocks raycasts everywhere except inside a screen rectangle set by
 * SetClickThroughArea, where input passes through to what lies beneath. Each raycast test also
 * advances a small touch state machine through TouchTool. A press and release inside the hole
 * raise m_ClickEvent. When CanDragOver is false, a drag past the drag threshold makes the image
 * block everywhere and restarts the input module.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Extensions/CustomClickThrough/CustomClickThroughImageEx")]
    public class CustomClickThroughImageEx : Image
    {
        public class CustomEvent
        {
            [System.Serializable]
            public class OnClick : UnityEngine.Events.UnityEvent { }
        }

        [SerializeField]
        private CustomEvent.OnClick m_ClickEvent;
        
        //! 觸控生命週期客製化
        private bool mIsBegan;
        private bool mIsDrag;
        /// <summary>
        /// Frame of the previous raycast test; the click check reads it before it is updated.
        /// </summary>
        private int mLastFrameCount;
        
        //! Click Through 
        private Rect mClickThroughArea;
        private Vector2 mPressPosition;
        
        //! 允許按住移動直接穿越
        public bool CanDragOver { get; set; }
        
        
        public override bool IsRaycastLocationValid(Vector2 _screenPoint, Camera _eventCamera)
        {
            bool withinArea = WithinArea( _screenPoint );
            
            if( withinArea )
            {
                WithinAreaTouchCheck( _screenPoint );
            }
            else if( mIsBegan )
            {   //? 防止手指太慢移動出去之後會觸發不到End的現象
                WithoutAreaTouchCheck();
            }
            
            // Updated after the touch check, so the comparison there sees the frame of the prior
            // call, and a second test in the same frame can't fire the click again.
            mLastFrameCount = Time.frameCount;
            
            if( mIsDrag )
            {   //? 解決滑動時，滑動位置下方的Button同時會被觸發的問題。
                var eventSystem = EventSystem.current;
                var pointer = eventSystem.currentInputModule as PointerInputModule;
                // The restart happens on every raycast test while mIsDrag is set; the cast assumes
                // the current module derives from PointerInputModule.
                pointer.DeactivateModule();
                pointer.ActivateModule();
                return true;
            }
            
            return !withinArea;  //? 反向穿透
        }
        
        public void SetClickThroughArea( Rect _area )
        {
            mClickThroughArea = _area;
        }
        
        private bool WithinArea( Vector2 _screenPoint )
        {
            // Edges are inclusive: with xMin 100 and xMax 300, a point at x 300 is inside.
            if( _screenPoint.x >= mClickThroughArea.xMin &&
                _screenPoint.x <= mClickThroughArea.xMax &&
                _screenPoint.y >= mClickThroughArea.yMin &&
                _screenPoint.y <= mClickThroughArea.yMax )
            {
                return true;
            }
            
            return false;
        }
        
        private void WithinAreaTouchCheck( Vector2 _screenPoint )
        {
            if( TouchTool.IsBegan( mIsBegan ) )
            {
                mIsBegan = true;
                mIsDrag = false;
                mPressPosition = Input.mousePosition;
            }
            else if( !CanDragOver && TouchTool.IsMoved( mPressPosition,  EventSystem.current.pixelDragThreshold ) )
            {
                // Clearing mIsBegan here means the ended branch can't run, so mIsDrag stays set
                // until the next began inside the area.
                mIsBegan = false;
                mIsDrag = true;
            }
            else if( mIsBegan && TouchTool.IsEnded() )
            {
                mIsBegan = false;
                mIsDrag = false;
                
                if( Time.frameCount > mLastFrameCount )
                {
                    m_ClickEvent.Invoke();
                }
            }
        }
        
        private void WithoutAreaTouchCheck()
        {
            if( TouchTool.IsEnded() )
            {
                mIsBegan = false;
            }
        }
        
    }
}
