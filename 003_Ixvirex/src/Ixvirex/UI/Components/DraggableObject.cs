/*
 * Moves a RectTransform along with the pointer, with public handlers that can be wired to event
 * triggers. Pointer-down records the start point. Each begin-drag or drag call shifts the anchored
 * position by the screen delta since the last point and then stores the new point, so movement
 * builds up step by step and does not jump.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Ixvirex.UI.Components
{
    public class DraggableObject : UIBehaviour
    {
        [SerializeField]
        protected Canvas m_RootCanvas;
        [SerializeField]
        protected RectTransform m_RectTrans;

        protected Vector2 mStartPoint;

        public virtual void OnPointDown(BaseEventData _eventData)
        {
            PointerEventData eventData = _eventData as PointerEventData;
            mStartPoint = eventData.position;
        }

        public virtual void OnBeginDrag(BaseEventData _eventData)
        {
            PointerEventData eventData = _eventData as PointerEventData;
            Move(eventData);
        }

        public virtual void OnDrag(BaseEventData _eventData)
        {
            PointerEventData eventData = _eventData as PointerEventData;
            Move(eventData);
        }

        protected virtual void Move(PointerEventData _eventData)
        {
            // Screen pixels are divided by the canvas scale factor so the element stays under the
            // pointer: at a canvas scale of 2, a 10-pixel move becomes 5 units.
            float scaleFactor = m_RootCanvas != null ? 1.0f / m_RootCanvas.scaleFactor : 1;

            float deltaX = (_eventData.position.x - mStartPoint.x) * scaleFactor;
            float deltaY = (_eventData.position.y - mStartPoint.y) * scaleFactor;

            Vector2 rootPos = m_RectTrans.anchoredPosition;
            rootPos.x += deltaX;
            rootPos.y += deltaY;
            m_RectTrans.anchoredPosition = rootPos;

            mStartPoint = _eventData.position;
        }
    }
}
