/*
 * Lists the weapons a role can use in a recycling scroller and drives a detail panel for the
 * selected one. The list is rebuilt from scratch each time. It takes weapons of the role's type
 * from the backpack, then exchangeable catalog weapons not held forever, sorts them, puts the
 * equipped weapon first, flags material notices and numbers the entries. Show and the ClientData
 * callbacks mostly repeat one order: RebuildData, pick an index, SetCellSeleted, ReloadScroller,
 * RefreshDetail, because indices only hold for the freshly built list. Callbacks do nothing while
 * the canvas is disabled.
 */
using EnhancedUI.EnhancedScroller;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Members
{
    [AddComponentMenu("GunsRush/UI/Lobby/Members/MembersWeaponSelectPanel")]
    public class MembersWeaponSelectPanel : PanelEx, IEnhancedScrollerDelegate, IScrollerPanel
    {
        [SerializeField] private CanvasGroup m_CanvasGroup = null;

        [SerializeField] private EnhancedScroller m_EnhancedScroller = null;
        [SerializeField] private EnhancedScrollerCellView m_CellPrefab = null;

        [SerializeField] private MembersWeaponDetailPanel m_WeaponDetail = null;

        /// <summary>
        /// List order is display order, and after RebuildData each entry's CellIndex equals its
        /// position.
        /// </summary>
        private readonly List<WeaponCellData> mData = new List<WeaponCellData>();
        /// <summary>
        /// Points into mData; after a rebuild it still refers to the old entry, whose weapon Id
        /// GetLastSelectedCell uses to find the same weapon in the new list.
        /// </summary>
        private WeaponCellData mSelectedData = null;

        private RoleData mRole = null;

        private string mRoleName = null;

        /// <summary>
        /// Filled by the backpack pass and kept out of mData until InsertEquipDataAndSort puts it
        /// at index 0.
        /// </summary>
        private WeaponCellData mEquipedCell = null;

        private LobbyPageTweener mShowTweener = null;

        private bool mOnlyOwned = false;

        /// <summary>
        /// Reused for each exchange request; only item_id is set before it is serialized.
        /// </summary>
        private ExchangeJsonData mExcahngeData = new ExchangeJsonData();

        #region -- Life Cycle --
        protected override void Awake()
        {
            // Makes the scroller ask this panel for the cell count, the cell sizes and the cell
            // views.
            m_EnhancedScroller.Delegate = this;

            mShowTweener = LobbyPageTweener.CreateClassPanelTweener(m_Canvas, m_CanvasGroup, 0.4f);
            mShowTweener.Init();

            // Each subscription on the ClientData singleton is removed in OnDestroy, so the two
            // lists must stay in step.
            ClientData.Instance.Socket_TriggerWeaponLock += Socket_TriggerWeaponLock;
            ClientData.Instance.Socket_EquipWeapon += Socket_EquipWeapon;

            ClientData.Instance.Socket_RenewWeapon += Socket_RenewWeapon;
            ClientData.Instance.Socket_SellItem += Socket_SellItem;
            ClientData.Instance.Socket_BuyGrocery += Socket_BuyGrocery;

            ClientData.Instance.Event_OnWeaponExchange += Socket_WeaponExchange;

            ClientData.Instance.Event_OnUseVoucher += Socket_UseVoucherSuccess;
        }

        protected override void Start()
        {
            // 延遲啟用scroller的滾動, 因為SweetSowFX的ElasticScrollRect.Start()會強制將速度歸零
            base.Start();
            // Show turns scrolling back on and Hide turns it off again.
            m_EnhancedScroller.ScrollRect.enabled = false;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            ClientData.Instance.Socket_TriggerWeaponLock -= Socket_TriggerWeaponLock;
            ClientData.Instance.Socket_EquipWeapon -= Socket_EquipWeapon;

            ClientData.Instance.Socket_RenewWeapon -= Socket_RenewWeapon;
            ClientData.Instance.Socket_SellItem -= Socket_SellItem;
            ClientData.Instance.Socket_BuyGrocery -= Socket_BuyGrocery;

            ClientData.Instance.Event_OnWeaponExchange -= Socket_WeaponExchange;

            ClientData.Instance.Event_OnUseVoucher -= Socket_UseVoucherSuccess;
        }
        #endregion

        #region -- Public Method --
        public override void Show(params object[] args)
        {
            try
            {
                m_EnhancedScroller.ScrollRect.enabled = true;
                mShowTweener.Show();

                // 第一個參數是角色名字或角色資料
                if (args.Length > 0)
                {
                    // These are exact type checks: any other argument type leaves mRole and
                    // mRoleName as they were after the previous Show.
                    if (args[0].GetType() == typeof(string))
                    {
                        mRoleName = (string)args[0];
                        // The name is kept even when the lookup finds no role.
                        mRole = ClientData.Instance.GetRoleData(mRoleName);
                    }
                    else if (args[0].GetType() == typeof(RoleData))
                    {
                        mRole = (RoleData)args[0];
                        if (mRole != null)
                        {
                            mRoleName = mRole.Name;
                        }
                    }
                }

                // 第二個參數, 是否記得上次被選回來的武器
                bool useLastSelectedCell = false;
                if (args.Length > 1)
                {
                    if (args[1].GetType() == typeof(bool))
                    {
                        useLastSelectedCell = (bool)args[1];
                    }
                }

                // 第3個參數決定是否只秀能用的武器, 因隱藏使用框, 所以強制定false
                mOnlyOwned = false;

                // Reached when the lookup found no role, or when none was passed and none was left
                // from an earlier call; the tween has already started by then.
                if (mRole == null)
                {
                    LoggerBase<Raldalor>.Log("無角色資料無法顯示");
                    return;
                }

                RebuildData();

                // Both lookups fall back to 0, the top of the list, when nothing matches.
                var cell_seq = 0;
                if (useLastSelectedCell)
                {
                    cell_seq = GetLastSelectedCell();
                }
                else
                {
                    cell_seq = GetEpuipedCellIndex();
                }

                // Selection has to follow RebuildData because the index refers to the new list.
                SetCellSeleted(cell_seq);
                ReloadScroller(cell_seq);

                RefreshDetail();
            }
            catch (Exception e)
            {
                DebugHelper.LogException(e);
            }
        }

        public override void Hide()
        {
            m_EnhancedScroller.ScrollRect.enabled = false;
            mShowTweener.Hide();

            m_WeaponDetail.Hide();
        }

        public void RebuildData()
        {
            mData.Clear();

            // The backpack pass must run first, because RebuildDataInRoleWeapon skips catalog
            // weapons that IsWeaponInBackPack finds in mData or mEquipedCell.
            RebuildDataInBackpack();

            if (!mOnlyOwned)
            {
                // mOnlyOwned is never set to true, so this pass always runs.
                RebuildDataInRoleWeapon();
            }

            InsertEquipDataAndSort();

            // Runs after the equipped entry is inserted, so that entry can be flagged too.
            CheckWeaponNotice();

            // Numbering last makes CellIndex match list position, which
            // GetCellIndexByBackpackIndex and the buy and exchange handlers rely on.
            for (int i = 0; i < mData.Count; i++)
            {
                mData[i].CellIndex = i;
            }
        }

        public void SetCellSeleted(int _index)
        {
            // An index past the end, such as 0 on an empty list, clears the selection, so
            // RefreshDetail then does nothing. Other entries' selected flags are not cleared here;
            // RebuildData creates fresh entries that all start false.
            if (_index >= mData.Count)
            {
                mSelectedData = null;
                return;
            }

            mSelectedData = mData[_index];
            mSelectedData.selected = true;

            // Selecting a flagged weapon clears its flag and removes its notice from LobbyNotice
            // under its 兌換道具編號.
            if (mSelectedData.IsMaterialUpdated)
            {
                mSelectedData.IsMaterialUpdated = false;
                ClientData.Instance.LobbyNotice.RemoveNoticeData(mSelectedData.Detail.兌換道具編號, ItemDataType.WeaponMaterial);
            }
        }

        public void ReloadScroller(int _index)
        {
            m_EnhancedScroller.ReloadData();

            // Every cell is 288 units, so 4 cells give 1152. A smaller viewport makes the scroller
            // jump to the selected cell; otherwise all cells fit and no jump is made.
            float totalSize = GetCellViewSize(m_EnhancedScroller, 0) * mData.Count;
            if (totalSize > m_EnhancedScroller.ScrollRectSize)
            {
                // Jumps at once with a zero scroller offset, taking the cell offset and tween from
                // the scroller's own snap settings.
                m_EnhancedScroller.JumpToDataIndex(_index, 0f, m_EnhancedScroller.snapCellCenterOffset, m_EnhancedScroller.snapUseCellSpacing, m_EnhancedScroller.snapTweenType, m_EnhancedScroller.snapTweenTime, null);
            }
        }

        public void RefreshDetail()
        {
            if (mSelectedData == null || mRole == null)
            {
                return;
            }

            m_WeaponDetail.Show(mSelectedData, mRole);
        }
        #endregion

        #region -- Private Method --
        private void CellButton_OnClick(WeaponCellData data)
        {
            // Clicking the cell that is already selected does nothing.
            if (mSelectedData != data)
            {
                if (data != null)
                {
                    data.selected = true;
                }
                if (mSelectedData != null)
                {
                    mSelectedData.selected = false;
                }
                mSelectedData = data;

                // The notice is cleared the same way SetCellSeleted does it.
                if (mSelectedData.IsMaterialUpdated)
                {
                    mSelectedData.IsMaterialUpdated = false;
                    ClientData.Instance.LobbyNotice.RemoveNoticeData(mSelectedData.Detail.兌換道具編號, ItemDataType.WeaponMaterial);
                }

                // Only the visible cells are redrawn so their highlight follows the new flags; the
                // list itself is not rebuilt.
                m_EnhancedScroller.RefreshActiveCellViews();

                RefreshDetail();
            }
        }

        private void Socket_TriggerWeaponLock(int ret)
        {
            if (!m_Canvas.enabled)
            {
                return;
            }

            // Only ret equal to 1 triggers a refresh, and the same weapon Id stays selected after
            // the rebuild.
            if (ret == 1)
            {
                RebuildData();

                var cd = GetLastSelectedCell();
                SetCellSeleted(cd);
                ReloadScroller(cd);

                RefreshDetail();
            }
        }

        private void Socket_EquipWeapon(int ret)
        {
            if (!m_Canvas.enabled)
            {
                return;
            }

            if (ret == 1)
            {
                RebuildData();

                // After a rebuild, the equipped weapon sits at index 0 whenever one exists, so it
                // becomes the selection.
                var cd = GetEpuipedCellIndex();
                SetCellSeleted(cd);
                ReloadScroller(cd);

                RefreshDetail();
            }
        }

        private void Socket_RenewWeapon(bool result, string err)
        {
            if (!m_Canvas.enabled)
            {
                return;
            }

            if (result)
            {
                RebuildData();

                var cd = GetLastSelectedCell();
                SetCellSeleted(cd);
                ReloadScroller(cd);

                RefreshDetail();
            }
        }

        private void Socket_SellItem()
        {
            if (!m_Canvas.enabled)
            {
                return;
            }

            // Runs with no result check. If the selected weapon was sold, GetLastSelectedCell
            // finds no match and selects index 0.
            RebuildData();

            var cd = GetLastSelectedCell();
            SetCellSeleted(cd);

            ReloadScroller(cd);

            RefreshDetail();
        }

        private void Socket_BuyGrocery()
        {
            if (!m_Canvas.enabled)
            {
                return;
            }

            // The position is saved before the rebuild and compared with CellIndex afterwards, so
            // the match is by list position and not by weapon Id.
            int selectedCell = mSelectedData.CellIndex;

            RebuildData();

            for (int i = 0; i < mData.Count; i++)
            {
                if (mData[i].CellIndex != selectedCell)
                {
                    continue;
                }

                // If that entry can now be exchanged, a weapon_exchange request is sent and the
                // method returns without reselecting or reloading the scroller.
                if (mData[i].State == MemberItemState.EnoughToExchange)
                {
                    mExcahngeData.item_id = mData[i].Detail.Id;
                    var _jsonstr = JsonTools.ToJson(mExcahngeData);

                    var _arg = string.Format("weapon_exchange {0}", _jsonstr);
                    var req = SocketRequestFactory.Create(SocketReqMode.Default, _arg);
                    req.SetContent(string.Empty);
                    req.Send();
                    return;
                }
            }

            int _cd = GetLastSelectedCell();
            SetCellSeleted(_cd);

            ReloadScroller(_cd);

            RefreshDetail();
        }

        private void Socket_WeaponExchange()
        {
            if (!m_Canvas.enabled)
            {
                return;
            }
            // Unlike the buy handler, this lookup runs on the list before RebuildData, so the
            // modal uses the entry that held the selected position at the time of the exchange.
            int selectedCell = mSelectedData.CellIndex;
            for (int i = 0; i < mData.Count; i++)
            {
                WeaponCellData _cell = mData[i];
                if (_cell.CellIndex != selectedCell)
                {
                    continue;
                }

                if (LobbyModal.Instance != null)
                {
                    var _icon_path = string.Format("pic/item/{0}", _cell.Detail.ICON圖號);
                    LobbyModal.Instance.ExchangeWeaponModal.Show(ExchangeModalType.confirm, _cell.Detail.Id, _icon_path);
                }
            }

            RebuildData();

            int _cd = GetLastSelectedCell();
            SetCellSeleted(_cd);

            ReloadScroller(_cd);

            RefreshDetail();
        }

        /// <summary>
        /// 使用升級卡成功之後，直接更新武器背包
        /// </summary>
        /// <param name="_dict"></param>
        private void Socket_UseVoucherSuccess(Dictionary<string, object> _dict)
        {
            if (!m_Canvas.enabled || _dict == null)
            {
                return;
            }

            // The rebuild happens only when the modal exists and the detail panel holds a weapon.
            if (LobbyModal.Instance != null && m_WeaponDetail.WeaponData != null)
            {
                // 背包有變化, 提示一下使用者
                var _icon_path = string.Format("pic/item/{0}", m_WeaponDetail.WeaponData.Detail.ICON圖號);
                LobbyModal.Instance.ExchangeWeaponModal.Show(ExchangeModalType.confirm, m_WeaponDetail.WeaponData.Detail.Id, _icon_path);

                RebuildData();

                Dictionary<string, object> _itemDict = null;
                List<object> _item_type = null;
                string _backpackID = string.Empty;
                // Each key is taken as a backpack ID. A value counts only when it is a dictionary
                // whose item_type list starts with ItemDataType.Weapon and whose item_id equals
                // the voucher's target weapon; the first such key wins.
                foreach (var _item in _dict)
                {
                    _itemDict = _item.Value as Dictionary<string, object>;
                    if (_itemDict == null)
                    {
                        continue;
                    }

                    _item_type = JsonFx.Json.ObjectUtility.GetListValue(_itemDict, "item_type", null);
                    if (_item_type == null)
                    {
                        continue;
                    }

                    if (_item_type.Count == 0 || Tools.ToInt32(_item_type[0]) != (int)ItemDataType.Weapon)
                    {
                        continue;
                    }

                    object _itemID = null;
                    if (_itemDict.TryGetValue("item_id", out _itemID) && Tools.ToString(_itemID) == LobbyModal.Instance.VoucherModel.TargetWeaponItemID)
                    {
                        _backpackID = _item.Key;
                        break;
                    }
                }

                int _index = GetCellIndexByBackpackIndex(_backpackID);
                // With no matching entry the search returns -1, and the previous selection is kept
                // by weapon Id instead.
                if (_index == -1)
                {
                    _index = GetLastSelectedCell();
                }

                SetCellSeleted(_index);

                ReloadScroller(_index);

                RefreshDetail();

                // Cleared last, so the next voucher use starts with no target.
                LobbyModal.Instance.VoucherModel.TargetWeaponItemID = string.Empty;
            }
        }

        private void RebuildDataInBackpack()
        {
            WeaponItem weapon = null;
            WeaponCellData cellData = null;
            mEquipedCell = null;

            // Only backpack weapons of the role's weapon type are listed; the type is derived from
            // the role's 武器 name.
            int weaponType = WeaponItem.ConvertWeaponNameToType(mRole.Detail.武器);
            List<string> backpackIDs = ClientData.Instance.GetWeaponsInBackpackWithType(weaponType);
            for (int i = 0; i < backpackIDs.Count; i++)
            {
                string backpackID = backpackIDs[i];
                weapon = ClientData.Instance.GetItemInBackpack(backpackID) as WeaponItem;
                int materialCount = ClientData.Instance.GetItemCountInBackpack(weapon.Detail.兌換道具編號, null);

                cellData = new WeaponCellData();
                cellData.backpackID = backpackID;
                cellData.Detail = weapon.Detail;
                cellData.itemRank = weapon.Detail.品級;
                cellData.OwnedMaterial = materialCount;
                cellData.selected = false;
                cellData.IsMaterialUpdated = false;
                cellData.IsUpgradable = weapon.IsUpgradable();
                cellData.IsExchangeable = false;
                // The weapon counts as equipped when its EquipedCharacter matches the role name,
                // with both sides passed through ToLower.
                cellData.State = weapon.EquipedCharacter.ToLower() == mRole.Name.ToLower() ? MemberItemState.Equiped : MemberItemState.Owned;
                cellData.LeftType = weapon.LeftType;

                // The equipped entry is held apart so that sorting cannot move it.
                if (cellData.State == MemberItemState.Equiped)
                {
                    mEquipedCell = cellData;
                }
                else
                {
                    mData.Add(cellData);
                }
            }
        }

        private void RebuildDataInRoleWeapon()
        {
            WeaponCellData cellData;
            foreach (var pair in Data_Item.WeaponData)
            {
                // A catalog weapon qualifies when it fits the role, has 是否開放兌換 equal to 1 and is
                // not held with a Forever LeftType; a timed copy in the backpack still lets it
                // appear.
                if (mRole.IsMyWeaponType(pair.Value.物品類型) && pair.Value.是否開放兌換 == 1 && !IsWeaponInBackPack(pair.Value.Id))
                {
                    if (string.IsNullOrEmpty(pair.Value.兌換道具編號))
                    {
                        LoggerBase<Raldalor>.LogFormat("武器 {0} 沒有設定兌換道具, 不顯示", pair.Value.Id);
                        continue;
                    }

                    int owned = ClientData.Instance.GetItemCountInBackpack(pair.Value.兌換道具編號, null);
                    int required = pair.Value.所需數量;

                    cellData = new WeaponCellData();
                    cellData.backpackID = string.Empty;
                    cellData.Detail = pair.Value;
                    cellData.itemRank = pair.Value.品級;
                    cellData.OwnedMaterial = owned;
                    cellData.selected = false;
                    cellData.IsMaterialUpdated = false;
                    cellData.IsUpgradable = false;
                    // Example: owning 8 of 10 required materials gives NotOwned and IsExchangeable
                    // false; owning 10 gives EnoughToExchange.
                    cellData.IsExchangeable = owned >= required;
                    cellData.State = owned < required ? MemberItemState.NotOwned : MemberItemState.EnoughToExchange;

                    mData.Add(cellData);
                }
            }
        }

        private void CheckWeaponNotice()
        {
            List<NoticeData> notices = ClientData.Instance.LobbyNotice.GetNoticeDataList(ItemDataType.WeaponMaterial);
            for (int i = 0; i < mData.Count; i++)
            {
                for (int j = 0; j < notices.Count; j++)
                {
                    // Each WeaponMaterial notice is read as WeaponNoticeData and matched on
                    // WeaponID; one match is enough to flag the entry.
                    var notice = notices[j] as WeaponNoticeData;
                    if (mData[i].Detail.Id == notice.WeaponID)
                    {
                        mData[i].IsMaterialUpdated = true;
                        break;
                    }
                }
            }
        }

        private bool IsWeaponInBackPack(string id)
        {
            for (int i = 0; i < mData.Count; i++)
            {
                if (mData[i].Detail.Id.Equals(id) && mData[i].LeftType == ItemData.LeftTimeType.Forever)
                {
                    return true;
                }
            }

            if (mEquipedCell != null && mEquipedCell.Detail.Id.Equals(id) && mEquipedCell.LeftType == ItemData.LeftTimeType.Forever)
            {
                return true;
            }

            return false;
        }

        private void InsertEquipDataAndSort()
        {
            // Only the non-equipped entries are sorted, and the equipped one is inserted
            // afterwards, so it stays at index 0 whatever its rank.
            if (mData.Count >= 2)
            {
                mData.Sort(CompareWeaponCellData);
            }

            if (mEquipedCell != null)
            {
                mData.Insert(0, mEquipedCell);
            }
        }

        /// <summary>
        /// Nulls go last and a higher 品級 comes first. Ties fall to Id ascending, then lower State,
        /// then lower LeftType values. For two backpack entries, non-expired comes before expired,
        /// then shorter LeftTime first. Example: rank 5 precedes rank 3, and two copies of one
        /// weapon with LeftTime 100 and 300 put 100 first.
        /// </summary>
        private int CompareWeaponCellData(WeaponCellData _aData, WeaponCellData _bData)
        {
            if (_aData == null)
            {
                return _bData == null ? 0 : 1;
            }
            if (_bData == null)
            {
                return -1;
            }

            if (_bData.Detail.品級 != _aData.Detail.品級)
            {
                return _bData.Detail.品級.CompareTo(_aData.Detail.品級);
            }

            if (_aData.Detail.Id != _bData.Detail.Id)
            {
                return _aData.Detail.Id.CompareTo(_bData.Detail.Id);
            }

            int aState = (int)_aData.State;
            int bState = (int)_bData.State;
            if (aState != bState)
            {
                return aState.CompareTo(bState);
            }

            int aLeftType = (int)_aData.LeftType;
            int bLeftType = (int)_bData.LeftType;
            if (aLeftType != bLeftType)
            {
                return aLeftType.CompareTo(bLeftType);
            }

            // Catalog entries have an empty backpackID, so they stop here and compare as equal.
            if (!string.IsNullOrEmpty(_aData.backpackID) && !string.IsNullOrEmpty(_bData.backpackID))
            {
                var aWeapon = ClientData.Instance.GetItemInBackpack(_aData.backpackID) as WeaponItem;
                var bWeapon = ClientData.Instance.GetItemInBackpack(_bData.backpackID) as WeaponItem;

                if (aWeapon.IsExpired() && !bWeapon.IsExpired())
                {
                    return 1;
                }
                if (bWeapon.IsExpired() && !aWeapon.IsExpired())
                {
                    return -1;
                }

                if (aWeapon.LeftTime != bWeapon.LeftTime)
                {
                    return aWeapon.LeftTime.CompareTo(bWeapon.LeftTime);
                }
            }

            return 0;
        }

        private int GetLastSelectedCell()
        {
            // With no earlier selection the top entry is chosen.
            if (mSelectedData == null || mSelectedData.Detail == null)
            {
                return 0;
            }

            string selectedID = mSelectedData.Detail.Id;
            for (int i = 0; i < mData.Count; i++)
            {
                if (mData[i].Detail == null)
                {
                    continue;
                }

                // Matches by weapon Id, so with several copies of one weapon the first one in sort
                // order is picked.
                if (mData[i].Detail.Id.Equals(selectedID))
                {
                    return i;
                }
            }

            return 0;
        }

        /// <summary>
        /// Once the equipped entry is inserted first, this returns 0 when one exists, and it also
        /// returns 0 as the fallback.
        /// </summary>
        private int GetEpuipedCellIndex()
        {
            for (int i = 0; i < mData.Count; i++)
            {
                if (mData[i].State == MemberItemState.Equiped)
                {
                    return i;
                }
            }

            return 0;
        }

        /// <summary>
        /// Compares backpack IDs exactly and returns the entry's CellIndex, which equals its list
        /// position after RebuildData.
        /// </summary>
        private int GetCellIndexByBackpackIndex(string _index)
        {
            for (int i = 0; i < mData.Count; i++)
            {
                if (mData[i].backpackID == _index)
                {
                    return mData[i].CellIndex;
                }
            }

            return -1;
        }
        #endregion

        #region -- IEnhancedScrollerDelegate --
        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return mData.Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // Every cell has this fixed height, and ReloadScroller multiplies it by the cell
            // count.
            return 288f;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            // The scroller may hand back a recycled view, so data is assigned again on each call.
            var cell = scroller.GetCellView(m_CellPrefab) as MembersWeaponCell;
            cell.InitIconLoader(this);
            cell.UpdateData(mData[dataIndex]);
            return cell;
        }

        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            var cell = Instantiate(m_CellPrefab).GetComponent<MembersWeaponCell>();
            // The click handler is attached only when a view is created, not each time it is
            // reused. The prefab argument is ignored in favour of m_CellPrefab.
            cell.CellClicked += CellButton_OnClick;
            return cell;
        }
        #endregion
    }
}
