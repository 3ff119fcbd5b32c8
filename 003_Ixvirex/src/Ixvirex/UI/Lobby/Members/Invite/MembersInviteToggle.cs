/*
 * Restyles an invite tab when its state is drawn: the on state shows the tap_on sprite with black
 * text, and the off state shows tap_off with gray text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Members.Invite
{
    public class MembersInviteToggle : ToggleEx
    {
        [SerializeField]
        Image m_BackgroundImage;

        [SerializeField]
        Text m_Text;

        /// <summary>
        /// Fetched from the sprite sheet on every access rather than cached.
        /// </summary>
        private Sprite mTapOn
        {
            get
            {
                return SpriteSheet.GetSprite("tap_on");
            }
        }

        private Sprite mTapOff
        {
            get
            {
                return SpriteSheet.GetSprite("tap_off");
            }
        }

        protected override void PlayEffect()
        {
            if (isOn)
            {
                m_BackgroundImage.sprite = mTapOn;
                m_Text.color = Color.black;
            }
            else
            {
                m_BackgroundImage.sprite = mTapOff;
                m_Text.color = Color.gray;
            }
        }
    }
}
