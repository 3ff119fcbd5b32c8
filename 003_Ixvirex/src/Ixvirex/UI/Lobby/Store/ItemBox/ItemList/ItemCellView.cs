/*
 * Draws one backpack entry as a scroller cell and reports clicks on it to CellClicked subscribers.
 * The owner calls SetIconLoader once after creating the cell, then UpdateData for each bound row;
 * UpdateData stores the row and redraws through RefreshCellView and UpdateCell. UpdateCell looks
 * the backpack key up in ClientData.Instance.Backpack and the item's static entry in Data.Item,
 * hides the whole button when either lookup fails, and otherwise fills background, rank badge,
 * count, icon and selection frame. The row object is the same instance the list holds, so its
 * Selected flag decides which frame is drawn.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Store.ItemBox.ItemList
{
    public class ItemCellView : EnhancedScrollerCellView
    {
        /// <summary>
        /// Groups the inspector-wired widgets of one cell with the row it shows; data and
        /// IconLoader are kept out of serialization and filled at runtime.
        /// </summary>
        [System.Serializable]
        private class ItemView
        {
            public Image backgroundImage;
            public RawImage iconImage;
            public Text nameText;
            public Text amountText;
            public Image selectedImage;
            //是武器等級的圖
            public Image RankImage;
            public Button button;
            [System.NonSerialized]
            public ItemCellData data;
            [System.NonSerialized]
            public IconLoader IconLoader;

            /// <summary>
            /// Returns without loading until SetIconLoader has run; otherwise the asset path is
            /// built from the item's icon number, so icon number 105 requests pic/item/105.
            /// </summary>
            public void LoadIcon(Data_Item itemdata)
            {
                if (IconLoader == null) return;

                string iconAsset = string.Format("pic/item/{0}", itemdata.ICON圖號);
                IconLoader.Load(iconAsset, string.Empty);
            }
        }

        [SerializeField]
        private ItemView m_CellView;

        private IconLoader mLeftIconLoader;

        public event UnityEngine.Events.UnityAction<ItemCellData> CellClicked;

        void Awake()
        {
            // Added once per instance; OnDestroy removes it and also drops every CellClicked
            // handler.
            m_CellView.button.onClick.AddListener(Cell_OnClick);
        }

        void OnDestroy()
        {
            m_CellView.button.onClick.RemoveListener(Cell_OnClick);
            CellClicked = null;
        }

        /// <summary>
        /// Must run before the first UpdateData or LoadIcon skips the icon; each call replaces the
        /// previous loader with one bound to iconImage and _loadMono.
        /// </summary>
        public void SetIconLoader(MonoBehaviour _loadMono)
        {
            // Item Icon
            mLeftIconLoader = new IconLoader(m_CellView.iconImage, _loadMono, IconLoadPreAction.Default);
            m_CellView.IconLoader = mLeftIconLoader;
        }

        private void Cell_OnClick()
        {
            // Passes the bound row itself, so the listener gets the same object it stored in its
            // own list.
            if (CellClicked != null)
                CellClicked(m_CellView.data); 
        }

        public override void RefreshCellView()
        {
            UpdateCell(m_CellView);
        }

        public void UpdateData(ItemCellData data)
        {
            m_CellView.data = data;
            RefreshCellView();
        }

        private void UpdateCell(ItemView view)
        {
            Data_Item itemData = null;
            ItemData myData = null;
            // Both lookups must succeed: a null row, a key missing from the backpack or an item Id
            // missing from Data.Item all end in the hidden-button branch.
            if (view.data != null
                && ClientData.Instance.Backpack.TryGetValue(view.data.BackpackId, out myData)
                && myData != null)
            {
                Data.Item.TryGet(myData.Id, out itemData);
            }

            if (myData == null || itemData == null)
            {
                // Hiding the button also stops clicks on a row whose item is no longer in the
                // backpack.
                view.button.gameObject.SetActive(false);
                return;
            }

            view.button.gameObject.SetActive(true);

            //本身是武器道具類別
            var isWeaponType = itemData.道具類別 == 11;
            // The isWeaponType branch ranks by 品級, other items by 品階類別; that value picks the
            // background sprite.
            var rank = isWeaponType ? itemData.品級 : itemData.品階類別;

            view.nameText.text = string.Empty;
            view.backgroundImage.sprite = Ixvirex.Lobby.GetBGRankSprite(rank);

            //武器的話用武器品級
            if (isWeaponType)
            {
                view.RankImage.gameObject.SetActive(true);
                view.RankImage.sprite = Ixvirex.Lobby.GetWeaponRankSprite(rank);
                // The isWeaponType branch shows no count.
                view.amountText.gameObject.SetActive(false);
            }
            else //不是武器
            {
                //有武器品級才要設定
                if(itemData.品級 > 0)
                {
                    // A non-weapon still gets the weapon rank badge when its 品級 is above zero;
                    // zero or below hides the badge.
                    view.RankImage.gameObject.SetActive(true);
                    view.RankImage.sprite = Ixvirex.Lobby.GetWeaponRankSprite(itemData.品級);
                }
                else //沒有的話就隱藏圖片
                {
                    view.RankImage.gameObject.SetActive(false);
                }

                view.amountText.gameObject.SetActive(true);
                // A count of 3 is shown as x3.
                view.amountText.text = string.Format("x{0}", myData.Count);
            }

            // Icon Image
            view.LoadIcon(itemData);

            // Update Frame
            SetCellFrameSelected(view);
        }

        /// <summary>
        /// view.data is non-null here because UpdateCell returns early otherwise; the list owner
        /// sets the Selected flag this reads.
        /// </summary>
        private void SetCellFrameSelected(ItemView _view)
        {
            if (_view.data.Selected)
            {
                _view.selectedImage.sprite = SpriteSheet.GetSprite("pic_white_on");
                _view.selectedImage.color = Color.white;
                _view.selectedImage.rectTransform.sizeDelta = Ixvirex.Lobby.CELL_SELECTED_SIZE;
            }
            else
            {
                _view.selectedImage.sprite = SpriteSheet.GetSprite("empty");
                _view.selectedImage.color = Ixvirex.Lobby.BORDER_COLOR;
                _view.selectedImage.rectTransform.sizeDelta = Ixvirex.Lobby.CELL_UNSELECTED_SIZE;
            }
        }
    }
}
