/*
 * Drives the mail page: a Receive tab lists mails newest first, and a Write tab shows the send
 * panel. mOrderedMailData is a deferred LINQ query over ClientData.Instance.Mails sorted by
 * CreationTime. The scroller delegate methods re-enumerate that query, and OnMailDataUpdated
 * rebuilds it and reloads the list. Opening a mail saves the scroll position, hides the list and
 * sends a detail request; the reply opens the view panel. When the view panel or the send panel
 * hides, the list is reloaded at the saved position. Socket reply handlers are attached in Show
 * and detached in Hide, while list-update and child-panel events last from Awake to OnDestroy.
 */
using EnhancedUI.EnhancedScroller;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Community.Mail {
    /// <summary>
    /// Description: 寄信頁面
    /// </summary>
    public sealed class CommunityMailPanel : PanelEx, IEnhancedScrollerDelegate {

        /// <summary>
        /// Current tab; GetCellView fills cells only for Receive, and the tab click handlers use it
        /// to ignore taps on the tab that is already selected.
        /// </summary>
        private enum Page {
            Receive,
            Write,
        }

        #region Fiels

        /// <summary>
        /// Mail chosen in OnClickOpenMail; both the detail request and its reply use this id.
        /// </summary>
        private uint mReadMailId;
        /// <summary>
        /// Defaults to Receive, the enum's zero value, so OnClickReceiveMail does nothing before
        /// the first tab change; Show calls SetReceiveMail directly so the tab is applied anyway.
        /// </summary>
        private Page mPage;
        /// <summary>
        /// Deferred query: each Count() or ElementAt() call runs the descending sort again; the
        /// field is null until the first Show or list update.
        /// </summary>
        private System.Collections.Generic.IEnumerable<MailData> mOrderedMailData;

        [SerializeField]
        private CanvasGroup m_CanvasGroup = null;
        [SerializeField]
        private CommunityMailViewPanel m_MailViewPanel = null;
        [SerializeField]
        private CommunityMailSendPanel m_MailSendPanel = null;
        [SerializeField]
        private EnhancedScroller m_EnhancedScroller = null;
        [SerializeField]
        private CommunityCommonCellView m_CellPrefab = null;
        [SerializeField]
        private GameObject m_MailScroller = null;
        [SerializeField]
        private Text m_MailTipText = null;
        [SerializeField]
        private Button m_ReceiveMailButton = null;
        [SerializeField]
        private Text m_ReceiveMailButtonText = null;
        [SerializeField]
        private Button m_WriteMailButton = null;
        [SerializeField]
        private Text m_WriteMailButtonText = null;
        [SerializeField]
        private GameObject m_MailCountRoot = null;
        [SerializeField]
        private Text m_MailCount = null;


        #region Scroll Pos

        /// <summary>
        /// Scroller position saved when a mail is opened and restored by RefreshMailContent; it is
        /// 0 until the first mail is opened.
        /// </summary>
        private float mLastPos;

        #endregion

        private LobbyPageTweener mShowTween;

        #endregion


        #region Unity

        protected override void Awake() {
            base.Awake();

            m_EnhancedScroller.Delegate = this;
            m_ReceiveMailButton.onClick.AddListener(OnClickReceiveMail);
            m_WriteMailButton.onClick.AddListener(OnClickWriteMail);
            // The send panel raises OnHide at the end of every Hide, so each of its hides reloads
            // this list at the saved position.
            m_MailSendPanel.OnHide += RefreshMailContent;
            m_MailViewPanel.OnHide += OnMailViewHide;
            mShowTween = LobbyPageTweener.CreateClassPanelTweener(m_Canvas, m_CanvasGroup, 0.4f)
                                         .Init();

            // 收取郵件相關
            ClientData.Instance.OnMailListUpdated += OnMailDataUpdated;

            // The send panel calls HideCallback only on its close path, after it has hidden
            // itself; this switches the page back to the Receive tab.
            m_MailSendPanel.HideCallback += OnClickReceiveMail;
        }

        protected override void Start() {
            base.Start();

            // Scrolling stays off until Show turns it on, and Hide turns it off again.
            m_EnhancedScroller.ScrollRect.enabled = false;
        }

        protected override void OnEnable() {
            base.OnEnable();

            // Tab and tip texts are fetched again on every enable.
            m_ReceiveMailButtonText.text = Localization.Get("介面文字/收信");
            m_WriteMailButtonText.text = Localization.Get("介面文字/寫信");
            m_MailTipText.text = Localization.Get("介面文字/信件期限");
        }

        protected override void OnDestroy() {
            base.OnDestroy();

            m_ReceiveMailButton.onClick.RemoveListener(OnClickReceiveMail);
            m_WriteMailButton.onClick.RemoveListener(OnClickWriteMail);
            m_MailSendPanel.OnHide -= RefreshMailContent;
            m_MailViewPanel.OnHide -= OnMailViewHide;

            ClientData.Instance.OnMailListUpdated -= OnMailDataUpdated;

            m_MailSendPanel.HideCallback -= OnClickReceiveMail;
        }

        #endregion


        private void OnClickReceiveMail() {
            if (mPage == Page.Receive)
                return;

            SetReceiveMail();
        }

        /// <summary>
        /// Applies the Receive tab whether or not it is already selected: tab visuals, list and tip
        /// shown, both child panels hidden, and the list reloaded at the top.
        /// </summary>
        private void SetReceiveMail() {
            mPage = Page.Receive;
            Ixvirex.Lobby.SetTapOnButton(m_ReceiveMailButtonText, m_ReceiveMailButton.image);
            Ixvirex.Lobby.SetTapOffButton(m_WriteMailButtonText, m_WriteMailButton.image);
            m_MailScroller.SetActive(true);
            m_MailTipText.enabled = true;
            // Hiding the send panel raises its OnHide, so RefreshMailContent runs first; the
            // reload below then replaces its restored position with the top.
            m_MailSendPanel.Hide();
            m_MailViewPanel.Hide();
            m_EnhancedScroller.ReloadData();
            m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 1f;
        }

        private void OnClickWriteMail() {
            if (mPage == Page.Write)
                return;

            mPage = Page.Write;
            Ixvirex.Lobby.SetTapOffButton(m_ReceiveMailButtonText, m_ReceiveMailButton.image);
            Ixvirex.Lobby.SetTapOnButton(m_WriteMailButtonText, m_WriteMailButton.image);
            m_MailViewPanel.Hide();
            m_MailScroller.SetActive(false);
            m_MailTipText.enabled = false;
            // Show clears the receiver and disables the send button until a friend and a body are
            // given.
            m_MailSendPanel.Show();
        }

        /// <summary>
        /// Runs on ClientData's OnMailListUpdated, which is subscribed for the panel's whole life,
        /// so it rebuilds, reloads and updates the badge even while the page is hidden.
        /// </summary>
        private void OnMailDataUpdated() {
            FetchMailData();
            m_EnhancedScroller.ReloadData();
            m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 1f;
            UpdateUnreadMailCount();
        }

        private void OnClickOpenMail(uint mailId) {
            // Saved so that closing the mail view brings the list back to this point.
            mLastPos = m_EnhancedScroller.ScrollPosition;

            mReadMailId = mailId;
            m_MailScroller.SetActive(false);
            // The list stays hidden until OnSocketGetMailDetail either opens the view or shows the
            // list again.
            StartWaitGetMailDetail();
        }

        private void StartWaitGetMailDetail() {
            // The reply comes back through ClientData's Socket_GetMailDetail, which
            // OnSocketGetMailDetail handles only between Show and Hide.
            var content = ClientData.Instance.RequestMailDetail(mReadMailId);
            SocketRequestFactory
                .Create(SocketReqMode.Default, content)
                .Send();
        }

        private void StopWaitGetMailDetail() {
            RequestBase.HideUI();
        }

        private void OnSocketGetMailDetail(int ret) {
            // 1 means success; on any other result the list is shown again, and the loading UI is
            // still dismissed and the badge updated.
            if (ret == 1) {
                OnReceiveMail();
            } else {
                m_MailScroller.SetActive(true);
                RefreshMailContent();
            }
            StopWaitGetMailDetail();

            UpdateUnreadMailCount();
        }

        private void OnReceiveMail() {
            MailData mail;

            // Looks up the mail for this reply by the id saved when it was opened.
            if (ClientData.Instance.Mails.TryGetValue(mReadMailId, out mail) == true) {
                m_MailSendPanel.Hide();
                m_MailViewPanel.Show(mail);
                m_EnhancedScroller.ReloadData();

            } else {
                DebugHelper.LogErrorFormat("Can't find mail id: {0}", mReadMailId);
            }
        }

        private void OnMailViewHide() {
            m_MailScroller.SetActive(true);

            RefreshMailContent();
        }

        private void RefreshMailContent() {
            // 用 UpdateData() 會造成 scroller 目前位置異動卡住
            m_EnhancedScroller.ReloadData();
            // Restores the position saved in OnClickOpenMail after the reload.
            m_EnhancedScroller.ScrollPosition = mLastPos;
        }

        public override void Show(params object[] args) {
            // An exception during setup is logged, and the remaining steps of Show are skipped.
            try {
                // Detail and send replies are handled only while the page is shown; Hide detaches
                // both.
                ClientData.Instance.Socket_GetMailDetail += OnSocketGetMailDetail;
                ClientData.Instance.Socket_SendMail += OnSocketSendMail;

                m_EnhancedScroller.ScrollRect.enabled = true;

                // The query is built here only once; later rebuilds come from OnMailDataUpdated.
                if (mOrderedMailData == null) {
                    FetchMailData();
                }


                mShowTween.Show();

                // Show always lands on the Receive tab, even if Write was the last tab selected.
                SetReceiveMail();
                UpdateUnreadMailCount();

            } catch (Exception ex) {
                DebugHelper.LogException(ex);
            }

        }

        public override void Hide() {
            ClientData.Instance.Socket_GetMailDetail -= OnSocketGetMailDetail;
            ClientData.Instance.Socket_SendMail -= OnSocketSendMail;

            mShowTween.Hide();
            m_EnhancedScroller.ScrollRect.enabled = false;
        }

        private void FetchMailData() {
            // For example, mails created at times 5, 9 and 7 are listed as 9, 7, 5.
            mOrderedMailData = from m in ClientData.Instance.Mails.Values
                               orderby m.CreationTime descending
                               select m;
        }

        private void UpdateUnreadMailCount() {
            // A count of 0 or less hides the badge; a count of 3 shows "3".
            if (ClientData.Instance.UnreadMail > 0) {
                m_MailCountRoot.SetActive(true);
                m_MailCount.text = ClientData.Instance.UnreadMail.ToString();
            } else {
                m_MailCountRoot.SetActive(false);
            }
        }

        private void OnSocketSendMail(int arg0) {
            // After a send reply, SetReceiveMail hides the send panel and shows the reloaded list.
            SetReceiveMail();
        }

        /// <summary>
        /// Delegate interface implementation
        /// </summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex) {
            var cell = (CommunityCommonCellView)scroller.GetCellView(m_CellPrefab);


            // Only the Receive page fills the cell; on Write the cell is returned as the scroller
            // gave it.
            switch (mPage) {
                case Page.Receive: {
                        var mail = mOrderedMailData.ElementAt(dataIndex);
                        // A new control is made on every call, and the read-mail handler is
                        // attached to that new control.
                        var viewControl = new CommunityMailCellControl();
                        cell.SetControl(viewControl);

                        viewControl.SetMailData(mail);
                        viewControl.OnClickReadMail += OnClickOpenMail;

                    }
                    break;
            }

            return cell;
        }

        /// <summary>
        /// Delegate interface implementation
        /// </summary>
        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex) {
            // Every mail row is a fixed 160 units tall.
            return 160;
        }

        /// <summary>
        /// Delegate interface implementation
        /// </summary>
        public int GetNumberOfCells(EnhancedScroller scroller) {
            // Requires mOrderedMailData, which the first Show or list update sets; the count comes
            // from running the query again.
            return mOrderedMailData.Count();
        }

        /// <summary>
        /// Delegate interface implementation
        /// </summary>
        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab) {
            // Returns a copy of the prefab that the scroller passes in.
            return (CommunityCommonCellView)UnityEngine.Object.Instantiate(prefab);
        }
    }
}
