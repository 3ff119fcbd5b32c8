/*
 * Switches a group of UI graphics between three colour sets: Normal, OnPress and Disable each give
 * m_Targets[i] the colour at index i of their own array. The loops run over m_Targets.Length, so
 * each colour array needs at least as many entries as m_Targets, in the same order.
 */
namespace Ixvirex.UI.Components
{
    using UnityEngine;
    using UnityEngine.UI;

    [AddComponentMenu("GunsRush/UI/Components/ButtonColorTransition")]
    public class ButtonColorTransition : MonoBehaviour
    {
        [SerializeField]
        private MaskableGraphic[] m_Targets;

        [SerializeField]
        private Color[] m_NormalColors = new Color[0];

        [SerializeField]
        private Color[] m_PressedColors = new Color[0];

        [SerializeField]
        private Color[] m_DisabledColors = new Color[0];

        public void Normal()
        {
            for (int i = 0; i < m_Targets.Length; i++)
            {
                m_Targets[i].color = m_NormalColors[i];
            }
        }

        public void OnPress()
        {
            for (int i = 0; i < m_Targets.Length; i++)
            {
                m_Targets[i].color = m_PressedColors[i];
            }
        }

        public void Disable()
        {
            for (int i = 0; i < m_Targets.Length; i++)
            {
                m_Targets[i].color = m_DisabledColors[i];
            }
        }
    }
} // Ixvirex.UI.Components.namespace
