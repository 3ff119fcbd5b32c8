/*
 * Shows an item-exchange dialog whose contents come from one of two view models, selected by a
 * PurchaseItemType in the first Show argument. Show hands every argument to the chosen model's
 * LoadData and then lays the model's CellDatas over a fixed array of cells. Clicking a cell writes
 * the index into the model's SelectedIndex and moves the highlight. Confirm calls Buy on the same
 * model, so the model picked by the latest Show owns the whole purchase.
 */
namespace Ixvirex.UI.Lobby
{
    using System;
    using UnityEngine;
    using EnhancedUI.EnhancedScroller;
    using Store;
	using Store.Purchase;
	
    /// <summary>
    /// 商店道具兌換Modal
    /// </summary>
    public class PurchaseItemModal : FullScreenDialog
    {
        [SerializeField]
        private UnityEngine.UI.Text m_ItemTitle = default;
        [SerializeField]
        private UnityEngine.UI.Text m_ItemTip = default;
        [SerializeField]
        private UnityEngine.UI.Text m_BuyTitle = default;
        [SerializeField]
        private WeaponDetail m_WeaponDetail = default;
        [SerializeField]
        private PurchaseItemCellView[] m_Cells = new PurchaseItemCellView[0];

        private StoreItemViewModel mStoreItemModel;
        private FragmentViewModel mFragmentModel;

        /// <summary>
        /// Set on each Show. It becomes null when the type is unknown. Event_SelectCell and
        /// ConfirmButton_OnClick both use it.
        /// </summary>
        private IPurchaseViewModel mCurrentModel;

        protected override void Awake()
        {
            base.Awake();

            this.mStoreItemModel = new StoreItemViewModel();
            this.mFragmentModel = new FragmentViewModel();

            for (int i = 0; i < this.m_Cells.Length; i++)
            {
                this.m_Cells[i].Event_SelectCell += this.Event_SelectCell;
                // Each cell loads its icon through this dialog's component.
                this.m_Cells[i].InitIconLoader(this);
            }

            this.m_BuyTitle.text = Localization.Get("介面文字/購買");
        }

        protected override void OnDestroy()
        {
            for (int i = 0; i < this.m_Cells.Length; i++)
            {
                this.m_Cells[i].Event_SelectCell -= this.Event_SelectCell;
            }

            this.mStoreItemModel.Destroy();
            this.mFragmentModel.Destroy();

            base.OnDestroy();
        }

        public override void Show(params object[] args)
        {
            base.Show();

            // args[0] must be a PurchaseItemType, or this cast throws before anything is shown.
            var itemType = (PurchaseItemType)args[0];
            this.mCurrentModel = this.GetModel(itemType);
            if (this.mCurrentModel == null)
            {
                DebugHelper.LogErrorFormat("不存在的ItemType:{0}", itemType);
                this.Hide();
                return;
            }

            // The weapon panel is hidden first. It is shown again only for Fragments whose
            // Data_Item in args[1] has IGrocery.Type 2, and IGrocery.Value is passed as the weapon
            // ID.
            this.m_WeaponDetail.Hide();
            if (itemType == PurchaseItemType.Fragments)
            {
                var data = (Data_Item)args[1];
                if (data != null && data.IGrocery.Type == 2)
                {
                    this.m_WeaponDetail.Show(data.IGrocery.Value);
                }
            }

            // LoadData must run before CellDatas, SelectedIndex and ItemID are read below.
            this.mCurrentModel.LoadData(args);

            var datas = this.mCurrentModel.CellDatas;
            var cellCount = datas.Count;
            // Cells past the data count are hidden and unselected. For example, 5 cells with 3
            // data entries show cells 0–2 and hide cells 3 and 4.
            for (int i = 0; i < this.m_Cells.Length; i++)
            {
                var cell = this.m_Cells[i];
                if (i < cellCount)
                {
                    cell.Show(datas[i], i);
                    cell.SetSelected(i == this.mCurrentModel.SelectedIndex);
                }
                else
                {
                    cell.Hide();
                    cell.SetSelected(false);
                }
            }
            
            this.m_ItemTitle.text = Localization.Utility.GetItemName(this.mCurrentModel.ItemID);
            this.m_ItemTip.text = Localization.Utility.GetItemInfo(this.mCurrentModel.ItemID);

            this.m_Canvas.enabled = true;
            GD_Extension.SetActiveWithAlpha(this.m_CanvasGroup, true);
        }

        public override void Hide()
        {
            base.Hide();
        }

        protected override void ConfirmButton_OnClick()
        {
            base.ConfirmButton_OnClick();
            // Buy uses whatever SelectedIndex the model holds, whether it came from LoadData or
            // from a cell click.
            this.mCurrentModel.Buy();
        }

        private IPurchaseViewModel GetModel(PurchaseItemType _type)
        {
            switch (_type)
            {
                case PurchaseItemType.StoreItems:
                {
                    return this.mStoreItemModel;
                }
                case PurchaseItemType.Fragments:
                {
                    return this.mFragmentModel;
                }
            }

            // Any type not listed returns null, and Show then logs the type and hides the dialog.
            return null;
        }

        private void Event_SelectCell(int _index)
        {
            // The index is stored on the model first so that a later Buy acts on the cell that was
            // clicked.
            this.mCurrentModel.SelectedIndex = _index;
            for(int i = 0; i < this.m_Cells.Length; i++)
            {
                this.m_Cells[i].SetSelected(_index == i);
            }
        }
    }
}
