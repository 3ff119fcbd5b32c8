/*
 * Lists backpack items in an EnhancedScroller, keeps one row selected and shows a detail panel for
 * it. Show and RefreshPage run the same sequence: rebuild mData from ClientData.Instance.Backpack,
 * choose the selected row, reload the scroller and jump to it, then open the matching panel in
 * RefreshDetail. Item use and sell events call RefreshPage, which runs only while the canvas is
 * enabled and keeps the earlier selection by backpack key. Cell clicks arrive in ItemCell_Clicked,
 * and chest reward events play a chest animation whose callback opens the reward dialog and raises
 * OnItemAnimationEnd.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using EnhancedUI.EnhancedScroller;
using Ixvirex.UI.Lobby.Store.ItemBox.ItemList;
using Ixvirex.UI.Lobby.Store.ItemBox.LuckyBag;


namespace Ixvirex.UI.Lobby.Store.ItemBox
{
    public class StoreItemSellPanel : PanelEx, IEnhancedScrollerDelegate, IScrollerPanel
    {
        [SerializeField]
        private ItemCellView m_CellPrefab;

        [SerializeField]
        private ItemDetailPanel m_NormalPanel;

        [SerializeField]
        private LuckyBagPanel m_LuckyBagPanel;

        [SerializeField]
        private FilterDropdown m_Filter;

        [SerializeField]
        private CanvasGroup m_CanvasGroup;

        [SerializeField]
        private EnhancedScroller m_EnhancedScroller;

        /// <summary>
        /// Rows in scroller order; RebuildData replaces every object, so rows from an earlier build
        /// are no longer in this list.
        /// </summary>
        readonly List<ItemCellData> mData = new List<ItemCellData>();
        /// <summary>
        /// Can still point to a row from a previous build until SetCellSeleted replaces it, which
        /// is why GetLastSelectedCell matches by BackpackId and not by reference.
        /// </summary>
        ItemCellData mSelectedData;

        /// <summary>
        /// Show sets this to FilterAll, and IsFilterOk admits rows only while it holds that value.
        /// </summary>
        string mNowFilter = string.Empty;

        public System.Action OnItemAnimationEnd;

        private LobbyPageTweener mShowTweener;
        protected override void Awake()
        {
            base.Awake();
            // Must be set before any ReloadData call, since the scroller asks this panel for cell
            // counts, sizes and views.
            m_EnhancedScroller.Delegate = this;

            m_Filter.gameObject.SetActive(false);

            // 初始化滑動出的動畫
            mShowTweener = LobbyPageTweener.CreateClassPanelTweener(m_Canvas, m_CanvasGroup);
            // The tweener drives the slide in and out used by Show and Hide.
            mShowTweener.Init();
        }

        protected override void Start()
        {
            base.Start();
            // Subscribed in Start and removed in OnDestroy; Start then calls Hide so the panel
            // begins closed.
            ClientData.Instance.Event_OnUseItem += RefreshPage;
            ClientData.Instance.Socket_SellItem += RefreshPage;
            ClientData.Instance.Event_ShowChestRewards += ShowRewardItemAnim;
            Hide();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            ClientData.Instance.Event_OnUseItem -= RefreshPage;
            ClientData.Instance.Socket_SellItem -= RefreshPage;
            ClientData.Instance.Event_ShowChestRewards -= ShowRewardItemAnim;
        }

        /// <summary>
        /// Returns at once while the canvas is disabled, so a hidden panel does no rebuild; Show
        /// rebuilds on its own when the panel opens.
        /// </summary>
        private void RefreshPage()
        {
            if (!m_Canvas.enabled)
                return;

            //重建Data內容
            RebuildData();

            //刷新之前的狀態
            int lastIndex = GetLastSelectedCell();

            //設定選項
            SetCellSeleted(lastIndex);

            //刷新捲軸
            ReloadScroller(lastIndex);

            //刷新詳細資料(會關特別多東西)
            RefreshDetail();
        }

        private void ShowRewardItemAnim(string _chestItemID, List<IRewardItem> _items)
        {
            // The modal receives this callback and the box sprite name as an object array; the
            // callback hands the reward list to AniCallback.
            System.Action callback = () => {
                AniCallback(_items);
            };

            LobbyModal.Instance.ChestAnimModal.Show(new object[] { callback, GetAnimBox(_chestItemID) });
        }

        /// <summary>
        /// Returns pic_box_silver when the chest item is unknown or its 使用時動畫 is null or empty,
        /// otherwise that value.
        /// </summary>
        private string GetAnimBox(string _chestItemID)
        {
            Data_Item itemData = null;
            if (Data.Item.TryGet(_chestItemID, out itemData))
            {                
                if (!string.IsNullOrEmpty(itemData.使用時動畫))
                {
                    return itemData.使用時動畫;
                }
                else
                {
                    return "pic_box_silver";
                }
            }
            return "pic_box_silver";
        }

        /// <summary>
        /// Always resets to FilterAll, selects index 0 and jumps to the top; an exception is
        /// logged, not rethrown, and the steps after it do not run.
        /// </summary>
        public override void Show(params object[] args)
        {
            try
            {
                mShowTweener.Show();
                m_EnhancedScroller.ScrollRect.enabled = true;


                mNowFilter = FilterDropdown.FilterAll;

                // 道具物品重新分類
                RebuildData();

                // 第一個物品預選中
                SetCellSeleted(0);

                // 捲軸重新載入
                ReloadScroller(0);

                //刷新詳細資料
                RefreshDetail();
            }
            catch (System.Exception ex) { DebugHelper.LogException(ex); }
        }

        /// <summary>
        /// Besides sliding out, scrolling is disabled and both detail panels are closed.
        /// </summary>
        public override void Hide()
        {

            mShowTweener.Hide();

            m_EnhancedScroller.ScrollRect.enabled = false;
            m_NormalPanel.Close();
            m_LuckyBagPanel.Close();
        }
       
        /// <summary>
        /// Clicking the row that is already selected does nothing. Otherwise the new row's flag is
        /// set before the old one's is cleared, then the detail panel and the visible cells redraw
        /// so only the new frame shows.
        /// </summary>
        private void ItemCell_Clicked(ItemCellData data)
        {
            if (mSelectedData != data)
            {
                if (data != null) data.Selected = true;
                if (mSelectedData != null) mSelectedData.Selected = false;

                mSelectedData = data;
                RefreshDetail();
                m_EnhancedScroller.RefreshActiveCellViews();
            }
        }

        /// <summary>
        /// MallPart items are never listed; any other type passes only while the filter is
        /// FilterAll, so any other filter value gives an empty list.
        /// </summary>
        private bool IsFilterOk(int _itemType)
        {
            // 拍賣行用的不能顯示
            if (_itemType == (int)ItemType.MallPart)
                return false;
            
            if (mNowFilter.Equals(FilterDropdown.FilterAll))
                return true;

            return false;
        }
       
        #region Function
        /// <summary>
        /// Creates fresh rows, all unselected, in the dictionary's enumeration order; selection is
        /// restored afterwards by the caller.
        /// </summary>
        public void RebuildData()
        {
            mData.Clear();
            Dictionary<string, ItemData> myBackpack = ClientData.Instance.Backpack;
            foreach (var item in myBackpack)
            {
                if (IsFilterOk(item.Value.Type))
                {
                    mData.Add(new ItemCellData { Type = item.Value.Type, BackpackId = item.Key, Selected = false });
                }
            }
        }

        /// <summary>
        /// Returns the index of the row with the selected BackpackId, or 0 when nothing was
        /// selected or that key is no longer listed.
        /// </summary>
        private int GetLastSelectedCell()
        {
            int lastIndex = 0;
            if (mSelectedData == null)
                return lastIndex;
            var backpackId = mSelectedData.BackpackId;
            for(int i = 0; i < mData.Count; ++i)
            {
                if (mData[i].BackpackId.Equals(backpackId))
                {
                    lastIndex = i;
                    return lastIndex;
                }
            }
            return lastIndex;
        }

        /// <summary>
        /// With an empty list index 0 is out of range, so the selection becomes null and
        /// RefreshDetail then closes both panels; callers pass 0 or an index found in mData.
        /// </summary>
        public void SetCellSeleted(int _index)
        {
            //預防如果底下沒資料時 _index 依然被帶入值的狀況
            if(_index >= mData.Count)
            {
                mSelectedData = null;
                return;
            }
            mSelectedData = mData[_index];
            mSelectedData.Selected = true;
        }

        /// <summary>
        /// Jumps only when the rows overflow the viewport: 3 rows at 288 give 864, so a viewport of
        /// 1000 skips the jump while one of 600 scrolls to _index with the scroller's snap
        /// settings.
        /// </summary>
        public void ReloadScroller(int _index)
        {
            m_EnhancedScroller.ReloadData();

            float totalViewSize = this.GetCellViewSize(m_EnhancedScroller, 0) * mData.Count;
            if (totalViewSize > m_EnhancedScroller.ScrollRectSize)
                m_EnhancedScroller.JumpToDataIndex(_index, 0f, m_EnhancedScroller.snapCellCenterOffset, m_EnhancedScroller.snapUseCellSpacing, m_EnhancedScroller.snapTweenType, m_EnhancedScroller.snapTweenTime);
        }

        /// <summary>
        /// 開關不同類別的Panel，並刷新細節資料
        /// </summary>
        public void RefreshDetail()
        {
            if (mSelectedData == null) // 目前沒有選中的物品
            {
                HideAllDetail();
                return;
            }
            ItemData itemData = null; //找出物品資料
            // A selection whose key has left the backpack closes both panels.
            if (!ClientData.Instance.Backpack.TryGetValue(mSelectedData.BackpackId, out itemData) || itemData == null)
            {
                HideAllDetail();
                return;
            }

            switch (itemData.Type)
            {
                // Lucky items read their ChestItem Value as a Data.LuckyBag key; a found bag opens
                // the lucky bag panel and closes the normal one, a missing bag closes both and
                // logs an error.
                case (int)ItemType.Lucky:
                    Data_LuckyBag bagData = null;
                    ChestItem chestData = itemData as ChestItem;
                    if (Data.LuckyBag.TryGet(chestData.Value, out bagData))
                    {
                        // 團抽面板
                        m_LuckyBagPanel.Open();
                        m_NormalPanel.Close();
                        m_LuckyBagPanel.UpdateData(mSelectedData.BackpackId, chestData, bagData);
                    }
                    else
                    {
                        HideAllDetail();
                        DebugHelper.LogErrorFormat("LuckyBagItem {0} can't find LuckyBagID {1}",itemData.Id, chestData.Value);
                    }
                    break;
                // MallPart leaves both panels as they are; IsFilterOk keeps such rows out of the
                // list.
                case (int)ItemType.MallPart:
                    break;
                // All other types need a Data.Item entry for the normal panel; without one both
                // panels close and an error is logged.
                default:
                    //找出物品資料
                    Data_Item defaultItemData = null;
                    if (Data.Item.TryGet(itemData.Id, out defaultItemData))
                    {
                        m_NormalPanel.Open();
                        m_LuckyBagPanel.Close();
                        m_NormalPanel.UpdateData(mSelectedData.BackpackId, itemData, defaultItemData);
                    }
                    else
                    {
                        HideAllDetail();
                        DebugHelper.LogErrorFormat("Can't find ItemID: {0}", itemData.Id);
                    }
                    break;
            }
        }

        /// <summary>
        /// 隱藏所有的詳細資料
        /// </summary>
        private void HideAllDetail()
        {
            m_NormalPanel.Close();
            m_LuckyBagPanel.Close();
        }
        #endregion

        #region EnhancedScrollerDelegate
        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return mData.Count;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            // The scroller hands back a recycled view or creates one through InstantiateCellView;
            // either way the view is rebound to this row.
            ItemCellView cellView = scroller.GetCellView(m_CellPrefab) as ItemCellView;
            cellView.UpdateData(mData[dataIndex]);

            return cellView;
        }

        /// <summary>
        /// Every row has the same height, which lets ReloadScroller compute the total from cell 0.
        /// </summary>
        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            return 288;
        }

        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            // Click handler and icon loader are wired once per created view and stay on it when
            // the scroller recycles it.
            ItemCellView view = Instantiate<ItemCellView>(m_CellPrefab).GetComponent<ItemCellView>();
            view.CellClicked += this.ItemCell_Clicked;
            view.SetIconLoader(this);
            return view;
        }

        #endregion

        /// <summary>
        /// Shows the reward dialog with the list first, then notifies OnItemAnimationEnd when it
        /// has subscribers.
        /// </summary>
        void AniCallback(List<IRewardItem> _items)
        {
            LobbyModal.Instance.RewardItemsDialog.Show(new object[] { _items });
            if(OnItemAnimationEnd != null) OnItemAnimationEnd();
        }
    }
}
