/*
 * One button in the store's category scroller. UpdateData binds a shared CategoryData and redraws
 * the label and highlight. A click on a category that is not already in
 * StoreItemListPanel.CategoryList flips the IsSelected flag on that shared object. It then reports
 * the change through Event_BtnClick.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;
namespace Ixvirex.UI.Lobby.Store
{
    public class StoreCategoryBtn : EnhancedScrollerCellView
    {
        private StoreItemCategory.CategoryData mCategoryData;
        /// <summary>
        /// Starts as a no-op, so it can be invoked without a null check while no handler is
        /// attached.
        /// </summary>
        public System.Action<StoreItemCategory.CategoryData> Event_BtnClick = new System.Action<StoreItemCategory.CategoryData>(a => { });

        [SerializeField] Button m_Button;
        [SerializeField] Text m_BtnText;
        [SerializeField] Image m_SelectedImg;

        private void Start()
        {
            m_Button.onClick.AddListener(OnCellBtnClick);
        }

        private void OnDestory()
        {
            m_Button.onClick.RemoveAllListeners();
        }

        public void UpdateData(StoreItemCategory.CategoryData _categoryData)
        {
            mCategoryData = _categoryData;
            RefreshCellView();
        }

        public override void RefreshCellView()
        {
            string text = string.Empty;
            // Each known category maps to its own localization key; any other value logs an error
            // and leaves the label empty.
            switch (mCategoryData.Category)
            {
                case StoreCategory.Accessories:
                    text = Localization.Get("商店/配件");
                    break;
                case StoreCategory.Chests:
                    text = Localization.Get("商店/寶箱");
                    break;
                case StoreCategory.Consumables:
                    text = Localization.Get("商店/消耗品");
                    break;
                case StoreCategory.SkinMats:
                    text = Localization.Get("商店/造型碎片");
                    break;
                case StoreCategory.WeaponMats:
                    text = Localization.Get("商店/武器");
                    break;
                case StoreCategory.CashItem:
                    text = Localization.Get("商店/推薦");
                    break;
                default:
                    Willy.ErrorFormat("未設定的商品種類: {0}", mCategoryData.Category.ToString());
                    break;
            }

            m_BtnText.text = text;

            SetCellSelected();
        }

        private void SetCellSelected()
        {
            // Selected buttons show the highlight image with black text; others hide it and use
            // the lobby gray.
            if (mCategoryData.IsSelected)
            {
                m_SelectedImg.enabled = true;
                m_BtnText.color = Color.black;
            }
            else
            {
                m_SelectedImg.enabled = false;
                m_BtnText.color = Ixvirex.Lobby.GRAY_COLOR;
            }
        }

        private void OnCellBtnClick()
        {
            // Clicks on a category already in the list panel's active set are ignored and raise no
            // event.
            if (StoreItemListPanel.CategoryList.Contains(mCategoryData.Category))
                return;

            // CategoryData is a class, so this flip changes the same instance held in the owning
            // category list.
            mCategoryData.IsSelected = !mCategoryData.IsSelected;
            SetCellSelected();

            Event_BtnClick(mCategoryData);
        }
    }
}
