/*
 * Two scroller cell views for the reward table, both filled through IRewardCellView.UpdateData.
 * LeaderboardRewardCellView shows a rank label, diamond, coin and item amounts and a table
 * description, using the nested RewardContent to show or hide each block. It also listens for
 * item-icon load events to reapply its icon, and opens an item detail dialog when clicked.
 * LeaderboardRewardHelpCellView shows Help and Help2 rows as a title plus either a score line or a
 * description, all built from the row's table fields.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Leaderboard
{
    public class LeaderboardRewardCellView : EnhancedScrollerCellView, IRewardCellView
    {
        /// <summary>
        /// Keys for one rank and for a rank range; for example, start 4 and end 10 give
        /// "共用排名/4_10".
        /// </summary>
        private const string KEY_RANK = "共用排名/{0}";
        private const string KEY_RANK_RANGE = "共用排名/{0}_{1}";

        [SerializeField]
        private Text m_Rank = null;
        [SerializeField]
        private Button m_Button = null;
        [SerializeField]
        private RewardContent m_Diamond = null;
        [SerializeField]
        private RewardContent m_Coin = null;
        [SerializeField]
        private RewardContent m_Item = null;
        [SerializeField]
        private RewardContent m_Description = null;

        private LeaderboardRewardData mData = null;

        #region LifeCycle
        private void Awake()
        {
            LeaderboardEventDispatcher.Event_OnItemIconLoaded += Event_OnIconLoaded;
            m_Button.onClick.AddListener(OnButtonClick);
        }

        private void OnDestroy()
        {
            LeaderboardEventDispatcher.Event_OnItemIconLoaded -= Event_OnIconLoaded;
            m_Button.onClick.RemoveListener(OnButtonClick);
        }
        #endregion//LifeCycle

        #region Interface
        public void UpdateData(LeaderboardRewardData _data)
        {
            mData = _data;
            RefreshCellView();
        }
        /// <summary>
        /// Fills every block from mData; UpdateData must have run first, because mData starts as
        /// null.
        /// </summary>
        public override void RefreshCellView()
        {
            m_Rank.text = GetRankDescription(mData);
            m_Diamond.UpdateData(mData.Diamonds);
            m_Coin.UpdateData(mData.Coins);
            LoadItemIcon(mData.IconName);
            ShowDescription(mData.Table);
        }
        #endregion//Interface

        // Utility===================================
        private void LoadItemIcon(string _iconName)
        {
            // The icon is loaded from the pic/item/ folder under the row's IconName.
            string iconPath = string.Format("pic/item/{0}", _iconName);
            m_Item.UpdateData(mData.Items, _iconName, iconPath);
        }

        /// <summary>
        /// A null table hides the description block, because an empty message turns its root off.
        /// </summary>
        private void ShowDescription(Data_Rank_Reward _table)
        {
            if (_table == null)
            {
                m_Description.UpdateDescription(string.Empty);
                return;
            }

            // An empty or missing 說明 value hides the block; otherwise the key combines the tier
            // (獎盃階層) with that value.
            string doec = string.IsNullOrEmpty(_table.說明) ? string.Empty : Localization.GetFormat("{0}/說明{1}", _table.獎盃階層, _table.說明);
            m_Description.UpdateDescription(doec);
        }

        /// <summary>
        /// Example rows use a tier key with 判斷1. Other rows treat an EndRank of 0 as open-ended:
        /// start 1 and end 1 give "共用排名/1", start 11 and end 0 give "共用排名/11", and start 4 and end
        /// 10 use the range key.
        /// </summary>
        private string GetRankDescription(LeaderboardRewardData _data)
        {
            switch (_data.FieldType)
            {
                case FieldType.Help:
                    global::DebugHelper.LogWarningFormat("不應該在獎勵欄位出現說明的資料:{0}", _data.Table.Id);
                    return string.Empty;

                case FieldType.Example:
                    return Localization.GetFormat("{0}/{1}", _data.Table.獎盃階層, _data.Table.判斷1);

                default:
                    // 若和結束名次一樣 或是 結束名次是 - 就顯示單獨
                    if (_data.StartRank == _data.EndRank || _data.EndRank == 0)
                    {
                        return Localization.GetFormat(KEY_RANK, _data.StartRank);
                    }
                    return Localization.GetFormat(KEY_RANK_RANGE, _data.StartRank, _data.EndRank);
            }
        }

        private void OnButtonClick()
        {
            // Rows without an ItemID ignore the click.
            if (mData == null || string.IsNullOrEmpty(mData.ItemID))
            {
                return;
            }

            LobbyModal.Instance.ItemDetailDialog.Show(mData.ItemID);
        }

        /// <summary>
        /// Every live reward cell receives each load event; only cells whose row has that ItemID
        /// reapply the icon.
        /// </summary>
        private void Event_OnIconLoaded(string _itemID)
        {
            if (mData == null || mData.ItemID != _itemID)
            {
                return;
            }
            LoadItemIcon(mData.IconName);
        }

        [System.Serializable]
        private class RewardContent
        {
            [SerializeField]
            private GameObject m_Root = null;
            [SerializeField]
            private Text m_Text = null;
            [SerializeField]
            private RawImage m_Icon = null;

            public void UpdateData(int _count, string _iconName = "", string _iconPath = "")
            {
                // The block shows for any non-zero count, negatives included, while the text reads
                // "---" unless the count is positive. For example, -1 shows "---", 0 hides the
                // block and 25 shows "25".
                m_Root.SetActive(_count < 0 || _count > 0);

                m_Text.text = _count > 0 ? _count.ToString() : "---";
                if (m_Icon != null)
                {
                    // An empty name clears the texture. Otherwise the bundle load runs only when
                    // the current texture's name differs, so a reused cell that already shows the
                    // same icon skips reloading.
                    if (_iconName == string.Empty)
                    {
                        m_Icon.texture = null;
                    }
                    else if (m_Icon.texture == null || m_Icon.texture.name != _iconName)
                    {
                        AssetManUtility.SetIconFromBundle(m_Icon, _iconPath);
                    }
                }
            }

            /// <summary>
            /// Description mode shows the block only for a non-empty message and clears any icon
            /// texture.
            /// </summary>
            public void UpdateDescription(string _msg)
            {
                m_Root.SetActive(!string.IsNullOrEmpty(_msg));
                m_Text.text = _msg;

                if (m_Icon != null)
                {
                    m_Icon.texture = null;
                }
            }
        }
    }

    public class LeaderboardRewardHelpCellView : EnhancedScrollerCellView, IRewardCellView
    {
        [SerializeField]
        private Text m_Title = null;
        [SerializeField]
        private GameObject m_ScoreRoot = null;
        [SerializeField]
        private Text m_ScoreTitle = null;
        [SerializeField]
        private Text m_Score = null;
        [SerializeField]
        private Text m_Description = null;

        private LeaderboardRewardData mData = null;

        #region Interface
        public void UpdateData(LeaderboardRewardData _data)
        {
            mData = _data;
            RefreshCellView();
        }

        public override void RefreshCellView()
        {
            // The title key combines the tier with 判斷1 and a "_1" suffix.
            m_Title.text = Localization.GetFormat("{0}說明/{1}_1", mData.Table.獎盃階層, mData.Table.判斷1);

            // Help rows show the score block only when 判斷2 is positive. Help2 rows show the
            // description instead, which stays visible but empty when 判斷2 is zero or below.
            if (mData.FieldType == FieldType.Help)
            {
                m_Description.gameObject.SetActive(false);
                int score = mData.Table.判斷2;
                if (score > 0)
                {
                    ShowScore(score);
                }
                else
                {
                    m_ScoreRoot.SetActive(false);
                }
            }
            else
            {
                m_ScoreRoot.SetActive(false);
                m_Description.gameObject.SetActive(true);
                m_Description.text = mData.Table.判斷2 > 0 ? Localization.GetFormat("{0}說明/{1}_2", mData.Table.獎盃階層, mData.Table.判斷2) : string.Empty;
            }
        }
        #endregion//Interface

        private void ShowScore(int _score)
        {
            m_ScoreRoot.SetActive(true);
            // The score title is keyed by 判斷1 with the "_2" suffix, while the value shown is 判斷2.
            m_ScoreTitle.text = Localization.GetFormat("{0}說明/{1}_2", mData.Table.獎盃階層, mData.Table.判斷1);
            m_Score.text = _score.ToString();
        }
    }
}
