/*
 * Forwards pointer-down and pointer-up calls to serialized UnityEvents that take an int. Both
 * handlers ignore the event data and always invoke with 0, and skip the call when the event field
 * is null.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using UnityEngine.EventSystems;

namespace Ixvirex.Tutorials.Lobby
{
    public class MemberSkillButton : MonoBehaviour
    {
        [SerializeField] private PressEvent m_OnPress;
        [SerializeField] private ReleaseEvent m_OnRelease;

        #region INTERFACE

        public void OnPointDown(BaseEventData _event)
        {
            if (m_OnPress != null)
                m_OnPress.Invoke(0);
        }

        public void OnPointUp(BaseEventData _event)
        {
            if (m_OnRelease != null)
                m_OnRelease.Invoke(0);
        }

        #endregion

        #region DATA_TYPE

        /// <summary>
        /// Unity serializes concrete, non-generic subclasses like these two, so they can be set in
        /// the inspector.
        /// </summary>
        [Serializable]
        public class PressEvent : UnityEvent<int>
        {            
        }

        [Serializable]
        public class ReleaseEvent : UnityEvent<int>
        {
        }

        #endregion
    }
}
