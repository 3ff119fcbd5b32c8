/*
 * Chat channel tab toggle. It switches title and background colors between its on and off states.
 * On pointer up and pointer exit it clears the event system's selection.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Chat
{
    public class ChannelButton : ToggleEx, IPointerUpHandler, IPointerExitHandler
    {
        [SerializeField]
        private Image m_Background;
        
        [SerializeField]
        private Text m_Title;

        private readonly Color mActivatedTitleColor = Color.white;
        private readonly Color mActivatedBgColor = new Color(0.31f, 0.31f, 0.31f);
        private readonly Color mInactivatedTitleColor = new Color(0.47f, 0.47f, 0.47f);
        private readonly Color mInactivatedBgColor = Color.black;
        
        /// <summary>
        /// Does nothing outside play mode, so the serialized colors are left as they are in edit
        /// mode.
        /// </summary>
        protected override void PlayEffect()
        {
            if (!Application.isPlaying)
            {
                return;
            }
            
            if (isOn)
            {
                m_Title.color = mActivatedTitleColor;
                m_Background.color = mActivatedBgColor;
            }
            else
            {
                m_Background.color = mInactivatedBgColor;
                m_Title.color = mInactivatedTitleColor;
            }
        }
        
        /// <summary>
        /// Clears the selection and then reapplies the colors, so the tab matches isOn after the
        /// base handling.
        /// </summary>
        public override void OnPointerExit(PointerEventData data)
        {
            base.OnPointerExit(data);
            EventSystem.current.SetSelectedGameObject(null);
            PlayEffect();
        }
        
        public override void OnPointerUp(PointerEventData data)
        {
            base.OnPointerUp(data);
            EventSystem.current.SetSelectedGameObject(null);
        }
    }
}
