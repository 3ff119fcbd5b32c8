/*
 * Store panel that shows and hides its canvas together with a GatchaMain child, fading in the
 * rare-item group each time it is shown. Awake wires the rare-item button, starts the panel hidden
 * and builds one paused, reusable tween. Show rewinds that tween and plays it, so the rare-item
 * alpha rises from 0 to 1 over half a second. The tween's play callback re-enables the canvas and
 * raycasts.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using Ixvirex.UI.Lobby.Store.Gatcha;

namespace Ixvirex.UI.Lobby.Store
{
    [AddComponentMenu("GunsRush/UI/Lobby/Store/StoreMain")]
    public class StoreMain : PanelEx
    {
        private const float TWEEN_DURATION = 0.5f;

        [SerializeField]
        private CanvasGroup m_CanvasGroup;

        [SerializeField]
        private Button m_RareItemButton;

        [SerializeField]
        private CanvasGroup m_RareItemCanvasGroup;

        [SerializeField]
        private GatchaMain m_GachaMain;

        private Tween mRareItemFadeInTween;

        protected override void Awake()
        {
            base.Awake();

            m_RareItemButton.onClick.AddListener(RareItemButton_OnClick);

            // Hide does not use the tween, so it can run before SetupFadeInTween creates it.
            Hide();

            SetupFadeInTween();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            m_RareItemButton.onClick.RemoveListener(RareItemButton_OnClick);
        }

        public override void Show(params object[] args)
        {
            m_Canvas.enabled = true;
            m_CanvasGroup.alpha = 1;
            m_CanvasGroup.blocksRaycasts = true;

            m_GachaMain.Show();

            // Rewinding to 0 makes a repeated Show restart the fade from fully transparent instead
            // of resuming where the last play stopped.
            mRareItemFadeInTween.Goto(0f);
            mRareItemFadeInTween.PlayForward();
        }

        private void SetupFadeInTween()
        {
            // Turning AutoKill off keeps the tween alive for reuse across Show calls, and Pause
            // stops it from running as soon as it is created.
            mRareItemFadeInTween = DOTween.To(FadeInTween_Execute, 0f, 1f, TWEEN_DURATION)
                                    .SetAutoKill(false)
                                    .OnPlay(FadeInTween_OnStart)
                                    .Pause();
        }

        private void FadeInTween_Execute(float value)
        {
            m_RareItemCanvasGroup.alpha = value;
        }

        private void FadeInTween_OnStart()
        {
            m_Canvas.enabled = true;
            m_CanvasGroup.blocksRaycasts = true;
        }

        public override void Hide()
        {
            m_Canvas.enabled = false;
            m_CanvasGroup.alpha = 0;
            m_CanvasGroup.blocksRaycasts = false;
            m_GachaMain.Hide();
        }

        private void RareItemButton_OnClick()
        {
        }
    }
}
