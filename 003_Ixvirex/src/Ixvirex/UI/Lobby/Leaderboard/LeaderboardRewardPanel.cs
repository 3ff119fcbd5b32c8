/*
 * Shows the rank-reward table for one rank group at a time in an EnhancedScroller. The toggle at
 * index i in m_Menus selects RankGroupType value i + 1. Each selection fetches rows from the
 * LeaderboardRewardModel created in Awake, stores them in mData, reloads the scroller and scrolls
 * back to the top. The scroller's delegate methods then size and build cells from mData, using the
 * help prefab for Help and Help2 rows and the regular prefab for every other row.
 */
using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Leaderboard
{
    public class LeaderboardRewardPanel : MonoBehaviour, IEnhancedScrollerDelegate
    {
        [SerializeField]
        private GameObject m_Root = null;
        [SerializeField]
        private EnhancedScroller m_EnhancedScroller = null;
        [SerializeField]
        private EnhancedScrollerCellView m_CellPrefab = null;
        [SerializeField]
        private EnhancedScrollerCellView m_HelpCellPrefab = null;

        /// <summary>
        /// List order sets the group: OnToggleValueChanged adds 1 to the index, so the first toggle
        /// selects group value 1.
        /// </summary>
        [SerializeField]
        private List<LeaderboardRankGroupToggle> m_Menus = new List<LeaderboardRankGroupToggle>();
        [SerializeField]
        private List<GameObject> m_MenuButtonLockers = new List<GameObject>();
        [SerializeField]
        private LeaderboardRankGroupToggle m_DefaultToggle = null;

        [SerializeField]
        private Text[] m_MenuTitles = new Text[0];

        /// <summary>
        /// Heights returned to the scroller: 160 for reward rows and 60 for Help and Help2 rows.
        /// </summary>
        private const float CELL_HEIGHT = 160f;
        private const float HELP_CELL_HEIGHT = 60f;

        private LeaderboardRewardModel mModel = null;

        private RankGroupType mCurrentGroup = RankGroupType.Bronze;
        private List<LeaderboardRewardData> mData = new List<LeaderboardRewardData>();

        #region LifeCycle
        private void Awake()
        {
            mModel = new LeaderboardRewardModel();

            //Toggles
            for (int i = 0; i < m_Menus.Count; i++)
            {
                m_Menus[i].onValueChanged.AddListener(OnToggleValueChanged);
            }
            m_EnhancedScroller.Delegate = this;

            for (int i = 0; i < m_MenuTitles.Length; i++)
            {
                // Title i reads the key built from i + 1, so the first title uses "排行榜/1", the
                // second "排行榜/2", and so on.
                m_MenuTitles[i].text = Localization.GetFormat("排行榜/{0}", i+1);
            }
        }

        private void OnDestroy()
        {
            // Toggles
            for (int i = 0; i < m_Menus.Count; i++)
            {
                m_Menus[i].onValueChanged.RemoveListener(OnToggleValueChanged);
            }
        }
        #endregion//LifeCycle

        #region Interface
        public void Show()
        {
            m_Root.SetActive(true);
            // If the default toggle is already on, Bronze rows are loaded directly, because
            // setting isOn again would not raise the change handler. Either way RubuildData runs
            // afterwards.
            if (m_DefaultToggle.isOn)
            {
                // 預設值與Toggle Value值一致
                mCurrentGroup = RankGroupType.Bronze;
                mData = mModel.GetRankGroup(mCurrentGroup);
            }
            else
            {
                // 使UpdateData Call
                m_DefaultToggle.isOn = true;
            }
            RubuildData();
        }

        public void Hide()
        {
            m_Root.SetActive(false);
        }
        #endregion//Interface

        private void RubuildData()
        {
            // ReloadData asks this delegate again for the cell count and cells; setting the
            // normalized position to 1 then moves the view to the top.
            m_EnhancedScroller.ReloadData();
            if (m_EnhancedScroller.ScrollRect != null)
            {
                m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 1;
            }
        }

        #region IEnhancedScrollerDelegate
        /// <summary>
        /// An empty mData gives no cells; the indices passed to the other delegate methods come
        /// from this count.
        /// </summary>
        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return mData.Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            LeaderboardRewardData data = mData[dataIndex];
            switch (data.FieldType)
            {
                case FieldType.Help:
                case FieldType.Help2:
                    return HELP_CELL_HEIGHT;

                default:
                    return CELL_HEIGHT;
            }
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            LeaderboardRewardData data = mData[dataIndex];
            EnhancedScrollerCellView prefab = GetPrefab(data.FieldType);
            EnhancedScrollerCellView cellView = scroller.GetCellView(prefab);

            // Cells come from the scroller's pool for the chosen prefab. Both prefabs must carry a
            // component implementing IRewardCellView, or the cast gives null and UpdateData
            // throws.
            IRewardCellView rewardCellView = cellView as IRewardCellView;
            rewardCellView.UpdateData(data);
            return cellView;
        }

        /// <summary>
        /// Called by the scroller when it has no reusable cell for the prefab; the new copy's cell
        /// view component is returned.
        /// </summary>
        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            return (Instantiate(prefab)).GetComponent<EnhancedScrollerCellView>();
        }
        #endregion//IEnhancedScrollerDelegate

        private EnhancedScrollerCellView GetPrefab(FieldType _type)
        {
            switch (_type)
            {
                case FieldType.Help:
                case FieldType.Help2:
                    return m_HelpCellPrefab;

                default:
                    return m_CellPrefab;
            }
        }

        private void OnToggleValueChanged(ToggleEx _toggle, bool _isOn)
        {
            if (_isOn == false)
            {
                return;
            }
            // A toggle that is not in m_Menus gives -1 + 1 = 0.
            int index = m_Menus.IndexOf(_toggle as LeaderboardRankGroupToggle) + 1;

            mCurrentGroup = (RankGroupType)index;
            mData = mModel.GetRankGroup(mCurrentGroup);
            RubuildData();
        }
    }
}
