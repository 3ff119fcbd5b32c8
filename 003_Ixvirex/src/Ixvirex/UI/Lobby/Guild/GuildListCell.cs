/*
 * Displays one guild as a row in NoGuildPanel's scroller. UpdateCell stores the display type and
 * the GuildData, creates the three icon loaders the first time, and calls RefreshCellView.
 * RefreshCellView fills the texts and the icon layers and chooses which action button is visible.
 * Button clicks are raised again as C# events that carry the cell's current mData. NoGuildPanel
 * subscribes to these once, when it creates the cell. The cell also listens to ClientData's apply
 * reply for its whole lifetime and locks its apply button after a successful reply.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using Ixvirex.UI.Lobby.Guild;

namespace Ixvirex.UI.Lobby.Guild
{
    public class GuildListCell : EnhancedScrollerCellView
    {
        [SerializeField]
        private RawImage m_Icon;
        [SerializeField]
        private RawImage m_IconFrame;
        [SerializeField]
        private RawImage m_IconBackground;
        [SerializeField]
        private Text m_GuildName;
        [SerializeField]
        private Text m_LevelText;
        [SerializeField]
        private Text m_LeaderNameTitle;
        [SerializeField]
        private Text m_LeaderName;
        [SerializeField]
        private Text m_MemberNumTitle;
        [SerializeField]
        private Text m_MemberNum;

        [SerializeField]
        private Button m_ApplyButton;
        [SerializeField]
        private Button m_AgreeButton;
        [SerializeField]
        private Button m_DetailButton;

        protected IconLoader mIconLoader1;
        protected IconLoader mIconLoader2;
        protected IconLoader mIconLoader3;

        /// <summary>
        /// Compared with NoGuildPanel.CellType values in RefreshCellView.
        /// </summary>
        int mShowType;
        GuildData mData;

        public event UnityAction<GuildData> ApplyButtonClicked;
        public event UnityAction<GuildData> AgreeButtonClicked;
        public event UnityAction<GuildData> DisagreeButtonClicked;
        public event UnityAction<GuildData> DetailButtonClicked;

        private void Awake()
        {
            m_ApplyButton.onClick.AddListener(ApplyButton_OnClick);
            m_AgreeButton.onClick.AddListener(AgreeButton_OnClick);
            m_DetailButton.onClick.AddListener(DetailButton_Onclick);

            m_LeaderNameTitle.text = Localization.GetFormat("介面文字/會長");
            m_MemberNumTitle.text = Localization.GetFormat("介面文字/人數");

            // The handler is attached in Awake and detached in OnDestroy. It checks only the reply
            // flag and not which guild was meant, so every live cell reacts to each successful
            // reply.
            ClientData.Instance.Socket_GuildApplyFor += Socket_GuildApplyFor;
        }

        void Start()
        {
        }

        private void OnDestroy()
        {
            m_ApplyButton.onClick.RemoveListener(ApplyButton_OnClick);
            m_AgreeButton.onClick.RemoveListener(AgreeButton_OnClick);
            m_DetailButton.onClick.RemoveListener(DetailButton_Onclick);

            // Clearing the events drops the cell's references to NoGuildPanel's handlers when the
            // cell is destroyed.
            ApplyButtonClicked = null;
            AgreeButtonClicked = null;
            DisagreeButtonClicked = null;
            DetailButtonClicked = null;

            ClientData.Instance.Socket_GuildApplyFor -= Socket_GuildApplyFor;
        }

        void ApplyButton_OnClick()
        {
            if (ApplyButtonClicked != null)
            {
                // mData is read at click time, so a recycled cell reports the guild it shows now,
                // not the one it was first bound to.
                ApplyButtonClicked(mData);
            }
        }

        void Socket_GuildApplyFor(bool _data)
        {
            if (_data)
            {
                // Only interactable is turned off, so the button stays on screen but greyed.
                m_ApplyButton.interactable = false;
            }
        }

        void AgreeButton_OnClick()
        {
            if (AgreeButtonClicked!=null)
            {
                AgreeButtonClicked(mData);
            }
        }

        void DisagreeButton_OnClick()
        {
            if (DisagreeButtonClicked!= null)
            {
                DisagreeButtonClicked(mData);
            }
        }

        void DetailButton_Onclick()
        {
            if (DetailButtonClicked != null)
            {
                DetailButtonClicked(mData);
            }
            Debug.LogWarning("detailBTN!");
        }

        /// <summary>
        /// The scroller reuses cells, so this method can run many times on one instance. The
        /// loaders are built only on the first call and reused after that.
        /// </summary>
        public void UpdateCell(int type, GuildData data)
        {
            mShowType = type;
            mData = data;
            if (mIconLoader1 == null)
            {
                mIconLoader1 = new IconLoader(m_Icon, this);
            }
            if (mIconLoader2 == null)
            {
                mIconLoader2 = new IconLoader(m_IconFrame, this);
            }
            if (mIconLoader3 == null)
            {
                mIconLoader3 = new IconLoader(m_IconBackground, this);
            }
            RefreshCellView();
        }

        public override void RefreshCellView()
        {
            m_GuildName.text = mData.Name;
            m_LevelText.text = "Lv." + mData.Level;
            m_LeaderName.text = mData.Master;
            m_MemberNum.text = mData.MemberNum + "/" + mData.MaxMemberNum;
            SetGuildIcon(mData.Icon);
            // Type 1 (guild list) shows Apply and type 2 (invite) shows Agree. Any other value,
            // such as NoGuildPanel's starting -1, hides both. The detail button is never toggled
            // here.
            switch (mShowType)
            {
                case (int)NoGuildPanel.CellType.GuildList:
                    m_ApplyButton.gameObject.SetActive(true);
                    m_AgreeButton.gameObject.SetActive(false);
                    break;
                case (int)NoGuildPanel.CellType.GuildInvite:
                    m_ApplyButton.gameObject.SetActive(false);
                    m_AgreeButton.gameObject.SetActive(true);
                    break;
                default:
                    m_ApplyButton.gameObject.SetActive(false);
                    m_AgreeButton.gameObject.SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// Entries 0 to 2 are the icon keys for the icon, frame and background layers, and entries
        /// 3 to 5 are HTML colour strings for the same layers, so the array needs at least six
        /// entries. The parse results are not checked.
        /// </summary>
        void SetGuildIcon(string[] _data)
        {
            Color color1;
            Color color2;
            Color color3;
            ColorUtility.TryParseHtmlString(_data[3], out color1);
            ColorUtility.TryParseHtmlString(_data[4], out color2);
            ColorUtility.TryParseHtmlString(_data[5], out color3);
            mIconLoader1.Load(_data[0]);
            mIconLoader2.Load(_data[1]);
            mIconLoader3.Load(_data[2]);
            m_Icon.color = color1;
            m_IconFrame.color = color2;
            m_IconBackground.color = color3;
        }
    }
}
