/*
 * Shows the player's owned, open, non-trial characters in a scroller and lets one be picked, which
 * opens WeaponMaterialAskPanel for that character's materials. Show plays the tween, rebuilds the
 * list and registers Back with GlobalBack; Hide reverses those steps and also hides the ask panel.
 * The selection is one MemberCellData held in mSelectedData, with its selected flag kept in step
 * with the list. Each change of selection refreshes the ask panel and the visible cells. A
 * successful AskWeaponMaterial reply (result 1) closes the panel.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;

namespace Ixvirex.UI.Lobby.Community.Friends.WeaponMaterial
{
    public class WeaponMaterialMemberPanel : PanelEx, IEnhancedScrollerDelegate
    {
        [SerializeField]
        private CanvasGroup m_CanvasGroup;
        [SerializeField]
        private EnhancedScroller m_EnhancedScroller;
        [SerializeField]
        private EnhancedScrollerCellView m_MemberCellPrefab;
        [SerializeField]
        private WeaponMaterialAskPanel m_WeaponMaterialAskPanel;

        private readonly List<Ixvirex.UI.Lobby.Members.MemberCellData> mData = new List<Ixvirex.UI.Lobby.Members.MemberCellData>();
        private Members.MemberCellData mSelectedData;
        private LobbyPageTweener mShowTweener;

        protected override void Awake()
        {
            base.Awake();

            this.m_EnhancedScroller.Delegate = this;
            // Built once here with a 0.4 duration; Show and Hide both drive it.
            this.mShowTweener = LobbyPageTweener.CreateClassPanelTweener(this.m_Canvas, this.m_CanvasGroup, 0.4f).Init();
        }

        protected override void Start()
        {
            base.Start();

            ClientData.Instance.Socket_AskWeaponMaterial += Socket_AskWeaponMaterial;

            // Scrolling stays disabled while hidden; Show turns it on and Hide turns it off again.
            this.m_EnhancedScroller.ScrollRect.enabled = false;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            ClientData.Instance.Socket_AskWeaponMaterial -= Socket_AskWeaponMaterial;
        }

        public override void Show(params object[] args)
        {
            try
            {
                m_Canvas.enabled = true;
                m_CanvasGroup.blocksRaycasts = true;
                m_CanvasGroup.alpha = 1f;
                this.m_EnhancedScroller.ScrollRect.enabled = true;

                this.mShowTweener.Show();

                RebuildData(false);

                // Lets the global back action close the panel through Back; Hide removes the same
                // listener.
                GlobalBack.AddListener(this.Back);
            }
            catch (Exception ex)
            {
                DebugHelper.LogException(ex);
            }
        }

        public override void Hide()
        {
            m_Canvas.enabled = false;
            this.m_CanvasGroup.blocksRaycasts = false;
            this.m_CanvasGroup.alpha = 0f;
            GlobalBack.RemoveListener(this.Back);

            mShowTweener.Hide();
            this.m_EnhancedScroller.ScrollRect.enabled = false;
            this.m_WeaponMaterialAskPanel.Hide();
        }

        private void Back()
        {
            Hide();
        }

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return mData.Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            return 288f;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            var cell = scroller.GetCellView(this.m_MemberCellPrefab) as Ixvirex.UI.Lobby.Members.MemberCell;
            cell.UpdateData(mData[dataIndex], this);

            return cell;
        }

        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            var cell = GameObject.Instantiate<EnhancedScrollerCellView>(this.m_MemberCellPrefab).GetComponent<Members.MemberCell>();
            // Only newly created cells subscribe here; recycled cells keep the subscription they
            // got when created.
            cell.CellClicked += CellButton_OnClick;

            return cell;
        }

        private void Socket_AskWeaponMaterial(int result, string msg, WeaponMaterialRequestData self, List<WeaponMaterialRequestData> others)
        {
            if (result == 1)
                this.Hide();
        }

        private void CellButton_OnClick(Ixvirex.UI.Lobby.Members.MemberCellData data)
        {
            // Clicking the entry that is already selected does nothing, so the ask panel is not
            // refreshed again.
            if (data == mSelectedData)
                return;

            // Flags on the data objects drive the highlight; RefreshActiveCellViews below redraws
            // the visible cells with the new and the cleared flag.
            if (data != null)
                data.selected = true;

            if (mSelectedData != null)
                mSelectedData.selected = false;

            mSelectedData = data;
            this.UpdateDetail();
            this.m_EnhancedScroller.RefreshActiveCellViews();
        }
     
        private void UpdateDetail()
        {
            //該角色目前的武器類型
            if (mSelectedData == null)
                return;

            // Show comes before Refresh, so Refresh has the final say on whether the ask panel's
            // scroller stays on when there are no materials.
            this.m_WeaponMaterialAskPanel.Show();
            this.m_WeaponMaterialAskPanel.Refresh(mSelectedData.character);
        }

        private void RebuildData(bool keepsSelected)
        {
            mData.Clear();

            var characters = Data.Character.rawData;                //角色原始資料
            var roles = ClientData.Instance.Roles;                  //所有角色

            foreach (var itemData in characters)
            {
                //是否開放
                if (itemData.Value.是否開放 != 1)
                    continue;

                //排除試用角色
                if (itemData.Value.IsTrialRole())
                    continue;

                var data = new Ixvirex.UI.Lobby.Members.MemberCellData();
                data.IsSkinUpdated = false;
                data.IsWeaponUpdated = false;
                data.character = itemData.Value;
                // TryGetValue leaves data.role null when the player owns no role under the
                // character's 名稱, and such characters are dropped just below.
                roles.TryGetValue(itemData.Value.名稱, out data.role);

                if (data.role == null)
                    continue;

                data.RoleName = data.role.Name;
                this.mData.Add(data);
            }

            // Order matters: the selection is resolved on the sorted list, the scroller reloads
            // and jumps using those flags, and then the ask panel is refreshed for the selection.
            this.SetCellSeleted(keepsSelected);
            this.ReloadScroller(keepsSelected);
            this.UpdateDetail();
        }

        private void SetCellSeleted(bool keepselected)
        {
            //假如沒資料
            if (mData.Count <= 0)
                return;

            // Sorting and selection happen only for a non-empty list; when it is empty, the return
            // above leaves mSelectedData as it was.
            mData.Sort(Members.MemberCellData.Sort);

            //更新選擇狀態
            string temp = mSelectedData == null ? string.Empty : mSelectedData.character.Id;
            // The previous selection is matched by character Id, because RebuildData recreated
            // every MemberCellData object.
            mSelectedData = null;

            if (keepselected == true)
            {
                for (int i = 0; i < mData.Count; ++i)
                {
                    if (string.Equals(temp, mData[i].character.Id))
                    {
                        mSelectedData = mData[i];
                        mSelectedData.selected = true;
                        break;
                    }
                }
            }

            //假如找不到、沒保留選項或temp是空的
            if (mSelectedData == null)
            {
                // Fallback: the first entry after sorting becomes selected, so a non-empty list
                // always ends with a selection.
                mSelectedData = mData[0];
                mSelectedData.selected = true;
            }
        }

        private void ReloadScroller(bool keepselected)
        {
            // With keepselected false, as Show passes it, jumpIdx stays 0; otherwise it is the
            // first entry whose selected flag is set.
            int jumpIdx = 0;
            if (keepselected == true)
            {
                for (int i = 0; i < mData.Count; ++i)
                {
                    if (mData[i].selected == true)
                    {
                        jumpIdx = i;
                        break;
                    }
                }
            }

            this.m_EnhancedScroller.ReloadData();

            // Total content height at the fixed 288 per row: 5 characters give 1440. The jump only
            // runs when that exceeds the visible ScrollRectSize.
            float maxPosition = this.GetCellViewSize(this.m_EnhancedScroller, 0) * mData.Count;
            if (maxPosition > this.m_EnhancedScroller.ScrollRectSize)
                this.m_EnhancedScroller.JumpToDataIndex(jumpIdx, 0f, this.m_EnhancedScroller.snapCellCenterOffset, this.m_EnhancedScroller.snapUseCellSpacing, this.m_EnhancedScroller.snapTweenType, this.m_EnhancedScroller.snapTweenTime);
        }
    }
}
