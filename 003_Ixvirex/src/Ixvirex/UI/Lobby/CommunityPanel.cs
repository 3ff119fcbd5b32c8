/*
 * The community hub page. It has three entry buttons, for ranking, friends and mail, each
 * switching the lobby to its page, plus badge counts for unread mail and pending community
 * notices. Awake sets the texts, builds a tweener that slides the buttons up and fades the panel
 * in, and subscribes to ClientData update events that re-run the badge updates; OnDestroy removes
 * those subscriptions. Show plays the tween, refreshes both badges and registers a back handler
 * that returns to the main page. Hide reverses the tween and removes the back handler.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby
{
    public class CommunityPanel : PanelEx
    {
        /// <summary>
        /// Final anchored Y positions of the buttons when the show tween ends; the ranking button
        /// sits higher than the other two.
        /// </summary>
        private const float BOTTOM_BUTTON_Y = -195.0f;
        private const float TOP_BUTTON_Y = -176.0f;
        private const float BUTTON_Y_OFFSET = 624.0f;
        /// <summary>
        /// Length in seconds of each tween.
        /// </summary>
        private const float TWEEN_DURATION = 0.4f;

        [SerializeField]
        private CanvasGroup m_CanvasGroup;

        // Ranking
        [SerializeField]
        private Button m_RankingButton;
        [SerializeField]
        private Text m_RankingTitleText;
        [SerializeField]
        private Text m_RankingContentText;
        private RectTransform m_RankingButtonTransform;

        // CompanyFriend
        [SerializeField]
        private Button m_CompanyButton;
        [SerializeField]
        private Text m_CompanyTitleText;
        [SerializeField]
        private Text m_CompanyContentText;
        private RectTransform m_CompanyButtonTransform;

        // Mail
        [SerializeField]
        private Button m_MailButton;
        [SerializeField]
        private Text m_MailTitleText;
        [SerializeField]
        private Text m_MailContentText;
        private RectTransform m_MailButtonTransform;

        // Unread Count
        [SerializeField]
        private GameObject m_CompanyCountRoot;
        [SerializeField]
        private Text m_CompanyCount;

        [SerializeField]
        private GameObject m_MailCountRoot;
        [SerializeField]
        private Text m_MailCount;

        // Show/Hide Tweener
        private LobbyPageTweener mShowTweener;
        // 未讀取Mail的數量
        private int mUnreadMail = 0;

        // Community Notice
        private int mCompanyRequest = 0;        //<- 交友邀請
        private int mWeaponMaterialGot = 0;     //<- 結盟獎勵
        private bool mCanAskWeaponMaterial = false;//<- 可以討獎盃 
        private int mInviteCount = 0;           //<- Facebook 好友邀請

        protected override void Awake()
        {
            // m_Canvas是自己就有的PanelEx那支，不得移除
            m_Canvas.enabled = false;

            // The panel starts invisible and lets clicks pass through. The tweener built below
            // drives the alpha and the canvas when the panel is shown.
            m_CanvasGroup.alpha = 0;
            m_CanvasGroup.blocksRaycasts = false;

            m_RankingTitleText.text = Localization.Get("lobby/組織同盟/介面訊息01");
            m_RankingContentText.text = Localization.Get("lobby/組織同盟/介面訊息02");
            m_CompanyTitleText.text = Localization.Get("lobby/組織同盟/介面訊息03");
            m_CompanyContentText.text = Localization.Get("lobby/組織同盟/介面訊息04");
            m_MailTitleText.text = Localization.Get("lobby/組織同盟/介面訊息05");
            m_MailContentText.text = Localization.Get("lobby/組織同盟/介面訊息06");

            m_RankingButtonTransform = m_RankingButton.GetComponent<RectTransform>();
            m_CompanyButtonTransform = m_CompanyButton.GetComponent<RectTransform>();
            m_MailButtonTransform = m_MailButton.GetComponent<RectTransform>();

            mShowTweener = new LobbyPageTweener(TWEEN_DURATION);
            // Each button rises from far below to its resting Y. The last argument staggers the
            // starts: ranking at 0 s, friends at 0.1 s and mail at 0.12 s.
            mShowTweener.AddTweenPosY(m_RankingButtonTransform, -800.0f, TOP_BUTTON_Y, 0);
            mShowTweener.AddTweenPosY(m_CompanyButtonTransform, -819.0f, BOTTOM_BUTTON_Y, 0.1f);
            mShowTweener.AddTweenPosY(m_MailButtonTransform, -819.0f, BOTTOM_BUTTON_Y, 0.12f);
            mShowTweener.AppendTweenPanel(m_Canvas, m_CanvasGroup);
            // Init runs only after all three button tweens and the panel have been added.
            mShowTweener.Init();

            m_RankingButton.onClick.AddListener(OnClickRank);
            m_MailButton.onClick.AddListener(OnClickMail);
            m_CompanyButton.onClick.AddListener(OnClickCompany);

            UpdateUnreadMailCount();
            UpdateCommunityNoticeCount();
            // The main page's notice flag is set from ClientData once here. This panel's own
            // badges are refreshed on each update event and on every Show.
            LobbyEventDispatcher.SetPageNotice(LobbyPage.CommunityMain, ClientData.Instance.IsCommunityNoticeOn);

            ClientData.Instance.OnMailListUpdated += UpdateUnreadMailCount;
            ClientData.Instance.OnFriendListUpdated += UpdateCommunityNoticeCount;
            ClientData.Instance.OnWeaponMaterialGotUpdated += UpdateCommunityNoticeCount;
        }

        protected override void OnDestroy()
        {
            m_RankingButton.onClick.RemoveListener(OnClickRank);
            m_MailButton.onClick.RemoveListener(OnClickMail);
            m_CompanyButton.onClick.RemoveListener(OnClickCompany);

            ClientData.Instance.OnMailListUpdated -= UpdateUnreadMailCount;
            ClientData.Instance.OnFriendListUpdated -= UpdateCommunityNoticeCount;
            ClientData.Instance.OnWeaponMaterialGotUpdated -= UpdateCommunityNoticeCount;
        }

        public override void Show(params object[] args)
        {
            mShowTweener.Show();
            UpdateUnreadMailCount();
            UpdateCommunityNoticeCount();
            // Paired with RemoveListener in Hide, so the back handler is active only while this
            // page is shown.
            GlobalBack.AddListener(OnClickBack);
            BeginnerGuideMain.Show(LobbyPage.CommunityMain);
        }

        public override void Hide()
        {
            mShowTweener.Hide();
            GlobalBack.RemoveListener(OnClickBack);
        }

        private void OnClickRank()
        {
            Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.CommunityRanking);
        }

        private void OnClickCompany()
        {
            Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.CommunityFriend);
        }

        private void OnClickMail()
        {
            Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.CommunityMail);
        }

        private void OnClickBack()
        {
            Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.Main);
        }

        private void UpdateUnreadMailCount()
        {
            mUnreadMail = ClientData.Instance.UnreadMail;
            // A count of 0 or below hides the badge root instead of showing "0".
            if (mUnreadMail > 0)
            {
                m_MailCountRoot.SetActive(true);
                m_MailCount.text = mUnreadMail.ToString();
            }
            else
            {
                m_MailCountRoot.SetActive(false);
            }
        }

        private void UpdateCommunityNoticeCount()
        {
            mCompanyRequest = ClientData.Instance.CompanyInviteRequest;
            mWeaponMaterialGot = ClientData.Instance.WeaponMaterialGot;
            mCanAskWeaponMaterial = ClientData.Instance.CanAskWeaponMaterial;
            mInviteCount = ClientData.Instance.FbData.InviteCount;

            // The badge appears if any source is pending, and the sources are added up with the
            // ask-for-material flag counted as one. For example, 2 requests, 0 rewards, the flag
            // set and 1 invite give 2 + 0 + 1 + 1 = 4.
            if (mCompanyRequest > 0 || mWeaponMaterialGot > 0 || mCanAskWeaponMaterial || mInviteCount > 0)
            {
                int count = mCompanyRequest + mWeaponMaterialGot + mInviteCount + (mCanAskWeaponMaterial ? 1 : 0);
                m_CompanyCountRoot.SetActive(true);
                m_CompanyCount.text = count.ToString();
            }
            else
            {
                m_CompanyCountRoot.SetActive(false);
            }
        }
    }
}
