/*
 * Shows team invite prompts one at a time, taken from a first-in, first-out queue. Show enqueues
 * its arguments, and CheckQueue displays the oldest one whenever nothing is on screen; Hide clears
 * the display flag and pulls the next. Confirm, close and the global back action each run the
 * matching public handler, log anything it throws, then hide. Display resets both handlers to
 * no-ops, so handlers a caller assigns apply to whichever invite is on screen at that moment.
 */
namespace Ixvirex.UI.Lobby.Members
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    public class MembersTeamInvitePanel : PanelEx
    {
        [SerializeField]
        private CanvasGroup m_CanvasGroup;
        [SerializeField]
        private Text m_Title;
        [SerializeField]
        private Text m_Content;
        [SerializeField]
        private ButtonEx m_ConfirmButton;
        [SerializeField]
        private Button m_CloseButton;
        [SerializeField]
        private Text m_ConfirmButtonTxt;
        /// <summary>
        /// True while an invite is on screen; it stops CheckQueue from replacing that invite.
        /// </summary>
        private bool mIsDisplaying;
        public Action Event_OnClickClose = delegate {
        };
        public Action Event_OnClickConfirm = delegate {
        };
        /// <summary>
        /// Pending argument arrays, in arrival order.
        /// </summary>
        private List<object[]> mQueue = new List<object[]>();

        protected override void Awake()
        {
            this.m_ConfirmButton.onClick.AddListener(new UnityAction(this.OnClick_Confirm));
            this.m_CloseButton.onClick.AddListener(new UnityAction(this.OnClick_Close));
        }

        protected override void OnDestroy()
        {
            this.m_ConfirmButton.onClick.RemoveListener(new UnityAction(this.OnClick_Confirm));
            this.m_CloseButton.onClick.RemoveListener(new UnityAction(this.OnClick_Close));
            GlobalBack.RemoveListener(new Action(this.OnClick_Close));
        }

        private void CheckQueue()
        {
            if (!this.mIsDisplaying && (this.mQueue.Count > 0))
            {
                object[] objArray = this.mQueue[0];
                this.mQueue.RemoveAt(0);
                this.Display(objArray);
            }
        }

        /// <summary>
        /// Expects a bool that shows or hides the close button, then title and content strings,
        /// then an optional confirm label. An argument of the wrong type throws on its cast.
        /// </summary>
        private void Display(params object[] args)
        {
            this.mIsDisplaying = true;
            // Back is routed to close even when the close button is hidden; Hide removes this
            // listener again.
            GlobalBack.AddListener(new Action(this.OnClick_Close));
            bool flag = (bool) args[0];
            string str = (string) args[1];
            string str2 = (string) args[2];
            this.Event_OnClickConfirm = delegate {
            };
            this.Event_OnClickClose = delegate {
            };
            if (flag)
            {
                this.m_CloseButton.gameObject.SetActive(true);
            }
            else
            {
                this.m_CloseButton.gameObject.SetActive(false);
            }
            this.m_Title.text = str;
            this.m_Content.text = str2;
            // A missing or null fourth argument falls back to the default confirm label.
            if ((args.Length > 3) && (args[3] != null))
            {
                this.m_ConfirmButtonTxt.text = (string) args[3];
            }
            else
            {
                this.m_ConfirmButtonTxt.text = Localization.Get("介面文字/確認");
            }
            this.m_Canvas.enabled = true;
            this.m_CanvasGroup.alpha = 1f;
            this.m_CanvasGroup.blocksRaycasts = true;
        }

        public override void Hide()
        {
            GlobalBack.RemoveListener(new Action(this.OnClick_Close));
            this.m_Canvas.enabled = false;
            this.m_CanvasGroup.alpha = 0f;
            this.m_CanvasGroup.blocksRaycasts = false;
            this.mIsDisplaying = false;
            // Shows the next queued invite, if there is one, straight after this one closes.
            this.CheckQueue();
        }

        private void OnClick_Confirm()
        {
            try
            {
                // If the handler throws, the exception is logged and the invite is still hidden,
                // so the queue keeps moving.
                this.Event_OnClickConfirm();
            }
            catch (Exception exception)
            {
                DebugHelper.LogException(exception);
            }
            this.Hide();
        }

        private void OnClick_Close()
        {
            try
            {
                this.Event_OnClickClose();
            }
            catch (Exception exception)
            {
                DebugHelper.LogException(exception);
            }
            this.Hide();
        }

        public override void Show(params object[] args)
        {
            // If nothing is on screen the invite shows now; otherwise it waits its turn.
            this.mQueue.Add(args);
            this.CheckQueue();
        }
    }
}
