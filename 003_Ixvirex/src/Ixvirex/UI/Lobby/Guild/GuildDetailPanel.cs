/*
 * Displays one guild's details together with its member list. Show expects args[0] to be the page
 * to return to and args[1] a GuildData, fills the header texts from that data, and copies
 * ClientData.Instance.GuildMemberList into mDisplayData. The EnhancedScroller reads mDisplayData
 * through the delegate methods at the bottom to build GuildMemberSimpleCell rows. The apply button
 * sends a join request for the stored guild id. A global back press hides the panel and passes the
 * stored page to HideCallback, which NoGuildPanel uses to reselect its tab.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ixvirex.UI.Lobby.Guild;
using System;
using EnhancedUI.EnhancedScroller;

namespace Ixvirex.UI.Lobby.Guild
{
    public class GuildDetailPanel : GuildDetailBase, IEnhancedScrollerDelegate
    {
        [SerializeField]
        Text m_Introduction;
        [SerializeField]
        Text m_IntroductionContent;
        [SerializeField]
        Text m_BoardTitle;
        [SerializeField]
        Button m_ApplyButton;
        [SerializeField]
        Text m_ApplyButtonText;
        [SerializeField]
        Text m_NoDataText;
        [SerializeField]
        EnhancedScroller m_EnhancedScroller;
        [SerializeField]
        GuildMemberSimpleCell m_MemberSimpleCell;

        GuildData mData;
        int mPreviousPage;
        string mGuildId;

        /// <summary>
        /// Starts as an empty anonymous method, so OnCloseClick can invoke it even when nothing has
        /// subscribed.
        /// </summary>
        public Action<int> HideCallback = delegate { };

        List<GuildMemberData> mDisplayData = new List<GuildMemberData>();

        protected override void Awake()
        {
            base.Awake();
            m_Introduction.text = Localization.GetFormat("介面文字/介紹");
            m_BoardTitle.text = Localization.GetFormat("介面文字/公會成員");
            m_ApplyButtonText.text = Localization.GetFormat("介面文字/申請加入");

            m_ApplyButton.onClick.AddListener(ApplyButton_Onclick);

            m_EnhancedScroller.Delegate = this;

        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_ApplyButton.onClick.RemoveAllListeners();
            m_EnhancedScroller.Delegate = null;
        }

        public override void Show(params object[] args)
        {
            base.Show(args);
            m_Canvas.enabled = true;
            // NoGuildPanel passes its current mDataType here. For example, opening a guild from
            // the list tab stores 1, and OnCloseClick later hands that 1 back.
            int previousPage = args.GetInt(0);
            GuildData data = args[1] as GuildData;
            mPreviousPage = previousPage;
            mGuildId = data.Guild_Id;
            // This undoes the disable done by ApplyButton_Onclick, so each opening allows one new
            // application.
            m_ApplyButton.enabled = true;

            m_GuildName.text = data.Name;
            m_LevelTitle.text = string.Format("Lv.{0}", data.Level);
            // FFC800 is the same colour as the slider tint below, since 200 is C8 in hexadecimal.
            m_LeaderName.text = string.Format("<color=#FFC800>{0}</color>", data.Master);
            m_MemberNumber.text = string.Format("<color=#FFC800>{0}/{1}</color>", data.MemberNum, data.MaxMemberNum);
            m_IntroductionContent.text = data.Introduce;
            m_ExpSlider.value = (float)(data.ExpNow / data.ExpMax);
            m_ExpSliderForegroundImage.color = new Color(1, 200 / 255f, 0);

            if(m_EnhancedScroller.ScrollRect != null)
            {
                m_EnhancedScroller.ScrollRect.enabled = true;
            }
            // The member list is read from the client cache as it stands now; this panel makes no
            // request for it.
            var memberData = ClientData.Instance.GuildMemberList;
            SetDisplayData(memberData);

            // The listener is added on every Show and removed in Hide, so Show and Hide must stay
            // paired.
            GlobalBack.AddListener(OnCloseClick);
        }

        public override void Hide()
        {
            base.Hide();
            m_Canvas.enabled = false;
            if(m_EnhancedScroller.ScrollRect != null)
            {
                m_EnhancedScroller.ScrollRect.enabled = false;
            }
            GlobalBack.RemoveListener(OnCloseClick);
        }

        /// <summary>
        /// The data is copied into mDisplayData because the scroller delegate methods index that
        /// list. An empty list shows the no-member text instead of rows.
        /// </summary>
        void SetDisplayData(List<GuildMemberData> _data)
        {
            mDisplayData.Clear();
            for (int i = 0; i < _data.Count; i++)
            {
                mDisplayData.Add(_data[i]);
            }
            // This check runs after the copy, so it sees the new count.
            if (GetNumberOfCells(m_EnhancedScroller) == 0)
            {
                m_NoDataText.text = "無公會成員";
                m_NoDataText.enabled = true;
            }
            else
            {
                m_NoDataText.enabled = false;
            }
            // A vertical normalized position of 1 is the top, so a new list always opens scrolled
            // up before the reload rebuilds the cells.
            m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 1;
            m_EnhancedScroller.ReloadData();
        }

        void GetGuildMemberList()
        {
            var data = ClientData.Instance.GuildMemberList;
            SetDisplayData(data);
        }

        void ApplyButton_Onclick()
        {
            GuildUtility.GuildApplyFor(mGuildId);
            // Only the component is disabled, so the button stays visible; it is re-enabled on the
            // next Show.
            m_ApplyButton.enabled = false;
        }

        /// <summary>
        /// The panel hides first and then reports the page it was opened from.
        /// </summary>
        void OnCloseClick()
        {
            Hide();
            HideCallback(mPreviousPage);
        }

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
            // The scroller hands back a recycled view of this prefab, or creates one through
            // InstantiateCellView. UpdateData then rebinds it to the member at dataIndex.
            GuildMemberSimpleCell cellView = scroller.GetCellView(m_MemberSimpleCell) as GuildMemberSimpleCell;
            cellView.UpdateData(mDisplayData[dataIndex]);
            return cellView;
        }

        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            // GetCellView always passes m_MemberSimpleCell as the prefab, so cloning the field
            // gives the same result as cloning the argument.
            var cell = GameObject.Instantiate(m_MemberSimpleCell).GetComponent<GuildMemberSimpleCell>();

            return cell;
        }
    }
}
