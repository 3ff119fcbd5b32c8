/*
 * Switches a menu button between locked and unlocked looks. Lock disables the toggle, animator and
 * highlight, and greys the icon and title. Unlock turns the toggle and animator back on and
 * restores both colors, but leaves the highlight disabled. ShowIcon recolors only the icon.
 * ButtonTarget exposes the toggle's GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tutorials.Lobby
{
    public class MenuButtonControl : MonoBehaviour
    {
        [SerializeField] private MenuToggle m_Button;
        [SerializeField] private Animator m_Animator;
        [SerializeField] private Image m_Icon;
        [SerializeField] private Text m_Title;
        [SerializeField] private Image m_HightLight;
        [SerializeField] private Color m_ActiveColor = Color.white;
        [SerializeField] private Color m_DeactiveColor = new Color(0.5f, 0.5f, 0.5f, 1f);

        #region PROPERTY

        public GameObject ButtonTarget
            => m_Button.gameObject;

        #endregion

        #region PUBLIC

        /// <summary>
        /// The highlight disabled here is not turned back on by Unlock.
        /// </summary>
        public void Lock()
        {
            m_Button.enabled = false;
            m_Animator.enabled = false;
            m_HightLight.enabled = false;
            m_Icon.color = m_DeactiveColor;
            m_Title.color = m_DeactiveColor;
        }

        public void Unlock()
        {
            m_Button.enabled = true;
            m_Animator.enabled = true;
            m_Icon.color = m_ActiveColor;
            m_Title.color = m_ActiveColor;
        }

        /// <summary>
        /// Recolors the icon only, leaving the title and the enabled state unchanged.
        /// </summary>
        public void ShowIcon()
        {
            m_Icon.color = m_ActiveColor;
        }

        #endregion
    }
}
