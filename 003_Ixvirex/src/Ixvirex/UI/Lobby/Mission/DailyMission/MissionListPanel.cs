/*
 * Shows the missions of the selected types as a scrolling list of MissionListCellView rows. Show
 * or SetupMissionList replace the type set. RebuildData then asks MissionModel.GetMissionList for
 * the matching rows, resets the scroll to the top and reloads the scroller, which calls back into
 * the IEnhancedScrollerDelegate methods for the count, the size and each cell. A server mission
 * list update rebuilds the list only while the canvas is enabled. Awake stores the panel in a
 * static field read through Instance.
 */
using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace Ixvirex.UI.Lobby.Mission.DailyMission
{
    public sealed class MissionListPanel : PanelEx, IEnhancedScrollerDelegate
    {
        /// <summary>
        /// One row: the mission's table entry and its server record. The cell view reads Detail for
        /// its countdown.
        /// </summary>
        public class CellData
        {
            public Data_Mission mission;

            public MissionData Detail;

        }


        private const int REQUEST_COUNT_MAX = 5;

        [SerializeField]
        private CanvasGroup m_CanvasGroup;

        [SerializeField]
        private EnhancedScroller m_EnhancedScroller;

        [SerializeField]
        private MissionListCellView m_CellPrefab;

        private static MissionListPanel mInstance = null;

        private LobbyPageTweener mShowTweener;

        /// <summary>
        /// Mission type filter; a HashSet, so a repeated type counts once.
        /// </summary>
        private HashSet<int> mMissionType = new HashSet<int>();

        private List<CellData> mFilteredMissionData = new List<CellData>();



        protected override void Awake()
        {
            base.Awake();

            mInstance = this;

            m_EnhancedScroller.Delegate = this;

            ClientData.Instance.OnMissionListUpdated += OnMissionListUpdated;

            mShowTweener = LobbyPageTweener.
                CreateClassPanelTweener(m_Canvas, m_CanvasGroup, 0.4f);

            mShowTweener.Init();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            ClientData.Instance.OnMissionListUpdated -= OnMissionListUpdated;
        }

        // Events
        //------------------------------------------------------

        void OnMissionListUpdated()
        {
            // A hidden panel skips the rebuild; Show rebuilds anyway when the panel opens.
            if (!m_Canvas.enabled)
                return;

            RebuildData();
        }

        // IPanel
        //------------------------------------------------------

        public override void Show(params object[] args)
        {
            // Each argument is unboxed to int. The set is replaced, not extended.
            mShowTweener.Show();

            mMissionType.Clear();

            for (int i = 0; i < args.Length; i++)
            {
                mMissionType.Add((int)args[i]);
            }

            RebuildData();
        }

        public override void Hide()
        {
            mShowTweener.Hide();
        }

        // Logic
        //------------------------------------------------------

        void RebuildData()
        {
            // A verticalNormalizedPosition of 1 puts the scroll at the top before the reload.
            mFilteredMissionData = MissionModel.GetMissionList(mMissionType);
            m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 1;
            m_EnhancedScroller.ReloadData();
        }

        // IEnhancedScrollerDelegate
        //------------------------------------------------------

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return mFilteredMissionData.Count();
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // Every row is a fixed 278 units tall.
            return 278;
        }

        public EnhancedScrollerCellView GetCellView(
            EnhancedScroller scroller,
            int dataIndex,
            int cellIndex)
        {
            // The scroller hands back a recycled or new view. The loader is created before the row
            // data is applied, because SetMissionData loads the icon only when a loader exists.
            MissionListCellView cellView =
                (MissionListCellView)scroller.GetCellView(m_CellPrefab);

            cellView.InitIconLoader(this);
            cellView.SetMissionData(mFilteredMissionData[dataIndex]);

            return cellView;
        }

        public EnhancedScrollerCellView InstantiateCellView(
            EnhancedScroller scroller,
            EnhancedScrollerCellView prefab)
        {
            return (MissionListCellView)Object.Instantiate(prefab);
        }

        public void SetupMissionList(params int[] _types)
        {
            // Same replace-then-rebuild as Show, but with typed int arguments and no show tween.
            mMissionType.Clear();
            for (int i = 0; i < _types.Length; i++)
            {
                mMissionType.Add(_types[i]);
            }

            RebuildData();
        }

        // public
        //------------------------------------------------------

        public List<CellData> FilteredMissionData
        {
            get
            {
                // Returns the live list, which RebuildData reassigns on each rebuild.
                return mFilteredMissionData;
            }
        }

        public static MissionListPanel Instance
        {
            get
            {
                return mInstance;
            }
        }
    }
}
