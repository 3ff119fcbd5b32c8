/*
 * Renders one row of the leaderboard list from a LeaderboardRankData. Ranks 1 to 10 show a texture
 * from m_RankTextures, other positive ranks show as text, and the local player's row also shows
 * how far its score is from its neighbours. UpdateMyData instead fills a highlighted placeholder
 * row from a name alone. The info button either raises the show-my-info event or asks for another
 * player's details, and the add-friend button sends a request by UID and stays disabled until the
 * next refresh.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Leaderboard
{
    public class LeaderboardRankCellView : EnhancedScrollerCellView
    {
        [SerializeField]
        private Image m_Background = null;
        [SerializeField]
        private RawImageEx m_RankIcon = null;
        [SerializeField]
        private Text m_Rank = null;
        [SerializeField]
        private Text m_Level = null;
        [SerializeField]
        private Text m_PlayerName = null;
        [SerializeField]
        private Text m_CharacterTitle = null;
        [SerializeField]
        private Text m_Character = null;
        [SerializeField]
        private Text m_Score = null;
        [SerializeField]
        private Text m_HigherScore = null;
        [SerializeField]
        private Text m_LowerScore = null;
        [SerializeField]
        private Button m_InfoButton = null;
        [SerializeField]
        private Button m_AddFriendButton = null;

        /// <summary>
        /// Indexed by rank - 1 for ranks 1 to 10, so it needs at least ten entries.
        /// </summary>
        [SerializeField]
        private Texture[] m_RankTextures = new Texture[0];

        private LeaderboardRankData mData = null;
        /// <summary>
        /// Orange tint applied by UpdateMyData to the placeholder row's background and text.
        /// </summary>
        private readonly Color mHightlightColor = new Color(1f, 0.7f, 0f);

        #region LifeCycle
        private void Awake()
        {
            m_InfoButton.onClick.AddListener(OnInfoButton_Click);
            m_AddFriendButton.onClick.AddListener(OnAddFriendButton_Click);
        }

        private void OnDestroy()
        {
            m_InfoButton.onClick.RemoveListener(OnInfoButton_Click);
            m_AddFriendButton.onClick.RemoveListener(OnAddFriendButton_Click);
        }
        #endregion//LifeCycle

        #region Interface
        public void UpdateData(LeaderboardRankData _data)
        {
            mData = _data;
            RefreshCellView();
        }

        /// <summary>
        /// Builds a placeholder row for the local player when there is no ranking data: every field
        /// reads "---" except the level, which shows "1", and the icon and both buttons are hidden.
        /// mData is left unchanged.
        /// </summary>
        public void UpdateMyData(string _myName)
        {
            m_PlayerName.text = _myName;

            // 「よく使う角色」情領域留空
            m_CharacterTitle.text = Localization.Get("介面文字/最佳角色");
            m_Level.text = "1";
            m_Character.text = "---";
            m_Score.text = "---";
            m_HigherScore.text = "---";
            m_LowerScore.text = "---";

            m_HigherScore.gameObject.SetActive(false);
            m_LowerScore.gameObject.SetActive(false);

            // 自已的名次
            m_Rank.text = "---";
            m_Rank.gameObject.SetActive(true);

            m_InfoButton.gameObject.SetActive(false);
            m_AddFriendButton.gameObject.SetActive(false);
            m_RankIcon.gameObject.SetActive(false);

            // 上色
            m_Background.color = mHightlightColor;
            m_Rank.color = mHightlightColor;
            m_Level.color = mHightlightColor;
            m_CharacterTitle.color = mHightlightColor;
            m_Character.color = mHightlightColor;
        }

        public override void RefreshCellView()
        {
            int rank = mData.Rank;
            // For example, rank 3 shows m_RankTextures[2], rank 11 shows the text "11", and a rank
            // of 0 or below shows "---".
            if (rank >= 1 && rank <= 10)
            {
                m_RankIcon.gameObject.SetActive(true);
                m_Rank.gameObject.SetActive(false);
                m_RankIcon.texture = m_RankTextures[rank - 1];
            }
            else
            {
                m_RankIcon.gameObject.SetActive(false);
                m_Rank.gameObject.SetActive(true);
                m_Rank.text = rank > 0 ? rank.ToString() : "---";
            }

            m_Level.text = string.Format("Lv.{0}", mData.Level);
            m_PlayerName.text = mData.Name;
            m_CharacterTitle.text = Localization.Get("介面文字/最佳角色");
            m_Character.text = Tools._String.UpperFirstLetter(mData.MainRole);
            // "N0" adds group separators and drops decimals; for example, 1234567 becomes
            // "1,234,567" in an English culture.
            m_Score.text = mData.Score.ToString("N0");
            m_InfoButton.gameObject.SetActive(true);

            // Gaps are computed only for the player's own row, and a negative neighbour score
            // means there is no neighbour, which gives 0 and hides the label. For example, Score
            // 500 with HigherScore 620 shows 120, and LowerScore 480 shows 20.
            if (mData.IsMe)
            {
                int higher = mData.HigherScore < 0 ? 0 : mData.HigherScore - mData.Score;
                int lower = mData.LowerScore < 0 ? 0 : mData.Score - mData.LowerScore;

                m_HigherScore.gameObject.SetActive(higher > 0);
                m_LowerScore.gameObject.SetActive(lower > 0);
                m_HigherScore.text = higher.ToString();
                m_LowerScore.text = lower.ToString();
            }
            else
            {
                m_HigherScore.gameObject.SetActive(false);
                m_LowerScore.gameObject.SetActive(false);

            }

            // 跟自已無關 && 不是好友
            bool isShowAdd = !mData.IsMe && !mData.InFriendList && !ClientData.Instance.InFriendListByUID(mData.UID);
            // Add-friend is hidden for the own row and for players listed as friends, either in
            // the row data or in ClientData's friend list. interactable is reset because clicking
            // disables it and cell views are reused for other rows.
            m_AddFriendButton.gameObject.SetActive(isShowAdd);
            m_AddFriendButton.interactable = true;
        }
        #endregion//Interface

        private void OnInfoButton_Click()
        {
            // The own row raises the dispatcher event that LeaderboardMain handles; other rows
            // request details by UID, and the reply reaches LeaderboardMain's socket callback.
            if (mData.IsMe)
            {
                LeaderboardEventDispatcher.ShowMyInfo();
            }
            else
            {
                FriendUtility.GetPlayerDetail(mData.UID);
            }
        }

        private void OnAddFriendButton_Click()
        {
            // Disabled at once so repeated clicks send nothing more; RefreshCellView turns it back
            // on.
            m_AddFriendButton.interactable = false;
            FriendUtility.AddFriendByUID(mData.UID);
        }
    }
}
