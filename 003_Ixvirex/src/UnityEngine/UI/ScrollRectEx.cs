/*
 * A ScrollRect whose drag callbacks can be gated by pointer id. Unless m_UsedMultiTouch is set,
 * each drag callback returns early when mTouchData.IsTouched rejects the event's pointerId. An
 * accepted begin-drag records the id, and an accepted end-drag resets mTouchData before the event
 * reaches the base ScrollRect.
 */
namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Extensions/ScrollRectEx")]
    public class ScrollRectEx : ScrollRect
    {
        [SerializeField] bool m_UsedMultiTouch = false;
        global::SingleTouch mTouchData = new global::SingleTouch();

        public override void OnBeginDrag (UnityEngine.EventSystems.PointerEventData eventData)
        {
            // When m_UsedMultiTouch is true this check is skipped, and every pointer's drag
            // reaches the base class.
            if (m_UsedMultiTouch == false &&  mTouchData.IsTouched(eventData.pointerId) == false)
                return;
            mTouchData.Record(eventData.pointerId);
            base.OnBeginDrag(eventData);
        }
        public override void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (m_UsedMultiTouch == false && mTouchData.IsTouched(eventData.pointerId) == false)
                return;
            base.OnDrag (eventData);
        }
        
        public override void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (m_UsedMultiTouch == false && mTouchData.IsTouched(eventData.pointerId) == false)
                return;
            mTouchData.Reset();
            base.OnEndDrag(eventData);
        }
    }
}
