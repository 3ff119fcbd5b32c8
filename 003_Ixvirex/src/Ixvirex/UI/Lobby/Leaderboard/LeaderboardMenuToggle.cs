/*
 * Restyles a leaderboard menu toggle's check-mark sprite and title colour for its on state and for
 * its off state when normal or pressed. It also clears the event system's selection on pointer
 * exit and release, so the toggle does not keep a selected look.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Leaderboard {
    public class LeaderboardMenuToggle : ToggleEx {
        [SerializeField]
        private Image m_CheckMarkImage;
        [SerializeField]
        private Text m_Title;
        
        /// <summary>
        /// Grey title colour for an unchecked toggle in its normal state.
        /// </summary>
        private readonly Color mClickableNormalColor = new Color(0.71f, 0.71f, 0.71f);

        protected override void PlayEffect() {
            if (isOn) {
                // Sprites are looked up only in play mode, while title colours also update in the
                // editor.
                if (Application.isPlaying) {
                    m_CheckMarkImage.sprite = SpriteSheet.GetSprite("tap_on");
                    m_CheckMarkImage.color = Color.white;
                }
                m_Title.color = Color.black;
            }
            else {
                if (Application.isPlaying) {
                    m_CheckMarkImage.sprite = SpriteSheet.GetSprite("tap_off_2");
                }
                // Off states other than Normal and Pressed leave the title colour unchanged.
                switch (currentSelectionState) {
                    case SelectionState.Normal:
                        m_Title.color = mClickableNormalColor;
                        break;
                    case SelectionState.Pressed:
                        m_Title.color = Color.white;
                        break;
                }
            }
        }

        public override void OnPointerExit(PointerEventData data) {
            base.OnPointerExit(data);
            // Clearing the selection and then calling PlayEffect refreshes the colours for the new
            // state.
            EventSystem.current.SetSelectedGameObject(null);
            PlayEffect();
        }

        public override void OnPointerUp(PointerEventData data) {
            base.OnPointerUp(data);
            EventSystem.current.SetSelectedGameObject(null);
        }
    }
}
