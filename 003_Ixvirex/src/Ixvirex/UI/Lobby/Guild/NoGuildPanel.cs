/*
 * Runs a tabbed guild page with three toggles: guild list, invites and guild creation. Picking a
 * tab sets mDataType, which decides which server replies are used and how each GuildListCell draws
 * its buttons. List data flows from a GuildUtility request, through a ClientData socket event,
 * into Socket_UpdataGuildList, then SetDisplayData, and finally a scroller reload that calls
 * GetCellView per row. Search replies follow the same path. A cell's detail click requests the
 * guild, Socket_GuildDetail opens GuildDetailPanel with mDataType, and closing that panel comes
 * back through CallBack_Event to reselect the tab.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using Ixvirex.UI.Lobby.Guild;

namespace Ixvirex.UI.Lobby.Guild
{
    public class NoGuildPanel : PanelEx, IEnhancedScrollerDelegate
    {
        /// <summary>
        /// The values start at 1, so mDataType's initial -1 matches neither value.
        /// </summary>
        public enum CellType
        {
            GuildList = 1,
            GuildInvite = 2
        }

        [System.Serializable]
        public class Toggles
        {
            public ToggleEx GuildList;
            public ToggleEx GuildInvite;
            public ToggleEx GuildCreate;
        }

        [System.Serializable]
        public class ToggleText
        {
            public Text GuildList;
            public Text GuildInvite;
            public Text GuildCreate;
        }
        [SerializeField]
        private CanvasGroup m_CanvasGroup;
        [SerializeField]
        private ToggleExGroup m_ToggleGroup;
        [SerializeField]
        private Toggles m_Toggle;
        [SerializeField]
        private ToggleText m_Text;
        [SerializeField]
        private GameObject m_GuildListPanel;
        [SerializeField]
        EnhancedScroller m_EnhancedScroller;
        [SerializeField]
        GuildListCell m_CellPrefab;
        [SerializeField]
        Button m_FindGuildButton;
        [SerializeField]
        Text m_FindGuildText;
        [SerializeField]
        Text m_NoDataText;
        [SerializeField]
        Text m_InputDefaultText;
        [SerializeField]
        InputField m_SearchInputField;
        [SerializeField]
        GuildCreatePanel m_CreateGuildPanel;
        [SerializeField]
        GuildDetailPanel m_GuildDetailPanel;

        string mSearchGuildName;
        LobbyPageTweener mShowTween;

        /// <summary>
        /// This stays -1 until a list or invite toggle is turned on. Selecting the create toggle
        /// does not change it.
        /// </summary>
        int mDataType = -1;

        List<GuildData> mDisplayData = new List<GuildData>();

        protected override void Awake()
        {
            base.Awake();
            m_Toggle.GuildList.onValueChanged.AddListener(this.MenuToggle_OnValueChanged);
            m_Toggle.GuildInvite.onValueChanged.AddListener(this.MenuToggle_OnValueChanged);
            m_Toggle.GuildCreate.onValueChanged.AddListener(this.MenuToggle_OnValueChanged);

            m_Text.GuildList.text = Localization.GetFormat("介面文字/公會列表");
            m_Text.GuildInvite.text = Localization.GetFormat("介面文字/公會邀請");
            m_Text.GuildCreate.text = Localization.GetFormat("介面文字/建立公會");
            m_InputDefaultText.text = "輸入公會名稱";
            m_FindGuildText.text = Localization.GetFormat("介面文字/尋找公會");
            m_EnhancedScroller.Delegate = this;
            // The tweener is built once here, and Show and Hide only play it.
            mShowTween = LobbyPageTweener.CreateClassPanelTweener(m_Canvas, m_CanvasGroup).Init();

            m_FindGuildButton.onClick.AddListener(FindGuildButton_OnClick);

            ClientData.Instance.Socket_GuildList += Socket_UpdataGuildList;

            // Both child panels report back through CallBack_Event with the int they were given
            // when shown.
            m_CreateGuildPanel.HideCallback += CallBack_Event;
            m_GuildDetailPanel.HideCallback += CallBack_Event;
        }

        protected override void Start()
        {
            base.Start();
            // Scrolling stays off until Show turns it on, and Hide turns it off again.
            m_EnhancedScroller.ScrollRect.enabled = false;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_Toggle.GuildList.onValueChanged.RemoveAllListeners();
            m_Toggle.GuildInvite.onValueChanged.RemoveAllListeners();
            m_FindGuildButton.onClick.RemoveAllListeners();
            ClientData.Instance.Socket_GuildList -= Socket_UpdataGuildList;
            ClientData.Instance.Socket_GuildSearch -= Socket_UpdataGuildList;
            ClientData.Instance.Socket_GuildDetail -= Socket_GuildDetail;

            m_CreateGuildPanel.HideCallback -= CallBack_Event;
            m_GuildDetailPanel.HideCallback -= CallBack_Event;
            m_EnhancedScroller.Delegate = null;
        }

        public override void Show(params object[] args)
        {
            // An exception anywhere in the sequence is logged and the rest of the sequence is
            // skipped.
            try
            {
                mShowTween.Show();
                m_EnhancedScroller.ScrollRect.enabled = true;
                //顯示兩個 toggle
                m_Toggle.GuildList.gameObject.SetActive(true);
                m_Toggle.GuildInvite.gameObject.SetActive(true);
                //打開 公會列表
                m_ToggleGroup.SetAllTogglesOff();
                m_Toggle.GuildList.isOn = true;
                //滑動條移至最上
                m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 1f;
                m_EnhancedScroller.ReloadData();
            }
            catch (System.Exception e)
            {
                DebugHelper.LogException(e);
            }
        }

        public override void Hide()
        {
            mShowTween.Hide();
            // The create panel is closed along with the page so it does not stay open behind it.
            m_CreateGuildPanel.Hide();
            //滑動條移至最上
            m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 1f;
            m_EnhancedScroller.ScrollRect.enabled = false;
        }

        void SetDisplayData(List<GuildData> _data)
        {
            // Re-shows the list panel that a toggle change or Socket_GuildDetail may have hidden.
            m_GuildListPanel.SetActive(true);
            mDisplayData.Clear();
            for (int i=0;i<_data.Count;i++)
            {
                mDisplayData.Add(_data[i]);
            }
            if (GetNumberOfCells(m_EnhancedScroller) == 0)
            {
                // Only the two tab types set a message. Any other mDataType keeps the previous
                // text but still shows it.
                switch (mDataType) {
                    case (int)CellType.GuildList:
                        m_NoDataText.text = "無建議公會";
                        break;
                    case (int)CellType.GuildInvite:
                        m_NoDataText.text = Localization.Get("介面文字/無邀請資料");
                        break;
                }
                m_NoDataText.enabled = true;
                Debug.LogWarning("長度 = "+ GetNumberOfCells(m_EnhancedScroller));
            }
            else
            {
                m_NoDataText.enabled = false;
            }
            m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 1;
            m_EnhancedScroller.ReloadData();
        }

        /// <summary>
        /// Serves both the list and search replies. Invite data is never filled from here, and a
        /// null reply empties the data and reloads the scroller.
        /// </summary>
        void Socket_UpdataGuildList(Guilds[] _data)
        {
            if (_data != null)
            {
                switch (mDataType)
                {
                    case (int)CellType.GuildList:
                        List<GuildData> dataList = new List<GuildData> { };
                        for (int i = 0; i < _data.Length; i++)
                        {
                            Guilds _dataI = _data[i];
                            // Each reply entry is wrapped in a GuildData, the type that the cells
                            // and the detail panel use.
                            GuildData dataI = new GuildData(_dataI);
                            dataList.Add(dataI);
                        }

                        SetDisplayData(dataList);
                        break;
                    case (int)CellType.GuildInvite: break;
                }
            }
            else
            {
                // A null reply empties the list without showing the no-data text.
                mDisplayData.Clear();
                m_EnhancedScroller.ReloadData();
            }

        }



        public void MenuToggle_OnValueChanged(ToggleEx toggle, bool isOn)
        {
            // Toggles fire on both on and off, and only the newly selected one does work.
            if (!isOn) return;
            // Every sub-view is hidden first, so only the chosen tab's view ends up showing.
            m_GuildListPanel.SetActive(false);
            m_GuildDetailPanel.Hide();
            m_CreateGuildPanel.Hide();
            if (toggle == m_Toggle.GuildList)
            {
                mDataType = (int)CellType.GuildList;
                m_GuildListPanel.SetActive(true);
                // The list arrives later through Socket_UpdataGuildList, which accepts it only
                // while mDataType is still 1.
                GuildUtility.GuildList();
            }
            if (toggle == m_Toggle.GuildInvite)
            {
                mDataType = (int)CellType.GuildInvite;
                m_GuildListPanel.SetActive(true);
                // The invite tab sends no request and opens empty.
                mDisplayData.Clear();
                m_EnhancedScroller.ReloadData();
            }
            if (toggle == m_Toggle.GuildCreate)
            {
                // The current mDataType is passed so that closing the create panel can restore the
                // tab that was active before.
                m_CreateGuildPanel.Show(mDataType);
            }
        }

        /// <summary>
        /// Only 1 and 2 select a tab. Any other value, such as -1 when creation was opened before
        /// any tab, leaves all toggles off.
        /// </summary>
        public void CallBack_Event(int dataType)
        {
            switch(dataType)
            {
                case (int)CellType.GuildList:
                    m_ToggleGroup.SetAllTogglesOff();
                    m_Toggle.GuildList.isOn = true;
                    break;
                case (int)CellType.GuildInvite:
                    m_ToggleGroup.SetAllTogglesOff();
                    m_Toggle.GuildInvite.isOn = true;
                    break;
            }
        }

        public void CellApplyButton_OnClick(GuildData data)
        {
            string title = "申請公會";
            string confirmText = Localization.GetFormat("介面文字/申請公會標題");
            string content = string.Format(Localization.GetFormat("公會/申請公會說明"), data.Name);
            // The dialog result arrives through Event_OnClosed. The lambda captures data, so
            // confirming sends the apply request for this cell's guild.
            HintPanel.Show(title, content, HintPanel.ButtonType.確認, 40);

            HintPanel.Event_OnClosed += (HintPanel.ButtonType button) =>
            {
                if (button == HintPanel.ButtonType.確認)
                {
                    GuildUtility.GuildApplyFor(data.Guild_Id);
                }
            };
            Debug.LogWarning("ApplyBtn!");
        }

        public void CellRejectButton_OnClick(GuildData data)
        {
            Debug.LogWarning("DisagreBtn!");
        }

        /// <summary>
        /// Accepting an invite sends the same apply request as the list's apply button, after its
        /// own confirm dialog.
        /// </summary>
        public void CellAcceptButton_OnClick(GuildData data)
        {

            string title = Localization.GetFormat("介面文字/加入公會標題");
            string content = string.Format(Localization.GetFormat("公會/加入公會說明"), data.Name);
            HintPanel.Show(title, content, HintPanel.ButtonType.確認, 40);

            HintPanel.Event_OnClosed += (HintPanel.ButtonType button) =>
            {
                if (button == HintPanel.ButtonType.確認)
                {
                    GuildUtility.GuildApplyFor(data.Guild_Id);
                }
            };
            Debug.LogWarning("AcceptBtn!");
        }

        public void FindGuildButton_OnClick()
        {
            mSearchGuildName = m_SearchInputField.text;
            // Removing the handler before adding it keeps exactly one subscription, however many
            // times the button is pressed. Removing a handler that is not attached does nothing.
            ClientData.Instance.Socket_GuildSearch -= Socket_UpdataGuildList;
            ClientData.Instance.Socket_GuildSearch += Socket_UpdataGuildList;
            // The reply comes through Socket_UpdataGuildList and is shown only while the list tab
            // is active.
            GuildUtility.SearchGuild(mSearchGuildName);
            Debug.LogWarning("FindBtn!  " + mSearchGuildName);
        }

        public void CreateGuildButton_OnClick()
        {
            //顯示 公會建立視窗
            m_CreateGuildPanel.Show(mDataType);
            // All tabs are turned off while the create panel is open.
            m_ToggleGroup.SetAllTogglesOff();
        }

        public void CellDetailButton_OnClick(GuildData _data)
        {

            //下指令拿目標公會資料
            ClientData.Instance.Socket_GuildDetail -= Socket_GuildDetail;
            // The same remove-then-add step as the search handler keeps a single detail
            // subscription.
            ClientData.Instance.Socket_GuildDetail += Socket_GuildDetail;
            GuildUtility.GuildDetail(_data.Guild_Id);
            Debug.LogWarning("CellType= " + mDataType);
        }

        void Socket_GuildDetail(GuildUnit _data)
        {
            //顯示公會詳細介面
            GuildData data = new GuildData(_data);
            m_GuildListPanel.SetActive(false);
            // mDataType becomes the detail panel's return page. For example, from the list tab it
            // passes 1, and closing the panel calls CallBack_Event(1), which reselects the list
            // tab and fetches the list again.
            m_GuildDetailPanel.Show(mDataType, data);
        }

        #region EnhancedScrollerDelegate

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return mDisplayData.Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            return 160f;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            GuildListCell cellView = scroller.GetCellView(m_CellPrefab) as GuildListCell;
            // A recycled cell gets its new index before it is rebound to the guild at that index.
            cellView.dataIndex = dataIndex;
            cellView.UpdateCell(mDataType, mDisplayData[dataIndex]);
            return cellView;
        }

        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            // The handlers are attached here, once per created cell, rather than in GetCellView,
            // so recycled cells never collect duplicate subscriptions.
            var cell = GameObject.Instantiate(prefab).GetComponent<GuildListCell>();
            cell.ApplyButtonClicked += this.CellApplyButton_OnClick;
            cell.AgreeButtonClicked += this.CellAcceptButton_OnClick;
            cell.DisagreeButtonClicked += this.CellRejectButton_OnClick;
            cell.DetailButtonClicked += this.CellDetailButton_OnClick;
            return cell;
        }
        #endregion
    }
}
