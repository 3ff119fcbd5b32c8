/*
 * A toggle that sets its check-mark sprite and title color from its on/off state and, when off,
 * from its selection state. On pointer exit and pointer up it clears the EventSystem selection so
 * the toggle does not stay selected.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby
{
    public class MenuToggleStyle1 : ToggleEx
    {
        [SerializeField]
        private Image m_CheckMarkImage;
        [SerializeField]
        private Text m_Title;

        private readonly Color mClickableNormalColor = new Color(0.7f, 0.7f, 0.7f);

        protected override void PlayEffect()
        {
            // Skipped outside play mode, so changes made in the editor leave the visuals
            // unchanged.
            if (!Application.isPlaying)
                return;

            if (this.isOn)
            {
                m_CheckMarkImage.sprite = SpriteSheet.GetSprite("tap_on");
                m_CheckMarkImage.color = Color.white;
                m_Title.color = Color.black;
            }
            else
            {
                m_CheckMarkImage.sprite = SpriteSheet.GetSprite("tap_off_2");
                // When off, only the Normal and Pressed states change the title color; other
                // states keep the last color set.
                switch (this.currentSelectionState)
                {
                    case SelectionState.Normal:
                        m_Title.color = mClickableNormalColor;
                        break;
                    case SelectionState.Pressed:
                        m_Title.color = Color.white;
                        break;
                }
            }
        }

        public override void OnPointerExit(PointerEventData data)
        {
            base.OnPointerExit(data);
            EventSystem.current.SetSelectedGameObject(null);
            // Redraws after the selection is cleared so the visuals match the updated state.
            this.PlayEffect();
        }

        public override void OnPointerUp(PointerEventData data)
        {
            base.OnPointerUp(data);
            EventSystem.current.SetSelectedGameObject(null);
        }
    }
}
