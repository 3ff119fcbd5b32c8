/*
 * Base for lobby modal dialogs: Awake builds a show/hide tween, wires the optional confirm and
 * close buttons, localizes their titles and adds a full-size button behind the window that acts
 * like close. Show and Hide drive the tween, toggle confirm and background button interactivity,
 * and add or remove the global back listener, so back and background taps route to
 * CloseButton_OnClick only while shown. Subclasses set Event_Confirm and Event_Cancel, which fire
 * after Hide.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Ixvirex.UI.Lobby
{
    public class FullScreenDialog : PanelEx
    {
        // member Reference field
        [SerializeField] protected CanvasGroup m_CanvasGroup;
        [SerializeField] protected Image m_BackgroundImage;
        [SerializeField] protected Image m_WindowBgImage;
        [TooltipAttribute("可為空")]
        [SerializeField] protected Button m_ConfirmButton;
        [SerializeField] protected RectTransform m_Content;

        [Tooltip("可為空")]
        [SerializeField] protected Button m_CloseButton;

        [SerializeField]
        [TooltipAttribute("可為空")]
        protected Text m_ConfirmTitle;

        [UnityEngine.Serialization.FormerlySerializedAs("m_CancelTitle")]
        [SerializeField]
        [TooltipAttribute("可為空")]
		protected Text m_CloseButtonTitle;

        protected DialogPageTweener mShowTween;

        public System.Action Event_Confirm;
        public System.Action Event_Cancel;
        protected float mLastConfirmTime;
        protected float mLastCancelTime;
        /// <summary>
        /// When true, Show leaves the background button non-interactable, so outside taps do not
        /// close the dialog.
        /// </summary>
        protected bool mIsBgButtonLocked;

        Button mBgButton;

        protected override void Awake()
        {
            mShowTween = new DialogPageTweener(m_BackgroundImage, m_WindowBgImage.rectTransform, m_Content, 0.2f);
            mShowTween.Init(m_Canvas, m_CanvasGroup);

            if (m_ConfirmButton != null)
                m_ConfirmButton.onClick.AddListener(ConfirmButton_OnClick);

            if (m_ConfirmTitle != null)
                m_ConfirmTitle.text = Localization.Get("介面文字/確認");

            if (m_CloseButton != null)
                m_CloseButton.onClick.AddListener(CloseButton_OnClick);

            if(m_CloseButtonTitle != null)
			    m_CloseButtonTitle.text = Localization.Get("介面文字/取消");

            AddBackgroundButton();
        }

        void AddBackgroundButton()
        {
            var go = Tools._GameObject.NewTo(this.gameObject, "Background_Button (for hide)");
            // Made the first child so it draws beneath every other child and only receives taps
            // that miss the window.
            go.transform.SetAsFirstSibling();

            var img = go.AddComponent<ImageEx>();
            img.rectTransform.ResetRectTransformAll();
            img.rectTransform.ResetAnchorAll();

            mBgButton = go.AddComponent<Button>();
            mBgButton.onClick.AddListener(this.CloseButton_OnClick);
            // The window background must catch raycasts, otherwise taps on empty parts of the
            // window would fall through to the background button and close the dialog.
            m_WindowBgImage.raycastTarget = true;
        }

        protected override void OnDestroy()
        {
            // Also removed here in case the dialog is destroyed while still shown and registered.
            GlobalBack.RemoveListener(CloseButton_OnClick);
            if (m_ConfirmButton != null)
                m_ConfirmButton.onClick.RemoveListener(ConfirmButton_OnClick);

            if (m_CloseButton != null)
                m_CloseButton.onClick.RemoveListener(CloseButton_OnClick);

            Event_Confirm = null;
            Event_Cancel = null;
            mBgButton.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Hides before invoking Event_Cancel, so a callback that shows this dialog again runs
        /// after the hide rather than being undone by it.
        /// </summary>
        protected virtual void CloseButton_OnClick()
        {
            Hide();
            if (Event_Cancel != null)
                Event_Cancel();
        }

        protected virtual void ConfirmButton_OnClick()
        {
            Hide();
            if (Event_Confirm != null)
                Event_Confirm();
        }

        public override void Show(params object[] args)
        {
            mShowTween.Show();

            if (m_ConfirmButton != null)
                m_ConfirmButton.interactable = true;

            mBgButton.interactable = !mIsBgButtonLocked;
            GlobalBack.AddListener(CloseButton_OnClick);
        }

        public override void Hide()
        {
            mShowTween.Hide();
            if (m_ConfirmButton != null)
                m_ConfirmButton.interactable = false;

            mBgButton.interactable = false;
            GlobalBack.RemoveListener(CloseButton_OnClick);
        }
    }
}
