/*
 * Raises onLongPress once per press after the pointer has stayed down on the object for m_HoldTime
 * seconds. Leaving the object or lifting the pointer cancels the press. Timing uses unscaled time,
 * so a time scale of zero does not stop it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Ixvirex
{
    /// <summary>Fires onLongPress once when the pointer stays down on this object for the hold time.</summary>
    public class LongPressEventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
        [SerializeField]
        private float m_HoldTime = 1f;

        public UnityEvent onLongPress = new UnityEvent();

        private bool mPressing;
        private float mPressStartTime;

        public void OnPointerDown(PointerEventData eventData)
        {
            mPressing = true;
            mPressStartTime = Time.unscaledTime;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            mPressing = false;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            mPressing = false;
        }

        private void Update()
        {
            if (mPressing && Time.unscaledTime - mPressStartTime >= m_HoldTime)
            {
                // Clearing the flag before invoking stops the event repeating every frame while
                // the pointer is still held. A fresh press is needed to fire again.
                mPressing = false;
                onLongPress.Invoke();
            }
        }
    }
}
