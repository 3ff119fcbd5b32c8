/*
 * A guild mission list that shows mission rows filtered by the mission type numbers passed to
 * Show. Show collects every argument into mMissionType and rebuilds the list. ClientData's
 * mission-list update also triggers a rebuild, but only while the canvas is enabled. A rebuild
 * asks MissionModel for the list matching the type set, scrolls to the top and reloads the
 * scroller. The scroller then reads its rows from mFilteredMissionData.
 */
using EnhancedUI.EnhancedScroller;


using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using MissionModel = Ixvirex.UI.Lobby.Mission.MissionModel;

namespace Ixvirex.UI.Lobby.Guild
{
    /// <summary>
    /// A read-only pair of a name and a message. Both fields start as empty strings and have no
    /// setters.
    /// </summary>
    public sealed class MessageCellData
    {
        private string mNickname;
        private string mMsg;
        public MessageCellData()
        {
            mNickname = string.Empty;
            mMsg = string.Empty;
        }

        public string Name { get { return mNickname; } }
        public string Msg { get { return mMsg; } }
    }

    public class GuildMissionPanel : PanelEx, IEnhancedScrollerDelegate
    {
        [SerializeField]
        private CanvasGroup m_CanvasGroup;

        [SerializeField]
        private EnhancedScroller m_EnhancedScroller;

        [SerializeField]
        private UI.Lobby.Mission.DailyMission.MissionListCellView m_CellPrefab;

        /// <summary>
        /// A set of mission type numbers. A duplicate Show argument collapses into one entry.
        /// </summary>
        private HashSet<int> mMissionType = new HashSet<int>();

        private List<UI.Lobby.Mission.DailyMission.MissionListPanel.CellData> mFilteredMissionData
            = new List<UI.Lobby.Mission.DailyMission.MissionListPanel.CellData>();

        protected override void Awake()
        {
            base.Awake();
            m_EnhancedScroller.Delegate = this;
            ClientData.Instance.OnMissionListUpdated += OnMissionListUpdated;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            ClientData.Instance.OnMissionListUpdated -= OnMissionListUpdated;
        }

        private void OnMissionListUpdated()
        {
            // Updates that arrive while the panel is hidden are skipped. Show rebuilds anyway, so
            // the list is current when the panel opens again.
            if (!m_Canvas.enabled) return;
            RebuildData();
        }

        public override void Show(params object[] args)
        {
            base.Show();
            m_Canvas.enabled = true;

            if (m_EnhancedScroller.ScrollRect != null)
            {
                m_EnhancedScroller.ScrollRect.enabled = true;
            }

            mMissionType.Clear();
            for (int i = 0, len = args.Length; i < len; i++)
            {
                // Every argument must be a boxed int. For example, Show(3, 5, 5) filters on types
                // 3 and 5.
                mMissionType.Add((int)args[i]);
            }

            RebuildData();
        }

        public override void Hide()
        {
            base.Hide();
            m_Canvas.enabled = false;

            if (m_EnhancedScroller.ScrollRect != null)
            {
                m_EnhancedScroller.ScrollRect.enabled = false;
            }
        }

        private void RebuildData()
        {
            // The returned list replaces the field, so ReloadData below reads the new rows.
            mFilteredMissionData = MissionModel.GetMissionList(mMissionType);
            m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 1.0f;
            m_EnhancedScroller.ReloadData();
        }

        #region EnhancedScroller Handlers

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return mFilteredMissionData.Count();
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // Fixed row height of 278 units for every mission.
            return 278f;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            var cellView = (UI.Lobby.Mission.DailyMission.MissionListCellView)scroller.GetCellView(m_CellPrefab);
            // Called on every fetch, including for recycled views, before the mission data is set.
            cellView.InitIconLoader(this);
            cellView.SetMissionData(mFilteredMissionData[dataIndex]);

            return cellView;
        }

        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            return (UI.Lobby.Mission.DailyMission.MissionListCellView)Object.Instantiate(prefab);
        }

        #endregion
    }
}
