/*
 * Feeds the category button scroller from a CategoryData list that is rebuilt on each ReloadData.
 * ReloadData lists the categories, marks the requested one selected, enables scrolling and reloads
 * the scroller. RefreshCellView later resyncs every flag against StoreItemListPanel.CategoryList
 * and redraws the visible cells. Buttons receive the click handler only when they are
 * instantiated, so RegisterCategoryBtnAction must run before the scroller creates its cells.
 */
using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;
using UnityEngine;
namespace Ixvirex.UI.Lobby.Store
{
    public class StoreItemCategory : MonoBehaviour, IEnhancedScrollerDelegate
    {
        #region Variables
        [SerializeField] EnhancedScroller m_EnhancedScroller;
        [SerializeField] StoreCategoryBtn m_CategoryBtnCell;

        /// <summary>
        /// Each button cell holds a reference to one entry here, so a flag change on either side is
        /// seen by both.
        /// </summary>
        private readonly List<CategoryData> mData = new List<CategoryData>();
        /// <summary>
        /// No-op default, so cells created before registration still have a callable handler.
        /// </summary>
        private System.Action<CategoryData> mEvent_BtnClick = new System.Action<CategoryData>(a => { });
        #endregion

        #region built-in Methods

        private void Awake()
        {
            m_EnhancedScroller.Delegate = this;
        }

        private void Start()
        {
            // Scrolling stays off until the first ReloadData turns it on.
            m_EnhancedScroller.ScrollRect.enabled = false;
        }

        private void Update()
        {
        }

        #endregion

        #region Public Methods
        public void ReloadData(StoreCategory _category)
        {
            RebuildData();
            // Selection is set before the scroller reloads, so cells are built with the right
            // highlight.
            SetCategoryOn(_category);

            m_EnhancedScroller.ScrollRect.enabled = true;
            m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 1.0f;
            m_EnhancedScroller.ReloadData();
        }

        private void RebuildData()
        {
            mData.Clear();
            // The cash category is listed first, and only when cash items exist; with none, the
            // list holds four entries and Chests is index 0.
            if (ClientData.Instance.CashItems.Count > 0)
                mData.Add(new CategoryData() { Category = StoreCategory.CashItem, IsSelected = false });
            mData.Add(new CategoryData() { Category = StoreCategory.Chests, IsSelected = false });
            mData.Add(new CategoryData() { Category = StoreCategory.SkinMats, IsSelected = false });
            mData.Add(new CategoryData() { Category = StoreCategory.WeaponMats, IsSelected = false });
            mData.Add(new CategoryData() { Category = StoreCategory.Consumables, IsSelected = false });
        }

        private void SetCategoryOn(StoreCategory _category)
        {
            for (int i = 0; i < mData.Count; i++)
            {
                // Only the first match is selected; a category not in the list leaves every button
                // unselected.
                if (mData[i].Category == _category)
                {
                    mData[i].IsSelected = true;
                    break;
                }
            }
        }

        /// <summary>
        /// 狀態改變時呼叫 update cell view 
        /// </summary>
        public void RefreshCellView()
        {
            for (int i = 0; i < mData.Count; i++)
            {
                // Selection follows the list panel's active set, so several buttons can be
                // highlighted at once.
                if (StoreItemListPanel.CategoryList.Contains(mData[i].Category))
                {
                    mData[i].IsSelected = true;
                }
                else
                {
                    mData[i].IsSelected = false;
                }
            }
            // Redraws the visible cells without changing the cell count.
            m_EnhancedScroller.RefreshActiveCellViews();
        }
        /// <summary>
        /// 重新註冊 CategoryButton 的 Click Action
        /// </summary>
        public void RegisterCategoryBtnAction(System.Action<CategoryData> _action)
        {
            // Replaces the stored handler; cells already instantiated keep the delegate they were
            // given.
            mEvent_BtnClick = _action;
        }
        #endregion

        #region IEnhancedScrollerDelegate
        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return mData.Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // Every button row has the same fixed size of 288.
            return 288;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            StoreCategoryBtn cell = scroller.GetCellView(m_CategoryBtnCell).GetComponent<StoreCategoryBtn>();
            cell.UpdateData(mData[dataIndex]);
            return cell;
        }

        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            StoreCategoryBtn cell = GameObject.Instantiate(m_CategoryBtnCell).GetComponent<StoreCategoryBtn>();
            // Adds the handler value current at creation time; later RegisterCategoryBtnAction
            // calls do not reach this cell.
            cell.Event_BtnClick += mEvent_BtnClick;
            return cell;
        }
        #endregion

        #region Inner Class

        public class CategoryData
        {
            public bool IsSelected;
            /// <summary>
            /// Defaults to Chests when not set.
            /// </summary>
            public StoreCategory Category = StoreCategory.Chests;
        }
        #endregion
    }
}
