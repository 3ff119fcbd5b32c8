/*
 * Lists items open for exchange whose 道具類別 is 11 in a scroller, sorted by 品級 and filtered by 物品類型
 * through a dropdown, and shows the selected one in WarehouseWeaponDetailPanel. RebuildData
 * refills mData from Data.Item.rawData and clears the selection. SelectCell then marks an entry
 * through WeaponCell_Clicked and jumps the scroller to it. Show resets the filter and can
 * preselect by material ID. ClientData's weapon-exchange event rebuilds the page and selects the
 * first entry while the page is visible.
 */
using System;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Warehouse.Exchange
{
    public class WarehouseExchangeMain : PanelEx, IEnhancedScrollerDelegate
    {
        #region Unity Inspector
        [SerializeField] private CanvasGroup m_CanvasGroup;
        [SerializeField] private EnhancedScroller m_EnhancedScroller;
        [SerializeField] private ExchangeWeaponCell m_CellPrefab;
        [SerializeField] private WarehouseWeaponDetailPanel m_WeaponDetailPanel;
        [SerializeField] private FilterDropdown m_Filter;
        #endregion Unity Inspector

        #region 宣告資料區

        /// <summary>
        /// 每個Cell的資料
        /// </summary>
        private readonly List<WeaponCellData> mData = new List<WeaponCellData>();
        /// <summary>
        /// Current selection or null; cleared by RebuildData so the next click is never mistaken
        /// for a repeat.
        /// </summary>
        private WeaponCellData mSelectedCellData;
        /// <summary>
        /// FilterAll or an 物品類型 value compared by IsFilterOk.
        /// </summary>
        private string mNowFilter = string.Empty;
        private List<string> mFilterContent = new List<string>();
        #endregion 宣告資料區

        #region Unity Events
        protected override void Awake()
        {
            base.Awake();
            m_EnhancedScroller.Delegate = this;
            // The dropdown's index argument is ignored; OnFilterChange reads the caption text.
            this.m_Filter.onValueChanged.AddListener((a) =>
                {
                    this.OnFilterChange();
                });
            this.Hide();
        }

        protected override void Start()
        {
            base.Start();
            // The dropdown options are built once here from item data, not on each rebuild.
            this.SetupFilter();
            // RefreshPage does nothing while the canvas is hidden.
            ClientData.Instance.Event_OnWeaponExchange += this.RefreshPage;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            this.m_Filter.onValueChanged.RemoveAllListeners();
            ClientData.Instance.Event_OnWeaponExchange -= this.RefreshPage;
        }
        #endregion Unity Events
        #region 動態新增物件事件
        /// <summary>
        /// An exchange can change owned counts, which RebuildData reads into each row, so the list
        /// is rebuilt and the first entry is selected again.
        /// </summary>
        private void RefreshPage()
        {
            if (this.m_Canvas.enabled == false)
            {
                return;
            }
            m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 1f; //滚至顶端 : 使選到第一個
            this.RebuildData();
            this.SelectCell(0);
        }
        #endregion 動態新增物件事件

        #region 篩選區
        private void OnFilterChange()
        {
            mNowFilter = m_Filter.captionText.text;
            RebuildData();
            SelectCell(0);
        }
        #endregion 篩選區
        #region 具有顯示及隱藏的方法

        /// <summary>
        /// args[0], if present, must be a string material ID; any other type throws and is only
        /// logged.
        /// </summary>
        public override void Show(params object[] args)
        {
            try
            {
                m_Canvas.enabled = true;
                m_CanvasGroup.alpha = 1;
                m_CanvasGroup.blocksRaycasts = true;

                //每次進來都要重置這個filter
                mNowFilter = FilterDropdown.FilterAll;
                m_Filter.SetFilterSelected(0);

                RebuildData();

                if (args.Length >= 1)
                {
                    string materialId = (string)args[0];
                    SelectCellByMaterialId(materialId);
                }
                else
                {
                    SelectCell(0);
                }
            }
            catch (Exception ex)
            {
                DebugHelper.LogException(ex);
            }
        }

        /// <summary>
        /// Finds the first entry whose 兌換道具編號 equals the ID; with no match, the first entry is
        /// chosen instead.
        /// </summary>
        private void SelectCellByMaterialId(string _materialId)
        {
            int index = -1;
            for (int i = 0; i < this.mData.Count; i++)
            {
                if (this.mData[i].data.兌換道具編號 == _materialId)
                {
                    index = i;
                    break;
                }
            }
            if (index != -1)
            {
                SelectCell(index);
            }
            else
            {
                SelectCell(0);
            }        
        }

        /// <summary>
        /// An index at or past the end, including 0 on an empty list, returns without any change.
        /// </summary>
        private void SelectCell(int _index)
        {
            if (_index >= mData.Count)
            {
                return;
            }

            WeaponCell_Clicked(mData[_index]);
            // Snapping is turned off for the jump and turned back on only in the jump's completion
            // callback.
            m_EnhancedScroller.snapping = false;
            m_EnhancedScroller.JumpToDataIndex(_index, 0, m_EnhancedScroller.snapCellCenterOffset, m_EnhancedScroller.snapUseCellSpacing, m_EnhancedScroller
                .snapTweenType, m_EnhancedScroller.snapTweenTime, () =>
                    {
                        m_EnhancedScroller.snapping = true;
                    });
        }

        /// <summary>
        /// Also hides the lobby's WeaponStudio when a Lobby instance exists, and closes the detail
        /// panel.
        /// </summary>
        public override void Hide()
        {
            this.m_Canvas.enabled = false;
            this.m_CanvasGroup.alpha = 0;
            this.m_CanvasGroup.blocksRaycasts = false;
            if (Ixvirex.Lobby.Instance != null)
            {
                Ixvirex.Lobby.Instance.WeaponStudio.Hide();
            }
            this.m_WeaponDetailPanel.Close();

            
        }
        #endregion 具有顯示及隱藏的方法

        #region 按鈕事件區
        /// <summary>
        /// A null argument means no selection and closes the detail panel; otherwise the panel is
        /// given the new entry and opened. RefreshActiveCellViews redraws the visible cells so
        /// their selected flags show.
        /// </summary>
        private void WeaponCell_Clicked(WeaponCellData data)
        {
            if (data != mSelectedCellData)
            {
                //data 為null時，selected 代表什麼都沒選
                if (data != null)
                {
                    data.selected = true;
                }
                if (mSelectedCellData != null)
                {
                    mSelectedCellData.selected = false;
                }
                mSelectedCellData = data;

                if (mSelectedCellData != null)
                {
                    this.m_WeaponDetailPanel.UpdateData(this.mSelectedCellData);
                    this.m_WeaponDetailPanel.Open();
                }
                else
                {
                    this.m_WeaponDetailPanel.Close();
                }

                m_EnhancedScroller.RefreshActiveCellViews();
            }
        }
        #endregion 按鈕事件

        /// <summary>
        /// 渲染Filter中的內容
        /// </summary>
        private void SetupFilter()
        {
            mFilterContent.Clear();
            mFilterContent.Add(FilterDropdown.FilterAll);
            // Types come from every item open for exchange with a 兌換道具編號, whatever its 道具類別; empty
            // and repeated types are skipped.
            foreach (KeyValuePair<string, Data_Item> item in Data.Item.rawData)
            {
                string type = item.Value.物品類型;
                if (item.Value.是否開放兌換 == 1
                    && string.IsNullOrEmpty(item.Value.兌換道具編號) == false
                    && mFilterContent.Contains(type) == false
                    && string.IsNullOrEmpty(type) == false)
                {
                    mFilterContent.Add(type);
                }
            }
            this.m_Filter.SetDropdownContent(this.mFilterContent);
        }

        #region 刷新資料區
        /// <summary>
        /// exchange_parts_owns is read from the backpack when the list is rebuilt, so it only
        /// changes on the next rebuild.
        /// </summary>
        private void RebuildData()
        {
            mData.Clear();
            mSelectedCellData = null;
            var items = Data.Item.rawData;
            foreach (KeyValuePair<string, Data_Item> item in items)
            {
                //道具類別=11，才是武器
                if (item.Value.道具類別 == 11 && item.Value.是否開放兌換 == 1
                    && string.IsNullOrEmpty(item.Value.兌換道具編號) == false
                    && IsFilterOk(item.Value.物品類型))
                {
                    var data = new WeaponCellData()
                    {
                        data = item.Value,
                        selected = false,
                        exchange_parts_owns = ClientData.Instance.GetItemCountInBackpack(item.Value.兌換道具編號)
                    };
                    mData.Add(data);
                }
            }
            //品級遞減排序
            mData.Sort((a, b) =>
            {
                // Compares b to a, so a higher 品級 comes first, for example 5 before 3; List.Sort
                // does not keep the order of equal values.
                return b.data.品級.CompareTo(a.data.品級);
            });
            m_EnhancedScroller.ReloadData();
        }

        /// <summary>
        /// True for an exact type match or when the filter is FilterAll.
        /// </summary>
        private bool IsFilterOk(string _itemType)
        {
            if (mNowFilter.Equals(_itemType) || mNowFilter.Equals(FilterDropdown.FilterAll))
            {
                return true;
            }
            return false;
        }

        #endregion 刷新資料區

        #region EnhancedScroller區
        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return mData.Count;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            // Uses an as-cast, so the returned view is expected to be an ExchangeWeaponCell.
            ExchangeWeaponCell cellView = scroller.GetCellView(m_CellPrefab) as ExchangeWeaponCell;
            cellView.UpdateData(mData[dataIndex], this);
            return cellView;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            return 288f; //ScrollerCell 的寬度
        }

        /// <summary>
        /// The click handler is attached once, when the cell object is created; GetCellView only
        /// rebinds data.
        /// </summary>
        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            var cell = UnityEngine.Object.Instantiate(m_CellPrefab).GetComponent<ExchangeWeaponCell>();
            cell.CellClicked += WeaponCell_Clicked;
            return cell;
        }
        #endregion EnhancedScroller區
    }
}
