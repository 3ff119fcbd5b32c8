/*
 * A rank-group toggle for the reward panel that shows its check mark when on. Its icon and title
 * are white when on or pressed and grey when off and idle. Releasing the pointer or moving it away
 * clears the EventSystem selection, so the toggle is not left in a selected state, and moving away
 * also repaints it straight away.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Leaderboard
{
    public class LeaderboardRankGroupToggle : ToggleEx
    {
        [SerializeField]
        private RawImage m_IconImage= null;
        [SerializeField]
        private Image m_CheckMarkImage = null;
        [SerializeField]
        private Text m_Title = null;

        /// <summary>
        /// Grey used for the icon and title of an unselected toggle in its normal state.
        /// </summary>
        private readonly Color mClickableNormalColor = new Color(0.627f, 0.627f, 0.627f);

        protected override void PlayEffect()
        {
            m_CheckMarkImage.gameObject.SetActive(isOn);

            if (isOn)
            {
                m_IconImage.color = Color.white;
                m_Title.color = Color.white;
            }
            else
            {
                // Only Normal and Pressed set colours here; in other selection states the icon and
                // title keep their previous colours.
                switch (currentSelectionState)
                {
                    case SelectionState.Normal:
                        m_IconImage.color = mClickableNormalColor;
                        m_Title.color = mClickableNormalColor;
                        break;
                    case SelectionState.Pressed:
                        m_IconImage.color = Color.white;
                        m_Title.color = Color.white;
                        break;
                }
            }
        }

        public override void OnPointerExit(PointerEventData data)
        {
            base.OnPointerExit(data);
            // Clearing the selection before repainting lets PlayEffect read the state after the
            // pointer has left.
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
