/*
 * Shows a star rating by giving the first level images the active sprite and the rest the inactive
 * one: level 2 of 3 lights images 0 and 1, and a level of zero or less lights none.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Components
{
    [AddComponentMenu("GunsRush/UI/Components/Star")]
    public class Star : MonoBehaviour
    {
        [SerializeField]
        private Image[] m_Stars;
        [SerializeField]
        private Sprite m_ActiveStar;
        [SerializeField]
        private Sprite m_DeactiveStar;

        public void SetStar(int _level)
        {
            for (int i = 0; i < m_Stars.Length; i++)
            {
                m_Stars[i].sprite = _level - 1 >= i ? m_ActiveStar : m_DeactiveStar;
            }
        }
    }
}
