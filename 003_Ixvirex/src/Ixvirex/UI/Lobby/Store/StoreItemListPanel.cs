/*
 * Shows the store as a six-column grid on an EnhancedScroller, listing either the items of the
 * current categories or, in sell mode, the sellable items in the player's backpack. The chosen
 * category is held in the static mNowCategoryList. RebuildData gathers PurchaseItemData per
 * category through GetCategoryItemList, turns each entry into a StoreItemCellViewData in mData
 * through AddScrollerDatas, and RebuildRowData splits mData into six-slot rows in mRowData, which
 * the scroller delegate methods hand out. A cell click marks that entry as selected and then opens
 * a buy, direct-purchase or sell modal, or sends a free-chest request, depending on sell mode and
 * category. ClientData events rebuild the list after purchases, sales and refreshes, but only
 * while the canvas is enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixvirex.UI.Lobby.Store;
using Ixvirex.UI.Lobby.Store.ItemBox;
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

namespace Ixvirex.UI.Lobby.Store
{
    [AddComponentMenu("GunsRush/UI/Lobby/Store/StoreItemListPanel")]
    public class StoreItemListPanel : PanelEx, IEnhancedScrollerDelegate
    {
        /// <summary>
        /// State and visuals of the sell-mode toggle; CellButton_OnClick reads IsSellOn to decide
        /// between selling and buying.
        /// </summary>
        [Serializable]
        private class SellButton
        {
            public bool IsSellOn;
            public Button Btn;
            public Image Selected;
            public Image Icon;
        }

        /// <summary>
        /// Grid width: RebuildRowData places mData into rows of this many slots.
        /// </summary>
        private const int CellColumnNum = 6;

        [SerializeField]
        private CanvasGroup m_CanvasGroup = null;

        [SerializeField]
        private EnhancedScroller m_EnhancedScroller = null;

        [SerializeField]
        private StoreItemListCell m_ItemCellPrefab = null;

        [SerializeField]
        private StoreItemCategory m_CategoryBtn = null;

        [SerializeField]
        private Text m_NoContentText = null;

        [SerializeField]
        private SellButton m_SellButton = null;

        //回傳現在category的狀態
        private static List<StoreCategory> mNowCategoryList = new List<StoreCategory>();

        /// <summary>
        /// Exposes the static list shared by every instance of the panel. Category clicks and Show
        /// reset it to a single entry, and entering sell mode empties it.
        /// </summary>
        public static List<StoreCategory> CategoryList
        {
            get { return mNowCategoryList; }
        }

        //每格的資料
        private readonly List<StoreItemCellViewData> mData = new List<StoreItemCellViewData>();

        //每行的資料
        private readonly List<StoreItemRowDatas> mRowData = new List<StoreItemRowDatas>();

        //選取的Data
        private StoreItemCellViewData mSelectedData = null;

        //詳細視窗要帶的資料
        private ItemSellInfo mSellInfo = new ItemSellInfo();

        /// <summary>
        /// Created in Awake with a 0.4 duration; Show and Hide play it.
        /// </summary>
        private LobbyPageTweener mShowTweener = null;

        protected override void Awake()
        {
            // Makes the scroller ask this panel for row counts, sizes and views on each
            // ReloadData.
            m_EnhancedScroller.Delegate = this;

            m_SellButton.Btn.onClick.AddListener(OnSellBtnClick);
            m_CategoryBtn.RegisterCategoryBtnAction(OnCategoryBtnClick);
            // Both the mall refresh event and the purchase event go to the same handler, which
            // rebuilds the list and shows the purchase hint.
            ClientData.Instance.Event_OnMallRefresh += Event_OnBuySuccess;
            ClientData.Instance.Socket_BuyGrocery += Event_OnBuySuccess;
            ClientData.Instance.Socket_SellItem += Event_OnSellSuccess;
            ClientData.Instance.Socket_RefreshDirectPurchase += Event_OnDirectPurchaseRefresh;
            mShowTweener = LobbyPageTweener.CreateClassPanelTweener(m_Canvas, m_CanvasGroup, 0.4f);
            mShowTweener.Init();
        }

        protected override void Start()
        {
            base.Start();

            m_NoContentText.text = Localization.Get("商城/完售訊息");
            ClientData.Instance.AddFreeChestFinishCount(0);
            // Scrolling stays off while the panel is hidden; Show turns it on and Hide turns it
            // off again.
            m_EnhancedScroller.ScrollRect.enabled = false;
        }

        protected override void OnDestroy()
        {
            m_SellButton.Btn.onClick.RemoveAllListeners();
            // ClientData is a singleton that outlives this panel, so each handler is removed to
            // keep it from calling into a destroyed object.
            ClientData.Instance.Event_OnMallRefresh -= Event_OnBuySuccess;
            ClientData.Instance.Socket_BuyGrocery -= Event_OnBuySuccess;
            ClientData.Instance.Socket_SellItem -= Event_OnSellSuccess;
            ClientData.Instance.Socket_RefreshDirectPurchase -= Event_OnDirectPurchaseRefresh;
        }

        /// <summary>
        /// Registered on each row view in InstantiateCellView. Slots past the end of a partial row
        /// hold null, so clicks that arrive with null are ignored.
        /// </summary>
        private void CellButton_OnClick(StoreItemCellViewData _data)
        {
            if (_data == null)
                return;

            // Only one entry is selected at a time, so the previous entry's flag is cleared first.
            if (mSelectedData != null)
                mSelectedData.Selected = false;

            _data.Selected = true;
            mSelectedData = _data;

            // Redraws the visible rows so the new highlight appears; each row restarts its
            // per-frame refresh coroutine.
            m_EnhancedScroller.RefreshActiveCellViews();

            if (m_SellButton.IsSellOn)
                Sell();
            else
                Buy();
        }

        /// <summary>
        /// Picks a modal by category. A Chests entry with FreeCD above 0 is a free chest: it is
        /// drawn directly once its cooldown is over, and while the cooldown runs the click does
        /// nothing. Mats open the fragments modal with BuyCount, and cash items open the
        /// direct-purchase modal with the remaining count.
        /// </summary>
        private void Buy()
        {
            switch (mSelectedData.Category)
            {
                case StoreCategory.Chests:
                    if (mSelectedData.FreeCD > 0)
                    {
                        if (mSelectedData.IsCDOver)
                            DrawFreeChest();

                        break;
                    }

                    LobbyModal.Instance.PurchaseItemModal.Show(PurchaseItemType.StoreItems, mSelectedData);
                    break;

                case StoreCategory.WeaponMats:
                case StoreCategory.SkinMats:
                    LobbyModal.Instance.PurchaseItemModal.Show(PurchaseItemType.Fragments, mSelectedData.Detail, mSelectedData.BuyCount);
                    break;

                case StoreCategory.CashItem:
                    LobbyModal.Instance.DirectPurchaseModal.Show(mSelectedData.CashDetail.Id, mSelectedData.RemainCount);
                    break;

                default:
                    LobbyModal.Instance.PurchaseItemModal.Show(PurchaseItemType.StoreItems, mSelectedData);
                    break;
            }
        }

        /// <summary>
        /// Looks up the backpack entry by item id and returns without a modal if the player no
        /// longer holds the item.
        /// </summary>
        private void Sell()
        {
            var itemData = ClientData.Instance.GetItemDataInBackpack(mSelectedData.Detail.Id);
            if (itemData == null)
                return;

            mSellInfo.BackPackID = itemData.BackPackID;
            // Builds the icon path from the item's ICON圖號 value; for example, 1001 gives
            // "pic/item/1001".
            mSellInfo.ItemIconPath = string.Format("pic/item/{0}", mSelectedData.Detail.ICON圖號);
            mSellInfo.ItemName = Localization.Utility.GetItemName(mSelectedData.Detail);
            // Limits the amount that can be sold to the count the player holds.
            mSellInfo.MaxCount = itemData.Count;
            mSellInfo.PerSellPrice = mSelectedData.Detail.回收價格;
            mSellInfo.Rank = mSelectedData.Rank;

            LobbyModal.Instance.SellItemModal.Show(mSellInfo);
        }

        /// <summary>
        /// Turns sell mode off and grays its icon, so the next cell click buys. Category clicks and
        /// Show call it.
        /// </summary>
        private void DisableSell()
        {
            m_SellButton.IsSellOn = false;
            m_SellButton.Selected.enabled = false;
            m_SellButton.Icon.color = Ixvirex.Lobby.GRAY_COLOR;
        }

        /// <summary>
        /// Sends a mall_buy socket command for one unit at price 0, with the JSON body appended
        /// after the command name. Unlike the other purchase paths, it opens no modal.
        /// </summary>
        private void DrawFreeChest()
        {
            if (mSelectedData == null)
                return;

            var data = new StoreBuyDataJson();
            data.idx = mSelectedData.MallPK;
            data.money_type = -1;
            data.price = 0;
            data.item_id = mSelectedData.ID;
            data.item_num = "1";
            data.item_livetime = "-1";

            var json = JsonTools.ToJson(data);

            string cmd = string.Format("mall_buy {0}", json);
            var request = SocketRequestFactory.Create(SocketReqMode.Default, cmd);
            request.Send();
        }

        private void OnCategoryBtnClick(StoreItemCategory.CategoryData _data)
        {
            // Leaves sell mode first, so clicks in the new category buy again.
            DisableSell();

            // Replaces the category list with just the clicked category, then redraws the category
            // buttons so they match.
            mNowCategoryList.Clear();
            mNowCategoryList.Add(_data.Category);
            m_CategoryBtn.RefreshCellView();

            RebuildData();
            // Rebuilds for the new category and jumps back to the first row.
            ReloadScroller(0);
        }

        private void OnSellBtnClick()
        {
            // Because of this early return, a second click does not turn sell mode off;
            // DisableSell does that on a category click or Show.
            if (m_SellButton.IsSellOn)
                return;

            // Emptying the list means CategoryList reports no category while selling, and the
            // category buttons are redrawn to match.
            mNowCategoryList.Clear();
            m_CategoryBtn.RefreshCellView();

            m_SellButton.IsSellOn = !m_SellButton.IsSellOn;
            m_SellButton.Selected.enabled = m_SellButton.IsSellOn;
            m_SellButton.Icon.color = m_SellButton.IsSellOn ? Color.black : Ixvirex.Lobby.GRAY_COLOR;

            if (m_SellButton.IsSellOn)
            {
                RebuildSellData();
                ReloadScroller(0);
            }
            else
            {
                RefreshMall();
            }
        }

        private void Event_OnBuySuccess()
        {
            // Events that arrive while the panel is hidden are ignored, so no hint appears over
            // other pages.
            if (m_Canvas.enabled == false)
                return;

            // Rebuilds the current categories first, so the list shows updated stock before the
            // hint appears.
            RefreshMall();
            string title = Localization.Get("商店/購買成功");
            string message = Localization.Get("商店/購買成功提示");
            HintPanel.Show(title, message, HintPanel.ButtonType.確認, 60);
        }

        private void Event_OnSellSuccess()
        {
            if (m_Canvas.enabled == false)
                return;

            // The old selection object is about to be dropped, so its flag is cleared first.
            if (mSelectedData != null)
                mSelectedData.Selected = false;

            // Backpack counts have changed, so the sell list is rebuilt and the panel stays in
            // sell mode.
            RebuildSellData();
            ReloadScroller(0);

            string title = string.Empty;
            string message = Localization.Get("介面文字/販賣完成");
            HintPanel.Show(title, message, HintPanel.ButtonType.確認, 60);
        }

        private void Event_OnDirectPurchaseRefresh()
        {
            if (m_Canvas.enabled == false)
                return;

            RefreshMall();
        }

        /// <summary>
        /// Clears the old selection flag, rebuilds the current categories and scrolls to the first
        /// row.
        /// </summary>
        private void RefreshMall()
        {
            if (mSelectedData != null)
                mSelectedData.Selected = false;

            RebuildData();
            ReloadScroller(0);
        }

        /// <summary>
        /// Creates one cell for each backpack entry with a positive 回收價格, which is also the
        /// per-unit price given to the sell modal. Each cell gets a single made-up SellInfo: amount
        /// is the held count, day is -1, and price is [0, unit price × count]. For example, a price
        /// of 50 and 3 held give amount 3 and price [0, 150].
        /// </summary>
        private void RebuildSellData()
        {
            m_NoContentText.enabled = false;

            mSelectedData = null;
            mData.Clear();

            var items = ClientData.Instance.Backpack;
            foreach (var item in items)
            {
                var backpackItem = item.Value;
                var itemDetail = backpackItem.Detail;

                //沒有回收價格, 代表不可賣
                if (itemDetail.回收價格 <= 0)
                    continue;

                var itemSells = new MallItemData.SellInfo[1];
                var table = new Dictionary<string, object>();
                var innerList = new List<object>();
                innerList.Add(0);
                innerList.Add(itemDetail.回收價格 * backpackItem.Count);

                table.Add("amount", backpackItem.Count);
                table.Add("day", -1);
                table.Add("price", innerList);
                itemSells[0] = new MallItemData.SellInfo(table);

                // Sell cells have no MallPK or Tag, and Category is left at its default value.
                var data = new StoreItemCellViewData
                {
                    MallPK = string.Empty,
                    Sellinfos = itemSells,
                    Detail = itemDetail,
                    ID = itemDetail.Id,
                    Tag = string.Empty,
                    Selected = false,
                    Rank = itemDetail.IGrocery.Type == 11 ? itemDetail.品級 : itemDetail.品階類別
                };

                mData.Add(data);
            }
        
            RebuildRowData();
        }

        /// <summary>
        /// Joins the lists of every category in mNowCategoryList. An empty result, including an
        /// empty category list, clears the data and rows and shows the no-content text. Otherwise
        /// the selection is reset and each entry goes through AddScrollerDatas.
        /// </summary>
        public void RebuildData()
        {
            var items = new List<PurchaseItemData>();
            for (int i = 0; i < mNowCategoryList.Count; i++)
            {
                var list = GetCategoryItemList(mNowCategoryList[i]);
                if (list != null)
                    items.AddRange(list);  
            }

            if (items == null || items.Count == 0)
            {
                mSelectedData = null;
                mData.Clear();
                mRowData.Clear();
                m_NoContentText.enabled = true;
                return;
            }

            m_NoContentText.enabled = false;
            mSelectedData = null;
            mData.Clear();
            for (int i = 0; i < items.Count; i++)
            {
                AddScrollerDatas(items[i]);
            }

            RebuildRowData();
        }

        /// <summary>
        /// Item i goes to row i / 6, slot i % 6, and a new row starts at each multiple of 6. For
        /// example, 14 items fill rows 0 and 1, item 13 lands in row 2 slot 1, and slots 2–5 of row
        /// 2 stay null.
        /// </summary>
        private void RebuildRowData()
        {
            mRowData.Clear();
            for (int i = 0; i < mData.Count; i++)
            {
                if (i % CellColumnNum == 0)
                {
                    StoreItemRowDatas rowData = new StoreItemRowDatas();
                    rowData.Datas = new StoreItemCellViewData[CellColumnNum];
                    mRowData.Add(rowData);
                }

                mRowData[i / CellColumnNum].Datas[i % CellColumnNum] = mData[i];
            }
        }

        /// <summary>
        /// Builds the weapon-mat, skin-mat, free-chest and special lists on every call, whatever
        /// the category, because the CashItem case mixes in recommended entries from all four.
        /// Returns null when the chosen source is missing. List.Sort sorts the specials and
        /// default-case lists in place, so the lists stored in ClientData.MallItems are reordered
        /// as well.
        /// </summary>
        private List<PurchaseItemData> GetCategoryItemList(StoreCategory _category)
        {
            List<PurchaseItemData> items = null;
            List<MallItemData> datas = null;
            List<MallItemData> weaponMats = null;
            List<MallItemData> skinMats = null;
            List<MallItemData> freeChests = null;
            List<MallItemData> specials = null;

            //武器配件
            weaponMats = GetWeaponMatList();
            //換膚道具
            skinMats = GetSkinMatList();
            //免費寶箱
            if (ClientData.Instance.MallItems.TryGetValue((int)StoreCategory.FreeChest, out freeChests) && freeChests != null)
            {
                // Keeps only chests whose FreeUnixTime is 0, then orders them by SortOrder.
                freeChests = freeChests.Where(x => x.FreeUnixTime == 0f)
                                       .ToList();

                freeChests.Sort((a, b) => { return a.SortOrder.CompareTo(b.SortOrder); });
            }

            //特惠
            if (ClientData.Instance.MallItems.TryGetValue((int)StoreCategory.Special, out specials))
            {
                //排序
                if (specials != null)
                    specials.Sort((a, b) => { return a.SortOrder.CompareTo(b.SortOrder); });
            }

            switch (_category)
            {
                case StoreCategory.WeaponMats:
                    if (weaponMats == null)
                    {
                        items = null;
                    }
                    else
                    {
                        items = weaponMats.Cast<PurchaseItemData>().ToList();
                    }
                    break;

                case StoreCategory.SkinMats:
                    if (skinMats == null)
                    {
                        items = null;
                    }
                    else
                    {
                        items = skinMats.Cast<PurchaseItemData>().ToList();
                    }
                    break;

                case StoreCategory.Chests:
                    if (freeChests == null)
                    {
                        items = null;
                    }
                    else
                    {
                        items = freeChests.Cast<PurchaseItemData>().ToList();
                    }
                    break;

                // The cash tab is filled only when cash items exist; with none, it returns null
                // and the no-content text shows. Cash items come first, sorted by SortOrder,
                // followed by the recommended entries from weapon mats, skin mats, free chests and
                // specials, in that order.
                case StoreCategory.CashItem:
                    if (ClientData.Instance.CashItems.Count > 0)
                    {
                        var cashItems = ClientData.Instance.CashItems.Values.ToList();
                        cashItems.Sort((a, b) => { return a.SortOrder.CompareTo(b.SortOrder); });
                        items = cashItems.Cast<PurchaseItemData>().ToList();
                        if (weaponMats != null)
                        {
                            weaponMats = weaponMats.Where(x => x.IsRecommanded).ToList();
                            items.AddRange(weaponMats.Cast<PurchaseItemData>().ToList());
                        }

                        if (skinMats != null)
                        {
                            skinMats = skinMats.Where(x => x.IsRecommanded).ToList();
                            items.AddRange(skinMats.Cast<PurchaseItemData>().ToList());
                        }

                        if (freeChests != null)
                        {
                            freeChests = freeChests.Where(x => x.IsRecommanded).ToList();
                            items.AddRange(freeChests.Cast<PurchaseItemData>().ToList());
                        }

                        if (specials != null)
                        {
                            specials = specials.Where(x => x.IsRecommanded).ToList();
                            items.AddRange(specials.Cast<PurchaseItemData>().ToList());
                        }
                    }
                    break;

                default:
                    StoreCategory sc = _category;
                    // Any other category reads its list from MallItems by its integer value.
                    if (ClientData.Instance.MallItems.TryGetValue((int)sc, out datas) && datas != null)
                    {
                        datas.Sort((a, b) => { return a.SortOrder.CompareTo(b.SortOrder); });
                        items = datas.Cast<PurchaseItemData>().ToList();
                    }
                    break;
            }

            return items;
        }

        /// <summary>
        /// Adds each buyable weapon mat. If the player lacks the weapon named by IGrocery.Value,
        /// the price comes from GetExchangeRequireCount, and the entry is skipped when that count
        /// is 0. If the player holds the weapon, GetMallSellInfo(100) is used.
        /// </summary>
        private List<MallItemData> GetWeaponMatList()
        {
            var result = new List<MallItemData>();
            foreach (var keyValue in Data_Item.WeaponMatData)
            {
                var item = keyValue.Value;
                if (item.IsBuyAvailable() == false)
                    continue;

                var weaponID = item.IGrocery.Value;
                if (ClientData.Instance.GetItemCountInBackpack(weaponID) <= 0)
                {
                    //沒此武器, 兌換
                    int count = item.GetExchangeRequireCount();
                    if (count > 0)
                    {
                        MallItemData data = new MallItemData((int)StoreCategory.WeaponMats, string.Empty, item.GetMallSellInfo(count));
                        result.Add(data);
                    }
                }
                else
                {
                    //有,固定售價
                    MallItemData data = new MallItemData((int)StoreCategory.WeaponMats, string.Empty, item.GetMallSellInfo(100));
                    result.Add(data);
                }
            }

            // Comparing b to a sorts by 品級 from highest to lowest.
            result.Sort((a, b) => b.Detail.品級.CompareTo(a.Detail.品級));

            return result;
        }

        /// <summary>
        /// Adds each buyable skin mat whose exchange count is above 0, but only while the player
        /// lacks the role or the role lacks the skin. Results are sorted by 道具常數1 from lowest to
        /// highest.
        /// </summary>
        private List<MallItemData> GetSkinMatList()
        {
            var result = new List<MallItemData>();
            foreach (var keyValue in Data_Item.SkinMatData)
            {
                var item = keyValue.Value;
                if (item.IsBuyAvailable() == false)
                    continue;

                string roleID = item.IGrocery.FilterType;
                string skinID = item.IGrocery.Value;
                RoleData hero = null;
                ClientData.Instance.Roles.TryGetValue(roleID, out hero);
                // True when no role is found for roleID, or when the role does not have skinID.
                bool hasSkin = hero == null || (hero != null && !hero.HasSkin(skinID));
                //沒有角色或沒有此膚色才能交換
                if (hasSkin)
                {
                    int count = item.GetExchangeRequireCount();
                    if (count > 0)
                    {
                        MallItemData data = new MallItemData((int)StoreCategory.SkinMats, string.Empty, item.GetMallSellInfo(count));
                        result.Add(data);
                    }
                }
            }

            result.Sort((a, b) => a.Detail.道具常數1.CompareTo(b.Detail.道具常數1));

            return result;
        }

        /// <summary>
        /// Turns one PurchaseItemData into a cell entry and adds it to mData. The CashItem case
        /// reads a CashItemData and every other case reads a MallItemData. Rank uses 品級 for
        /// WeaponMats and 品階類別 for the rest.
        /// </summary>
        private void AddScrollerDatas(PurchaseItemData data)
        {
            StoreItemCellViewData itemData = new StoreItemCellViewData();

            var category = (StoreCategory)data.Category;
            switch (category)
            {
                case StoreCategory.CashItem:
                    var cashData = data as CashItemData;
                    itemData.CashDetail = cashData.CashDetail;
                    itemData.ID = cashData.Id;
                    itemData.Tag = cashData.Tag;
                    itemData.Category = (StoreCategory)data.Category;
                    itemData.Sellinfos = cashData.Sells != null ? cashData.Sells.ToArray() : null;
                    itemData.Selected = false;
                    itemData.RemainCount = cashData.RemainCount;
                    break;

                default:
                    var itemDetail = data as MallItemData;

                    var isMat = data.Category == (int)StoreCategory.WeaponMats;
                    int rank = isMat ? itemDetail.Detail.品級 : itemDetail.Detail.品階類別;

                    itemData.MallPK = itemDetail.Id;
                    itemData.Detail = itemDetail.Detail;
                    itemData.ID = itemDetail.ItemId;
                    itemData.Tag = itemDetail.Tag;
                    itemData.Category = (StoreCategory)data.Category;
                    itemData.Sellinfos = itemDetail.Sells != null ? itemDetail.Sells.ToArray() : null;
                    itemData.Selected = false;
                    itemData.UntilDate = itemDetail.UntilDate;
                    itemData.LimitedNum = itemDetail.Remain;
                    itemData.Rank = rank;
                    itemData.IsCDOver = false;
                    // Entries without MallData get FreeCD 0, so Buy treats them as normal
                    // purchases.
                    itemData.FreeCD = itemDetail.MallData == null ? 0 : itemDetail.MallData.FreeCD;
                    itemData.CDUntil = 0f;

                    //若是有免費資訊, 確認是否可以購買
                    if (itemDetail.FreeUnixTime != 0f)
                    {
                        //Toggle 中是否還有免費寶箱
                        bool isToggle = ClientData.Instance.IsToggle(ServerToggleType.freeBox.ToString(), true);
                        // When the free-box toggle is off, the return skips mData.Add, so the
                        // entry is not shown at all.
                        if (isToggle == false)
                            return;

                        double cd = 0.0d;
                        // A missing key leaves cd at 0, so restTime is negative and the cooldown
                        // counts as over.
                        ClientData.Instance.FreeChestCD.TryGetValue(data.ItemId, out cd);
                        double restTime = cd - ClientData.Instance.NowUnixTime;
                        // For example, cd 1000 and now 940 give restTime 60, so IsCDOver is false;
                        // with CDUntil set to 1000, IsFreeCountDown is true.
                        itemData.IsCDOver = restTime <= 0;
                        itemData.CDUntil = cd;
                    }

                    break;
            }

            mData.Add(itemData);
        }

        #region LobbyModalTween

        /// <summary>
        /// Plays the show tween and turns scrolling on. It opens the cash tab when cash items exist
        /// and otherwise the Chests tab, unless args[0] gives a category. That argument must be a
        /// boxed int, because unboxing any other type throws InvalidCastException, which the catch
        /// logs. Any exception skips the rest of Show.
        /// </summary>
        public override void Show(params object[] args)
        {
            try
            {
                mShowTweener.Show();
                m_EnhancedScroller.ScrollRect.enabled = true;

                //預設要顯示的類型
                StoreCategory preShowCategory = ClientData.Instance.CashItems.Count > 0 ? StoreCategory.CashItem : StoreCategory.Chests;

                if (args != null && args.Length > 0)
                {
                    preShowCategory = (StoreCategory)((int)args[0]);
                }

                // Resets to a single category and leaves sell mode before rebuilding, so a panel
                // left in sell mode opens in buy mode.
                mNowCategoryList.Clear();

                mNowCategoryList.Add(preShowCategory);
                DisableSell();

                RebuildData();
                ReloadScroller(0);
                // Sets the category buttons to the chosen tab after the grid has been rebuilt.
                m_CategoryBtn.ReloadData(preShowCategory);
            }
            catch (Exception e)
            {
                DebugHelper.LogException(e);
            }
        }

        public override void Hide()
        {
            mShowTweener.Hide();
            m_EnhancedScroller.ScrollRect.enabled = false;
        }

        #endregion

        #region EnhancedScroller Implement

        /// <summary>
        /// Reloads the scroller and jumps to _index only when the content is taller than the
        /// viewport. For example, 3 rows × 360 = 1080 against a 900 viewport triggers the jump,
        /// while content that fits is left as it is.
        /// </summary>
        public void ReloadScroller(int _index)
        {
            m_EnhancedScroller.ReloadData();
            float totalSize = GetCellViewSize(m_EnhancedScroller, 0) * mRowData.Count;
            if (totalSize > m_EnhancedScroller.ScrollRectSize)
                m_EnhancedScroller.JumpToDataIndex(_index, 0, m_EnhancedScroller.snapCellCenterOffset, m_EnhancedScroller.snapUseCellSpacing,
                    m_EnhancedScroller.snapTweenType, m_EnhancedScroller.snapTweenTime);
        }

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return mRowData.Count;
        }

        /// <summary>
        /// Every row is 360 tall; ReloadScroller uses index 0's size for all rows and depends on
        /// this being uniform.
        /// </summary>
        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            return 360;
        }

        /// <summary>
        /// Takes a row view from the scroller's pool, binds it to the row's data and passes this
        /// panel in as the coroutine host.
        /// </summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            var cell = scroller.GetCellView(m_ItemCellPrefab).GetComponent<StoreItemListCell>();
            cell.UpdateData(mRowData[dataIndex], this);

            return cell;
        }

        /// <summary>
        /// The click handler is attached here when the view is created, not in GetCellView, so
        /// rebinding a pooled row does not register it again.
        /// </summary>
        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            var cell = Instantiate(m_ItemCellPrefab).GetComponent<StoreItemListCell>();
            cell.RegisterCellClickAction(CellButton_OnClick);
            return cell;
        }

        #endregion

    }
}
