/*
 * Guild manager's review list for join applications. On Show it requests the list from the server
 * and fills a scrolling list from the replies. Awake subscribes one handler to three ClientData
 * socket events: the apply list, an accept and a refuse. A delivery from any of them replaces the
 * whole list, and OnDestroy removes all three subscriptions. Rows built by InstantiateCellView
 * send accept or refuse for the row's Fuid. An empty result shows a localized no-data text instead
 * of rows.
 */
using EnhancedUI.EnhancedScroller;

using Ixvirex.LobbyUI;

using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Guild
{
    /// <summary>
    /// 申請審查清單 (管理者)
    /// </summary>
    public class CheckApplyModal : PanelEx, IEnhancedScrollerDelegate
    {
        [SerializeField]
        private EnhancedScroller m_EnhancedScroller;

        [SerializeField]
        private EnhancedScrollerCellView m_CellPrefab;

        [SerializeField]
        private Text m_NoDataText;

        public System.Action HideCallback = () =>
        {
        };

        private System.Collections.Generic.List<ApplyMemberData> mDisplayData
            = new System.Collections.Generic.List<ApplyMemberData>();

        /// <summary>
        /// Set from the first Show argument.
        /// </summary>
        private int mPreviousPage;

        protected override void Awake()
        {
            base.Awake();
            // All three events deliver MemberApply arrays, so the same handler serves each one and
            // rebuilds the list from whatever array arrives.
            ClientData.Instance.Socket_GuildApplyList += Socket_GuildApplyList;
            ClientData.Instance.Socket_GuildMemberApply += Socket_GuildApplyList;
            ClientData.Instance.Socket_GuildMemberRefuse += Socket_GuildApplyList;

            // Set after the subscriptions, so the scroller can query this panel from here on.
            // OnDestroy clears it again.
            m_EnhancedScroller.Delegate = this;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            ClientData.Instance.Socket_GuildApplyList -= Socket_GuildApplyList;
            ClientData.Instance.Socket_GuildMemberApply -= Socket_GuildApplyList;
            ClientData.Instance.Socket_GuildMemberRefuse -= Socket_GuildApplyList;

            m_EnhancedScroller.Delegate = null;
        }

        public override void Show(params object[] args)
        {
            base.Show();
            m_Canvas.enabled = true;

            mPreviousPage = ((System.Collections.IList)args).GetInt(0);
            // The reload below draws whatever mDisplayData holds now. The requested rows appear
            // when a reply reaches Socket_GuildApplyList.
            GuildUtility.GuildApplyList(string.Empty);

            if (m_EnhancedScroller.ScrollRect != null)
            {
                m_EnhancedScroller.ScrollRect.enabled = true;
            }
            
            // A position of 1 is the top of the scroll rect, so the list opens at its first row.
            m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 1.0f;
            m_EnhancedScroller.ReloadData();

            GlobalBack.AddListener(OnCloseClick);

        }

        public override void Hide()
        {
            base.Hide();
            m_Canvas.enabled = false;

            if (m_EnhancedScroller.ScrollRect != null)
            {
                m_EnhancedScroller.ScrollRect.enabled = false;
            }

            GlobalBack.RemoveListener(OnCloseClick);
        }

        /// <summary>
        /// Copies the rows into the list the scroller reads, so later changes to the passed list do
        /// not alter the displayed rows.
        /// </summary>
        private void SetDisplayData(System.Collections.Generic.List<ApplyMemberData> _data)
        {
            mDisplayData.Clear();
            for (int i = 0; i < _data.Count; i++)
            {
                mDisplayData.Add(_data[i]);
            }

            // The count comes from the copied rows. For example, an empty reply gives 0 and shows
            // the no-data text, while one applicant gives 1 and hides it.
            if (GetNumberOfCells(m_EnhancedScroller) == 0)
            {
                m_NoDataText.text = Localization.Get("介面文字/無邀請資料");
                m_NoDataText.enabled = true;
            }
            else
            {
                m_NoDataText.enabled = false;
            }

            // Scrolls back to the top and reloads so that the cell views are rebuilt from the new
            // rows. Without ReloadData the scroller would keep drawing the old rows.
            m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 1.0f;
            m_EnhancedScroller.ReloadData();
        }

        private void Socket_GuildApplyList(MemberApply[] _data)
        {
            // A null reply clears the data, reloads the scroller and shows the empty-list
            // text.
            if (_data != null)
            {
                var dataList = new List<ApplyMemberData>();
                for (int i = 0; i < _data.Length; i++)
                {
                    var m = _data[i];
                    // Each server record is wrapped in an ApplyMemberData, and array order becomes
                    // row order.
                    var memberData = new ApplyMemberData(m);
                    dataList.Add(memberData);
                }

                SetDisplayData(dataList);
            }
            else
            {
                // An empty list goes through the same path, so the old rows are cleared and the
                // no-data text is shown.
                SetDisplayData(new List<ApplyMemberData>());
            }
        }

        private void CellAcceptButton_OnClick(ApplyMemberData _data)
        {
            GuildUtility.GuildMemberApply(_data.Fuid);
        }

        private void CellRejectButton_OnClick(ApplyMemberData _data)
        {
            GuildUtility.GuildMemberRefuse(_data.Fuid);
        }

        private void OnCloseClick()
        {
            Hide();
            HideCallback();
        }

        #region EnhancedScroller Handlers
        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return mDisplayData.Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // Fixed row height of 160 units, the same for every applicant.
            return 160f;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            // The scroller either recycles a view or calls InstantiateCellView. Only the data is
            // replaced here; the button wiring stays.
            ApplyInfoCell cellView = scroller.GetCellView(m_CellPrefab) as ApplyInfoCell;
            cellView.dataIndex = dataIndex;

            cellView.UpdateCell(mDisplayData[dataIndex]);

            return cellView;
        }
        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            // The name is qualified because both System and UnityEngine are imported, and a bare
            // Object would be ambiguous.
            var cell = UnityEngine.Object.Instantiate(prefab).GetComponent<ApplyInfoCell>();

            // Wired once for each created cell, so recycled cells do not collect duplicate
            // handlers.
            cell.AgreeButtonClicked += CellAcceptButton_OnClick;
            cell.DisagreeButtonClicked += CellRejectButton_OnClick;

            return cell;
        }
        #endregion
    }
}
