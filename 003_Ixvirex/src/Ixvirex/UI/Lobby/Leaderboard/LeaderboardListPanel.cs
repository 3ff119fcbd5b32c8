/*
 * Fills the leaderboard panel from LeaderboardRankModel and acts as the EnhancedScroller's
 * delegate. It subscribes to the model's list events in Awake. When the panel is shown, or the
 * model reports new data, it rebuilds a local row list and reloads the scroller. After a rebuild
 * from model data, the list starts with a null entry, drawn as the rank-group header cell,
 * followed by the current group's rows. A separate, lazily created cell under m_MyDataRoot shows
 * the player's own row, and the scroller layout depends on whether the viewed group is the
 * player's group.
 */
using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Leaderboard
{
    public class LeaderboardListPanel : MonoBehaviour, IEnhancedScrollerDelegate
    {
        private const float CELL_HEIGHT = 160;
        private const float TITLE_CELL_HEIGHT = 260;
        /// <summary>
        /// The NORMAL pair shrinks the scroller by 180 units and moves it by 90, half of that,
        /// which leaves room for the player's own row. The FULL_PAGE pair lets the scroller take
        /// its full parent size when that row is hidden.
        /// </summary>
        private const float SCROLLER_NORMAL_SIZE_DELTA_Y = -180;
        private const float SCROLLER_NORMAL_ANCHOR_POSITION_Y = 90;
        private const float SCROLLER_FULL_PAGE_SIZE_DELTA_Y = 0;
        private const float SCROLLER_FULL_PAGE_ANCHOR_POSITION_Y = 0;

        
        [SerializeField]
        private GameObject m_Root;
        [SerializeField]
        private EnhancedScroller m_EnhancedScroller;
        [SerializeField]
        private EnhancedScrollerCellView m_CellPrefab;
        [SerializeField]
        private EnhancedScrollerCellView m_RankGroupCellView;
        [SerializeField]
        private RectTransform m_ScrollerRectTrans;        
        [SerializeField]
        private LeaderboardListMenu m_ListMenu;
        [SerializeField]
        private RectTransform m_MyDataRoot;
        [SerializeField]
        private Text m_NoDataTip;
        [SerializeField]
        private Image m_RankGroupBackground;
        /// <summary>
        /// Indexed by group value minus one in RebuildData, so element 0 belongs to group value 1.
        /// There must be an entry for every group page that can be viewed.
        /// </summary>
        [SerializeField]
        private Texture2D[] m_RankGroupTextures = new Texture2D[0];
        [SerializeField]
        private RawImageEx m_RankGroupIcon;
        [SerializeField]
        private Text m_RankGroupTitle;
        [SerializeField]
        private Text m_RankGroupDescription;
        [SerializeField]
        private Text m_NoRankGroupTip;
        [SerializeField]
        private Text m_LastUpdateTime;
        [SerializeField]
        private Text m_RequireScore;
        [SerializeField]
        private Text m_RequireScoreTitle;
        [SerializeField]
        private Text m_DebugLocalRequiredTime;

        private LeaderboardRankModel mModel;
        private LeaderboardRankCellView mMyRankCellView;
        /// <summary>
        /// Backing list for the scroller: a null item stands for the header cell and any other item
        /// is one rank row.
        /// </summary>
        private List<LeaderboardRankData> mData = new List<LeaderboardRankData>();
        /// <summary>
        /// True between Show and Hide. Both model event handlers return early while it is false.
        /// </summary>
        private bool mIsDisplay;
        /// <summary>
        /// Background tints used by GetRankGroupColor; the default tint covers None and any value
        /// that is not listed.
        /// </summary>
        private readonly Color mGroupDefaultColor = new Color(0.16f, 0.16f, 0.16f, 0.78f);
        private readonly Color mGroupBronzeColor = new Color(0, 0.55f, 0);
        private readonly Color mGroupSilverColor = new Color(0, 0.55f, 0.71f);
        private readonly Color mGroupGoldColor = new Color(1, 0.63f, 0);
        private readonly Color mGroupPlatinumColor = new Color(0.63f, 0, 0);
        private readonly Color mGroupDiamondColor = new Color(0.71f, 0, 0.63f);
                
        /// <summary>
        /// Subscriptions live from Awake to OnDestroy, so they stay active while the panel is
        /// hidden. That is why both handlers check mIsDisplay.
        /// </summary>
        private void Awake()
        {
            mModel = LeaderboardRankModel.Instance;
            mModel.Event_GetRankingList += Event_GetRankingList;
            mModel.Event_RefreshList += Event_RefreshList; 
            m_EnhancedScroller.Delegate = this;
            m_NoDataTip.text = Localization.Get("任務/介面訊息18");
            m_NoRankGroupTip.text = Localization.Get("介面文字/無資料");
            m_RequireScoreTitle.text = Localization.Get("介面文字/結算文字提示2"); 
            m_DebugLocalRequiredTime.gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            mModel.Event_GetRankingList -= Event_GetRankingList;
            mModel.Event_RefreshList -= Event_RefreshList;
        }

        /// <summary>
        /// Case table: (true, false) shows the placeholder state through RebuildDefaultData.
        /// (false, false) rebuilds from the model and scrolls to the top. Any call with _isRollBack
        /// true rebuilds from the model and keeps the previous scroll position.
        /// </summary>
        public void Show(bool _isRequiringNewData, bool _isRollBack)
        {
            mIsDisplay = true;
            m_Root.SetActive(true);

            // The debug time label appears only when the debugger UI exists and its switching
            // button is visible.
            m_DebugLocalRequiredTime.gameObject.SetActive(DebuggerUI.Singleton != null && DebuggerUI.Singleton.SwitchingBtnVisible);

            if (_isRequiringNewData && !_isRollBack)
            {
                RebuildDefaultData();
            }
            else
            {
                RebuildData(!_isRollBack);
            }
        }

        public void Hide()
        {
            mIsDisplay = false;
            m_Root.SetActive(false);
        }

        /// <summary>
        /// Rebuilds the panel from the model's current group page. mData is refilled before
        /// ReloadData so the delegate callbacks see the new rows. The old scroll position is read
        /// before the reload so it can be restored when _isReset is false.
        /// </summary>
        private void RebuildData(bool _isReset = false)
        {
            m_ListMenu.ChangeGroup(mModel.CurrentGroupPage);
            mData.Clear();
            // Placeholder at data index 0; GetCellViewSize and GetCellView treat null as the
            // header cell.
            mData.Add(null);
            mData.AddRange(mModel.CurrentGroupData);
            
            LeaderboardRankData myData = mModel.MyRankData;
            // The own-row area and the shorter scroller layout are used only while the viewed page
            // is the player's own group; on any other page the list fills the panel.
            bool isSameGroup = (mModel.CurrentGroupPage == myData.RankGroup);
            SetDynamicSize(isSameGroup);
            m_MyDataRoot.gameObject.SetActive(isSameGroup);
            // The own cell is updated even when its root is hidden, so it is already current when
            // the player pages back to their own group.
            LeaderboardRankCellView myCell = GetMyRankCellView();
            myCell.UpdateData(myData);
            m_RequireScore.text = GetScoreDescription(mModel.IsOpening(), mModel.PromoteScore, myData.Score, isSameGroup);

            m_NoDataTip.gameObject.SetActive(mData.Count <= 1); // null data only
            m_RankGroupBackground.color = GetRankGroupColor(mModel.CurrentGroupPage);
            // With no group for the player, only the no-group tip is shown. Otherwise the icon,
            // title and time texts describe the viewed page, which may differ from the player's
            // group.
            if (RankGroupType.None == myData.RankGroup)
            {
                m_NoRankGroupTip.gameObject.SetActive(true);
                m_RankGroupIcon.gameObject.SetActive(false);
                m_RankGroupTitle.gameObject.SetActive(false);
                m_RankGroupDescription.gameObject.SetActive(false);
                m_LastUpdateTime.gameObject.SetActive(false);
                m_RequireScoreTitle.gameObject.SetActive(false);
            }
            else
            {
                int groupType = (int)mModel.CurrentGroupPage;
                // Group value n picks texture n - 1, for example value 3 picks element 2. The
                // viewed page must therefore have a value of at least 1 here.
                m_RankGroupIcon.texture = m_RankGroupTextures[groupType - 1];
                m_RankGroupTitle.text = Localization.GetFormat("排行說明/{0}", groupType);
                m_RankGroupDescription.text = GetCompetitionDescription();
                m_LastUpdateTime.text = GetLastUpdateTimeDescription();
                m_NoRankGroupTip.gameObject.SetActive(false);
                m_RankGroupIcon.gameObject.SetActive(true);
                m_RankGroupTitle.gameObject.SetActive(true);
                m_RankGroupDescription.gameObject.SetActive(true);
                m_LastUpdateTime.gameObject.SetActive(true);
                m_RequireScoreTitle.gameObject.SetActive(true);
            }

            // With _isReset the list jumps to the top, because a normalized vertical position of 1
            // is the top of a ScrollRect. Otherwise the captured position is written back so a
            // refresh does not jump.
            float oldScrollPosition = m_EnhancedScroller.ScrollPosition;
            m_EnhancedScroller.ReloadData();
            if (_isReset && null != m_EnhancedScroller.ScrollRect)
            {
                m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 1;
            }
            else
            {
                m_EnhancedScroller.ScrollPosition = oldScrollPosition;
            }
        }

        /// <summary>
        /// Used by Show when new data is requested. The list is emptied, the own row gets only the
        /// local user name and every header text is hidden. If the request succeeds,
        /// Event_GetRankingList later replaces this with RebuildData(true).
        /// </summary>
        private void RebuildDefaultData()
        {
            if (mData.Count > 0)
            {
                mData.Clear();
            }
            LeaderboardRankCellView myCell = GetMyRankCellView();
            myCell.UpdateMyData(global::ClientData.Instance.UserName);
            m_RankGroupBackground.color = GetRankGroupColor(RankGroupType.None);
            m_NoDataTip.gameObject.SetActive(false);
            m_NoRankGroupTip.gameObject.SetActive(false);
            m_RankGroupIcon.gameObject.SetActive(false);
            m_RankGroupTitle.gameObject.SetActive(false);
            m_RankGroupDescription.gameObject.SetActive(false);
            m_LastUpdateTime.gameObject.SetActive(false);
            m_RequireScoreTitle.gameObject.SetActive(false);            

            m_EnhancedScroller.ReloadData();
            if (null != m_EnhancedScroller.ScrollRect)
            {
                m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 0;
            }
        }

        /// <summary>
        /// Only the y values change; the x size and x position keep their inspector values.
        /// </summary>
        private void SetDynamicSize(bool _sameGroup)
        {
            Vector2 scrollerSize = m_ScrollerRectTrans.sizeDelta;
            scrollerSize.y = _sameGroup ? SCROLLER_NORMAL_SIZE_DELTA_Y : SCROLLER_FULL_PAGE_SIZE_DELTA_Y;
            m_ScrollerRectTrans.sizeDelta = scrollerSize;
            Vector2 scrollerPosition = m_ScrollerRectTrans.anchoredPosition;
            scrollerPosition.y = _sameGroup ? SCROLLER_NORMAL_ANCHOR_POSITION_Y : SCROLLER_FULL_PAGE_ANCHOR_POSITION_Y;
            m_ScrollerRectTrans.anchoredPosition = scrollerPosition;
        }

        /// <summary>
        /// A negative promote score gives an empty string, and zero or another viewed group gives
        /// "---". Otherwise the points still needed are shown with group separators, for example
        /// 12000 - 9500 gives "2,500" (N0 follows the current culture). Once the score reaches the
        /// target, a localized message is returned.
        /// </summary>
        private string GetScoreDescription(bool _isOpen, int _promoteScore, int _myScore, bool _isMyGroup)
        {
            if (_promoteScore < 0)
            {
                return string.Empty;
            }

            if(_promoteScore == 0 || !_isMyGroup)
            {
                return "---";
            }

            int diff = _promoteScore - _myScore;
            if(diff > 0)
            {
                return diff.ToString("N0");
            }
            return Localization.Get("介面文字/結算文字提示3");
        }

        /// <summary>
        /// Handles the model's ranking reply: hides the lobby loading modal, stamps the debug label
        /// and, on success, rebuilds and scrolls to the top. On failure the current rows stay.
        /// While the panel is hidden, nothing runs, including the modal hide.
        /// </summary>
        private void Event_GetRankingList(bool _result)
        {
            if (!mIsDisplay)
            {
                return;
            }

            LobbyModal.Instance.LoadingModal.Hide();
            m_DebugLocalRequiredTime.text = string.Format("TEST {0}", mModel.LocalRequiredTime.ToShortTimeString());
            if (_result)
            {
                RebuildData(true);
            }            
        }

        /// <summary>
        /// Refreshes the rows in place and keeps the scroll position.
        /// </summary>
        private void Event_RefreshList()
        {
            if (!mIsDisplay)
            {
                return;
            }

            RebuildData(false);
        }

        #region IEnhancedScroll implementation

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return mData.Count;
        }

        /// <summary>
        /// The header entry (null) is 260 units tall and rank rows are 160.
        /// </summary>
        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            LeaderboardRankData data = mData[dataIndex];
            if (null != data)
            {
                return CELL_HEIGHT;
            }
            return TITLE_CELL_HEIGHT;            
        }

        /// <summary>
        /// Rank rows come from the scroller's recycled pool of m_CellPrefab. The header is the
        /// single pre-placed m_RankGroupCellView and is returned as is.
        /// </summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            LeaderboardRankData data = mData[dataIndex];
            if(null != data)
            {
                LeaderboardRankCellView cell = scroller.GetCellView(m_CellPrefab) as LeaderboardRankCellView;
                cell.UpdateData(data);
                return cell;
            }

            return m_RankGroupCellView;
        }

        /// <summary>
        /// Always instantiates m_CellPrefab, whatever prefab the scroller passes. GetCellView only
        /// ever requests m_CellPrefab from the pool.
        /// </summary>
        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            var cell = Instantiate(m_CellPrefab).GetComponent<LeaderboardRankCellView>();
            return cell;
        }

        #endregion

        private Color GetRankGroupColor(RankGroupType _type)
        {
            switch (_type)
            {
                case RankGroupType.Bronze: return mGroupBronzeColor;
                case RankGroupType.Silver: return mGroupSilverColor;
                case RankGroupType.Gold: return mGroupGoldColor;
                case RankGroupType.Platinum: return mGroupPlatinumColor;
                case RankGroupType.Diamond: return mGroupDiamondColor;
                case RankGroupType.None: default: return mGroupDefaultColor;
            }
        }

        /// <summary>
        /// Joins the model's start and end times, converted by TimeTool and formatted MM/dd HH:mm,
        /// with the device's current UTC offset in hours. An offset of 8 gives "(UTC+8)" and 5.5
        /// gives "(UTC+5.5)". A value of -5 gives "(UTC-5)" because negative numbers already carry
        /// their sign.
        /// </summary>
        private string GetCompetitionDescription()
        {
            if (!mModel.IsOpening())
            {
                return Localization.Get("排行榜/未開放");
            }

            System.DateTime openDate = global::TimeTool.ConvertToDateTime(mModel.StartTime);
            System.DateTime endDate = global::TimeTool.ConvertToDateTime(mModel.EndTime);
            System.TimeSpan timeSpan = System.TimeZone.CurrentTimeZone.GetUtcOffset(System.DateTime.Now);
            string timeZone = timeSpan.TotalHours >= 0 ? string.Format("+{0}", timeSpan.TotalHours) : timeSpan.TotalHours.ToString();
            string timeResult = string.Format("{0} ~ {1} (UTC{2})", openDate.ToString("MM/dd HH:mm"), endDate.ToString("MM/dd HH:mm"), timeZone);
            return string.Format(Localization.Get("排行榜/時間"), timeResult);
        }

        /// <summary>
        /// Chooses the unit from the age of the last update: under 60 s the TimeSpan itself is
        /// formatted, then minutes below 3600 s, hours below 86400 s, and days beyond that. For
        /// example, 5400 s falls in the hours case.
        /// </summary>
        private string GetLastUpdateTimeDescription()
        {
            System.DateTime lastUpdateDate = global::TimeTool.ConvertToDateTime(mModel.LastUpdateTime);
            System.DateTime currentDate = System.DateTime.Now.ToLocalTime();
            System.TimeSpan timeSpan = currentDate - lastUpdateDate;
            if (timeSpan.TotalSeconds < 60)
            {
                return string.Format(Localization.Get("排行榜/顯示時間4"), timeSpan);
            }
            else if (timeSpan.TotalSeconds < 3600)
            {
                return string.Format(Localization.Get("排行榜/顯示時間1"), global::TimeTool.GetMinutes(timeSpan.TotalSeconds));
            }
            else if (timeSpan.TotalSeconds < 86400)
            {
                return string.Format(Localization.Get("排行榜/顯示時間2"), global::TimeTool.GetHours(timeSpan.TotalSeconds));
            }
            else
            {
                return string.Format(Localization.Get("排行榜/顯示時間3"), global::TimeTool.GetDays(timeSpan.TotalSeconds));
            }
        }

        /// <summary>
        /// Creates the player's own row once from the row prefab, parents it under m_MyDataRoot and
        /// stretches it to fill that area (anchors 0 to 1, zero size delta). It is reused
        /// afterwards and is never part of the scroller pool.
        /// </summary>
        private LeaderboardRankCellView GetMyRankCellView()
        {
            if (null == mMyRankCellView)
            {
                GameObject cellGO = Instantiate(m_CellPrefab.gameObject);
                RectTransform myDataRectTrans = cellGO.GetComponent<RectTransform>();
                myDataRectTrans.SetParent(m_MyDataRoot);
                myDataRectTrans.sizeDelta = Vector2.zero;
                myDataRectTrans.anchorMin = Vector2.zero;
                myDataRectTrans.anchorMax = Vector2.one;
                myDataRectTrans.anchoredPosition = Vector2.zero;
                myDataRectTrans.pivot = new Vector2(0.5f, 0.5f);
                myDataRectTrans.SetDefaultScale();
            
                Vector2 anchoredPosition = myDataRectTrans.transform.localPosition;
                myDataRectTrans.transform.localPosition = anchoredPosition;

                mMyRankCellView = cellGO.GetComponent<LeaderboardRankCellView>();
            }            
            return mMyRankCellView;
        }
    }
}
