/*
 * A tab toggle that restyles itself by state: PlayEffect swaps the background between the tap_on
 * and tap_off sprites and sets the label black when on and gray when off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Community.Friends
{
    public class CommunityFriendToggle : ToggleEx
    {
        [SerializeField]
        private Image m_BackgroundImage;
        [SerializeField]
        private Text m_Text;

        /// <summary>
        /// Both sprites are fetched from the shared SpriteSheet on every read, not cached in a
        /// field.
        /// </summary>
        private Sprite mTapOn
        {
            get
            {
                return global::SpriteSheet.GetSprite("tap_on");
            }
        }
        private Sprite mTapOff
        {
            get
            {
                return global::SpriteSheet.GetSprite("tap_off");
            }
        }

        protected override void PlayEffect()
        {
            if(isOn)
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
