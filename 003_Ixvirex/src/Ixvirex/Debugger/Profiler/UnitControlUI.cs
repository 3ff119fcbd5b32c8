/*
 * A control panel that acts on one RendererUnitUI at a time. Show stores the unit, makes the
 * CanvasGroup visible and interactive, and displays the unit's name. The panel's buttons then
 * forward to the unit's EnableAll, DisableAll, ResetAll or DestroyAll. Listeners are attached in
 * Awake and detached in OnDestroy, so every button in m_Buttons must be assigned in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Debugger.Profiler
{
    class UnitControlUI : MonoBehaviour
    {
        [SerializeField] CanvasGroup m_Canvas;
        [SerializeField] Buttons m_Buttons;
        [SerializeField] Texts m_Texts;

        /// <summary>
        /// Set only by Show, and every button handler dereferences it, so Show has to run before
        /// any Enable, Disable, Reset or Destroy click.
        /// </summary>
        private RendererUnitUI mUnit;

        //#############################################
        void Awake()
        {
            m_Buttons.Enable.onClick.AddListener(OnEnableClick);
            m_Buttons.Disable.onClick.AddListener(OnDisableClick);
            m_Buttons.Reset.onClick.AddListener(OnResetClick);
            m_Buttons.Cancle.onClick.AddListener(Hide);
            m_Buttons.Destroy.onClick.AddListener(OnDestroyClick);
        }

        void OnDestroy()
        {
            m_Buttons.Enable.onClick.RemoveListener(OnEnableClick);
            m_Buttons.Disable.onClick.RemoveListener(OnDisableClick);
            m_Buttons.Reset.onClick.RemoveListener(OnResetClick);
            m_Buttons.Cancle.onClick.RemoveListener(Hide);
            m_Buttons.Destroy.onClick.RemoveListener(OnDestroyClick);
        }

        public void Show(RendererUnitUI _unit)
        {
            mUnit = _unit;

            m_Canvas.SetActiveWithAlpha(true);
            m_Texts.TargetName.text = _unit.name;
        }

        public void Hide()
        {
            // Hide only fades and locks the group; mUnit stays set until the next Show replaces
            // it.
            m_Canvas.SetActiveWithAlpha(false);
        }

        private void OnEnableClick()
        {
            mUnit.EnableAll();
        }

        private void OnDisableClick()
        {
            mUnit.DisableAll();
        }

        private void OnResetClick()
        {
            mUnit.ResetAll();
        }

        private void OnDestroyClick()
        {
            mUnit.DestroyAll();
        }
        //#############################################
        [System.Serializable]
        class Texts
        {
            public Text TargetName;
        }

        [System.Serializable]
        class Buttons
        {
            public Button Enable;
            public Button Disable;
            public Button Cancle;
            public Button Reset;
            public Button Destroy;
        }
    }
}
