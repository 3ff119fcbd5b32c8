/*
 * A recycled list cell that holds no display logic of its own. It exposes its UI pieces through
 * read-only properties and leaves filling them to an ICommunityCellControll. SetControl keeps the
 * link two-way: it detaches the old controller with SetView(null), attaches the new one with
 * SetView(this), then refreshes it. The scroller's RefreshCellView is forwarded to the current
 * controller. Every element starts hidden, so a controller only needs to enable what it uses.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Community
{
    public sealed class CommunityCommonCellView : EnhancedScrollerCellView
    {
        private ICommunityCellControll m_Control;

        [SerializeField]
        private Image m_HeaderIcon;

        [SerializeField]
        private Text m_HeaderText;

        [SerializeField]
        private Image m_OnlineStatus;

        [SerializeField]
        private Text m_MiddleText;

        [SerializeField]
        private Text m_TopText;

        [SerializeField]
        private Text m_BottomText;

        [SerializeField]
        private Button m_BigButton;

        [SerializeField]
        private Text m_BigButtonText;

        [SerializeField]
        private Image m_BigButtonIcon;

        [SerializeField]
        private Button m_RightButton;

        [SerializeField]
        private Text m_RightButtonText;

        [SerializeField]
        private Button m_LeftButton;

        [SerializeField]
        private Text m_LeftButtonText;

        [SerializeField]
        private Button m_ShowInfoButton;

        [SerializeField]
        private Text m_Score;

        [SerializeField]
        private Text m_RemainDays;

        public Image HeaderIcon { get { return m_HeaderIcon; } }
        public Text HeaderText { get { return m_HeaderText; } }
        public Image OnlineStatus { get { return m_OnlineStatus; } }
        public Text MiddleText { get { return m_MiddleText; } }
        public Text TopText { get { return m_TopText; } }
        public Text BottomText { get { return m_BottomText; } }
        public Button BigButton { get { return m_BigButton; } }
        public Text BigButtonText { get { return m_BigButtonText; } }
        public Image BigButtonIcon { get { return m_BigButtonIcon; } }
        public Button RightButton { get { return m_RightButton; } }
        public Text RightButtonText { get { return m_RightButtonText; } }
        public Button LeftButton { get { return m_LeftButton; } }
        public Text LeftButtonText { get { return m_LeftButtonText; } }
        public Button ShowInfoButton { get { return m_ShowInfoButton; } }
        public Text Score { get { return m_Score; } }
        public Text RemainDays { get { return m_RemainDays; } }

        void Awake()
        {
            HideAll();
        }

        public void SetControl(ICommunityCellControll value)
        {
            // ReferenceEquals skips the whole detach, attach and refresh cycle when the same
            // controller is set again, or when null is set twice.
            if (false == object.ReferenceEquals(m_Control, value))
            {
                // The old controller is detached before m_Control changes, so it is not left
                // pointing at a view that another controller now fills.
                if (null != m_Control)
                    m_Control.SetView(null);

                m_Control = value;

                if (null != m_Control)
                {
                    m_Control.SetView(this);
                    // A new controller fills the cell immediately instead of waiting for the
                    // scroller's next refresh.
                    m_Control.RefreshCellView();
                }
            }
        }

        /// <summary>
        /// 重新整理Cell的顯示
        /// </summary>
        public override void RefreshCellView()
        {
            // With no controller attached, the cell is left unchanged.
            if (null != m_Control)
            {
                m_Control.RefreshCellView();
            }
        }

        public void HideAll()
        {
            // For each button, both the Button component and its image are turned off, which hides
            // the graphic and stops the button from reacting. The button texts are turned off
            // separately.
            m_BigButton.enabled = false;
            m_BigButton.image.enabled = false;
            m_BigButtonIcon.enabled = false;
            m_BigButtonText.enabled = false;
            m_BottomText.enabled = false;
            m_HeaderIcon.enabled = false;
            m_LeftButton.enabled = false;
            m_LeftButton.image.enabled = false;
            m_LeftButtonText.enabled = false;
            m_MiddleText.enabled = false;
            m_OnlineStatus.enabled = false;
            m_HeaderText.enabled = false;
            m_RemainDays.enabled = false;
            m_RightButton.enabled = false;
            m_RightButton.image.enabled = false;
            m_RightButtonText.enabled = false;
            m_Score.enabled = false;
            m_ShowInfoButton.enabled = false;
            m_ShowInfoButton.image.enabled = false;
            m_TopText.enabled = false;
        }
    }
}
