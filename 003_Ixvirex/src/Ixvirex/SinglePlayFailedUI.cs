/*
 * Drives the single-play failure panel. Play starts a coroutine that fades the panel in, plays the
 * "play" animation section and then waits until one of four buttons records a choice in Result.
 * Callers yield on the returned coroutine and read Result afterwards. Init hides the panel and
 * clears the choice. Until the tutorial is completed, every button except Confirm is locked.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
    internal class SinglePlayFailedUI : MonoBehaviour
    {
        public enum ResulType
        {
            None,
            Confirm,
            TryAgain,
            AbilityUp,
            WeaponUp,
        }

        [SerializeField]
        private CanvasGroup m_RootCanvas;

        [SerializeField]
        private UnityEngine.UI.FrameAnim m_FailedAnimation;

        [SerializeField]
        private Buttons m_Buttons;

        public ResulType Result { get; private set; }

        private void Awake()
        {
            m_Buttons.Confirm.onClick.AddListener(ConfirmOnClick);
            m_Buttons.TryAgain.onClick.AddListener(TryAgainOnClick);
            m_Buttons.AbilityUp.onClick.AddListener(AbilityUpOnClick);
            m_Buttons.WeaponUp.onClick.AddListener(WeaponUpOnClick);
            m_FailedAnimation.OnEnd.AddListener(FailedAnimation_OnEnd);
        }

        private void OnDestroy()
        {
            m_Buttons.Confirm.onClick.RemoveListener(ConfirmOnClick);
            m_Buttons.TryAgain.onClick.RemoveListener(TryAgainOnClick);
            m_Buttons.AbilityUp.onClick.RemoveListener(AbilityUpOnClick);
            m_Buttons.WeaponUp.onClick.RemoveListener(WeaponUpOnClick);
            m_FailedAnimation.OnEnd.RemoveListener(FailedAnimation_OnEnd);
        }
                
        /// <summary>
        /// The animation is paused when the "play" section ends, so its last frame stays on screen.
        /// Other sections are not paused.
        /// </summary>
        private void FailedAnimation_OnEnd(UltraAnim _ani, string _name)
        {
            if (_name.Equals("play"))
            {
                _ani.Pause();
            }
        }

        private void ConfirmOnClick()
        {
            Result = ResulType.Confirm;
        }

        private void TryAgainOnClick()
        {
            Result = ResulType.TryAgain;
        }

        private void AbilityUpOnClick()
        {
            Result = ResulType.AbilityUp;
        }

        private void WeaponUpOnClick()
        {
            Result = ResulType.WeaponUp;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            Result = ResulType.None;
            m_FailedAnimation.Stop();
            Switch(false);
        }

        /// <summary>
        /// 面板淡入淡出
        /// </summary>
        /// <param name="_active">啟用</param>
        /// <returns></returns>
        public YieldInstruction Switch(bool _active)
        {
            // Input and raycasts follow the active flag. Hiding does not change alpha, and it
            // returns null, which a coroutine treats as a one-frame wait.
            m_RootCanvas.interactable = m_RootCanvas.blocksRaycasts = _active;

            if (_active)
            {
                m_RootCanvas.alpha = 0f;
                // Alpha is reset to 0 and then tweened to 1 over one second. WaitForCompletion
                // lets the caller's coroutine wait for the fade to end.
                return m_RootCanvas.DOFade(1, 1f).WaitForCompletion();
            }

            return null;
        }

        public YieldInstruction Play()
        {
            return StartCoroutine(Play_co());
        }

        private IEnumerator Play_co()
        {
            // LockButtons leaves Confirm usable, so Confirm is the only choice available during
            // the tutorial.
            if (!TutorialSwitch.IsTutorialCompleted())
            {
                m_Buttons.LockButtons();
            }

            Result = ResulType.None;
            m_FailedAnimation.Stop();
            // Waits one frame after stopping the animation, before the fade begins.
            yield return null;
            yield return Switch(true);
            m_FailedAnimation.PlaySection("play", 0);

            // Polls each frame until a button handler sets Result. Every handler assigns a value
            // other than None.
            while (Result == ResulType.None)
            {
                yield return null;
            }            
        }

        [System.Serializable]
        private class Buttons
        {
            public Button Confirm;
            public Button TryAgain;
            public Button AbilityUp;
            public Button WeaponUp;

            public void LockButtons()
            {
                TryAgain.interactable = false;
                AbilityUp.interactable = false;
                WeaponUp.interactable = false;
            }
        }
    }
}
