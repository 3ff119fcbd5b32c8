/*
 * Lists the members of one guild in an EnhancedScroller and reacts to guild socket events. Show
 * takes the GuildUnit to display and asks the server for its member list. The member-list,
 * job-change and kick events each turn the received member array into GuildMemberData objects and
 * hand them to SetDisplayData. SetDisplayData refills mDisplayData, which the scroller delegate
 * methods read, then toggles the no-data text and reloads from the top. A confirmed quit sends a
 * leave request, and a successful leave event moves the lobby back to its main page.
 */
using EnhancedUI.EnhancedScroller;

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Guild
{
    public class GuildMemberPanel : PanelEx, IEnhancedScrollerDelegate
    {
        [SerializeField]
        private Text m_PlayerName;
        [SerializeField]
        private Text m_Level;
        [SerializeField]
        private Text m_Job;
        [SerializeField]
        private RawImage m_Photo;
        [SerializeField]
        private Button m_CheckApplyButton;
        [SerializeField]
        private Button m_QuitGuildButton;
        [SerializeField]
        private Text m_ChackApplyText;

        [SerializeField]
        private Text m_QuitGuildText;
        [SerializeField]
        private Text m_NoDataText;
        [SerializeField]
        private EnhancedScroller m_EnhancedScroller;
        [SerializeField]
        private EnhancedScrollerCellView m_CellPrefab;

        /// <summary>
        /// Single source for the scroller: GetNumberOfCells and GetCellView both read it.
        /// SetDisplayData clears and refills this same instance instead of replacing it.
        /// </summary>
        private List<GuildMemberData> mDisplayData = new List<GuildMemberData>();
        private int mCurrentPage;
        private GuildUnit mGuildData;


        protected override void Awake()
        {
            base.Awake();
            m_QuitGuildText.text = Localization.GetFormat("介面文字/退出公會");
            m_ChackApplyText.text = "審核申請";
            // The scroller asks this panel for cell count, size and views, so the delegate has to
            // be set before any ReloadData call.
            m_EnhancedScroller.Delegate = this;
            m_CheckApplyButton.onClick.AddListener(CheckApplyButton_OnClick);
            m_QuitGuildButton.onClick.AddListener(QuitGuildButton_OnClick);
            // Subscribed in Awake rather than on show, so member lists pushed while the panel is
            // hidden still update the list. OnDestroy removes the same four handlers.
            ClientData.Instance.Socket_GuildMemberList += Socket_GuildMemberList;
            ClientData.Instance.Socket_GuildJob += Socket_GuildJob;
            ClientData.Instance.Socket_GuildMemberKick += Socket_GuildMemberKick;
            ClientData.Instance.Socket_GuildLeave += Socket_GuildLeave;

        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Clearing the delegate stops the scroller from calling back into a destroyed panel.
            m_EnhancedScroller.Delegate = null;
            m_QuitGuildButton.onClick.RemoveAllListeners();
            m_CheckApplyButton.onClick.RemoveAllListeners();
            ClientData.Instance.Socket_GuildMemberList -= Socket_GuildMemberList;

            ClientData.Instance.Socket_GuildJob -= Socket_GuildJob;
            ClientData.Instance.Socket_GuildMemberKick -= Socket_GuildMemberKick;
            ClientData.Instance.Socket_GuildLeave -= Socket_GuildLeave;
        }

        public override void Show(params object[] args)
        {
            base.Show();
            m_Canvas.enabled = true;
            m_CheckApplyButton.gameObject.SetActive(true);
            // When called with no arguments, the previously stored guild and list are kept and no
            // new request is sent. args[0] must be a non-null GuildUnit, because its guild_id is
            // read right away.
            if (args.Length > 0)
            {
                mGuildData = args[0] as GuildUnit;
                // The reply arrives later through Socket_GuildMemberList. Until then, the
                // ReloadData below redraws whatever mDisplayData already holds.
                GuildUtility.GetGuildMemberList(mGuildData.guild_id);
            }
            if (m_EnhancedScroller.ScrollRect != null)
            {
                m_EnhancedScroller.ScrollRect.enabled = true;
            }
            // A vertical normalized position of 1 is the top of the ScrollRect, so each show
            // starts at the first member.
            m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 1;
            m_EnhancedScroller.ReloadData();
        }

        public override void Hide()
        {
            base.Hide();
            // Only the canvas and scroll rect are disabled. The GameObject stays alive, so the
            // socket handlers keep updating mDisplayData while the panel is hidden.
            m_Canvas.enabled = false;
            if (m_EnhancedScroller.ScrollRect != null)
            {
                m_EnhancedScroller.ScrollRect.enabled = false;
            }
        }

        private void SetDisplayData(List<GuildMemberData> _data)
        {
            // The caller's list is copied item by item, so later changes to that list do not reach
            // the scroller.
            mDisplayData.Clear();

            for (int i = 0; i < _data.Count; i++)
                mDisplayData.Add(_data[i]);

            // GetNumberOfCells returns mDisplayData.Count, so this check must come after the
            // refill. For example, an empty member array gives 0 and shows the no-data text.
            if (GetNumberOfCells(m_EnhancedScroller) == 0)
            {
                m_NoDataText.text = "無公會成員";
                m_NoDataText.enabled = true;
            }
            else
            {
                m_NoDataText.enabled = false;

            }

            m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 1;
            m_EnhancedScroller.ReloadData();

        }

        private void Socket_GuildMemberList(SGuildMemberList _data)
        {
            // A null member array is ignored and the current list stays on screen. An empty array
            // clears the list.
            if (_data.members != null)
            {
                List<GuildMemberData> _memberData = new List<GuildMemberData>();
                for (int i = 0; i < _data.members.Length; i++)
                {
                    GuildMembers _member = _data.members[i];
                    var d = new GuildMemberData(_member);
                    _memberData.Add(d);
                }

                SetDisplayData(_memberData);
            }
        }

        private void Socket_GuildJob(SGuildJob _data)
        {
            // A failed job change, or a reply without members, leaves the current list untouched.
            if (_data.IsSucceed && _data.members != null)
            {
                List<GuildMemberData> _memberData = new List<GuildMemberData>();
                for (int i = 0; i < _data.members.Length; i++)
                {
                    GuildMembers _member = _data.members[i];
                    var d = new GuildMemberData(_member);
                    _memberData.Add(d);
                }

                SetDisplayData(_memberData);
            }
        }


        /// <summary>
        /// A kick answers with the full member list as a rank change does.
        /// </summary>
        private void Socket_GuildMemberKick(SMemberKick _data)
        {
            // Wraps the kick reply in an SGuildJob so the same success and null-member checks
            // decide whether the list is rebuilt.
            Socket_GuildJob(new SGuildJob { result = _data.result, members = _data.members });
        }

        public void CheckApplyButton_OnClick()
        {
            LobbyModal.Instance.CheckApplyModal.Show();
        }

        public void CellEditButton_OnClick(GuildMemberData data)
        {
            // Receives the data of the row whose edit button was pressed, through the subscription
            // made in InstantiateCellView.
            LobbyModal.Instance.EditGuildJobPanel.Show(data);
        }

        public void QuitGuildButton_OnClick()
        {
            var _title = "訊息";
            var _message = "確定要退出公會?";
            // The leave request is sent only when the hint closes with the confirm button. Its
            // outcome comes back through Socket_GuildLeave.
            HintPanel.Show(_title, _message, HintPanel.ButtonType.確認_取消, 40);
            HintPanel.Event_OnClosed += (HintPanel.ButtonType button) =>
            {
                if (button == HintPanel.ButtonType.確認)
                    GuildUtility.GuildLeave();
            };
        }

        private void Socket_GuildLeave(bool _isLeave)
        {
            // A false result leaves the panel and page as they are.
            if (_isLeave)
            {
                Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.Main);
            }

        }

        public void GlobeBack_OnClick()
        {

        }

        #region IEnhancedScrollerDelegate
        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return mDisplayData.Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // Every row has the same fixed height of 160.
            return 160f;
        }


        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            // Reuses a recycled cell or creates one through InstantiateCellView. The cast requires
            // the prefab to carry a GuildMemberCell.
            var cellView = scroller.GetCellView(m_CellPrefab) as GuildMemberCell;
            cellView.dataIndex = dataIndex;
            cellView.UpdateCell(mDisplayData[dataIndex]);

            return cellView;
        }

        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            var cellView = Instantiate(prefab).GetComponent<GuildMemberCell>();
            // Subscribed once, when the cell is created rather than each time it is reused, so a
            // recycled cell does not raise the edit handler twice.
            cellView.EditButtonClicked += CellEditButton_OnClick;

            return cellView;
        }
        #endregion

    }
}
