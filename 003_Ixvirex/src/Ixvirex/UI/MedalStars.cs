/*
 * Shows a three-star medal state. It asks StageData whether each star from 1 to 3 is earned in a
 * status value and sets the on or off sprite by name. The string overload of SetStarPic swaps the
 * two names, which affects only later SetStar calls.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI
{
    public class MedalStars : MonoBehaviour
    {
        [SerializeField]
        private Image[] m_Stars;
        [SerializeField]
        private string m_OffPic = "pic_star_off";
        [SerializeField]
        private string m_OnPic = "pic_star_on";

        public void SetStar(int _status)
        {
            // Needs at least three images in m_Stars; any extra images are left untouched.
            for (int i = 0; i < 3; i++)
            {
                SetStarPic(m_Stars[i], StageData.StarStatus(_status, i + 1));
            }
        }

        public void SetStarPic(string _on, string _off)
        {
            m_OnPic = _on;
            m_OffPic = _off;
        }

        void SetStarPic(Image _img, bool _active)
        {
            _img.sprite = SpriteSheet.GetSprite(_active ? m_OnPic : m_OffPic);
        }
    }
}
