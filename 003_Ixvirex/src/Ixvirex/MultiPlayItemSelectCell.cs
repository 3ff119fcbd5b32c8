/*
 * Shows one mall item row in a scrolling list. UpdateCell stores a mall ID and refreshes the row.
 * RefreshCellView looks up the mall entry and the backpack count, then shows a buy layout when the
 * player owns none and a take layout when they own some. The item icon is loaded from an asset
 * bundle in a coroutine started through Undead.StartCo. The click listener is added in Awake and
 * removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
    [AddComponentMenu("GunsRush/UI/Lobby/Game/MultiPlay/MultiPlayItemSelectCell")]
    public class MultiPlayItemSelectCell : EnhancedUI.EnhancedScroller.EnhancedScrollerCellView
    {
        [SerializeField]
        private ButtonData mButton;
        [SerializeField]
        private ItemData mItem;

        /// <summary>
        /// Backpack count of the mall entry's item, read again on every refresh.
        /// </summary>
        private int mItemCount = 0;
        /// <summary>
        /// Empty until UpdateCell is called; while it is empty, RefreshCellView leaves the cell as
        /// it is.
        /// </summary>
        private string mMallItemID = string.Empty;

        private void Awake()
        {
            mButton.Btn.onClick.AddListener(OnClick);
        }

        private void OnDestroy()
        {
            mButton.Btn.onClick.RemoveListener(OnClick);
        }

        public override void RefreshCellView()
        {
            if (string.IsNullOrEmpty(mMallItemID))
            {
                return;
            }

            Data_Mall mall = null;
            // When the ID is not in the mall table, nothing is updated and the cell keeps whatever
            // it last showed.
            if (Data.Mall.TryGet(mMallItemID, out mall))
            {
                mItemCount = ClientData.Instance.GetItemCountInBackpack(mall.ItemID);
                mItem.Number.text = string.Format("x{0}", mItemCount);

                // A count of zero chooses the buy layout; any positive count chooses the take
                // layout.
                if (mItemCount == 0)
                {
                    SetBuyButton(mall);
                }
                else
                {
                    SetTakeButton(mall);
                }

                mButton.Btn.gameObject.SetActive(true);

                // The icon appears only after the bundle load finishes, so for a short time the
                // texts can be new while the icon is old.
                Undead.StartCo(LoadIcon(mall.ItemID));
            }
        }

        private void SetBuyButton(Data_Mall _mall)
        {
            // The name gets the bundle quantity appended: a localized name "Ammo" with Count1 3
            // shows "Ammox3".
            mItem.Name.text = string.Format("{0}x{1}", Localization.Get(string.Format("道具名稱/{0}", _mall.ItemID)), _mall.Count1);
            mItem.Context.text = string.Format("{0}", Localization.Get(string.Format("tip/{0}", _mall.ItemID)));

            // A non-empty Diamond1 price takes priority; otherwise Gold1 is shown with the other
            // coin sprite.
            if (!string.IsNullOrEmpty(_mall.Diamond1))
            {
                mButton.Pic.sprite = SpriteSheet.GetSprite("pic_coin_GS");
                mButton.Context.text = string.Format("{0}", _mall.Diamond1);
            }
            else
            {
                mButton.Pic.sprite = SpriteSheet.GetSprite("pic_coin");
                mButton.Context.text = string.Format("{0}", _mall.Gold1);
            }

            // The grey description and red count mark an item the player does not own.
            mItem.Context.color = new Color(0.63f, 0.63f, 0.63f);
            mItem.Number.color = new Color(1.0f, 0.0f, 0.0f);

            mButton.Pic.enabled = true;
        }

        private void SetTakeButton(Data_Mall _mall)
        {
            // The take layout shows the name without a quantity and hides the currency icon.
            mItem.Name.text = Localization.Get(string.Format("道具名稱/{0}", _mall.ItemID));
            mItem.Context.text = string.Format("{0}", Localization.Get(string.Format("tip/{0}", _mall.ItemID)));
            mButton.Context.text = string.Format("攜帶");

            mItem.Context.color = new Color(1.0f, 1.0f, 1.0f);
            mItem.Number.color = new Color(1.0f, 1.0f, 1.0f);

            mButton.Pic.enabled = false;
        }

        private System.Collections.IEnumerator LoadIcon(string _itemID)
        {
            Data_Item item = null;
            // If the item data is missing, the icon is hidden; otherwise it is enabled only after
            // its texture is assigned.
            if (Data.Item.TryGet(_itemID, out item))
            {
                string iconPath = string.Format("pic/item/{0}", item.ICON圖號);
                LoadBundleIconUnit unit = AssetManUtility.LoadIconFromBundle(iconPath);

                yield return unit.Wait();

                mItem.Pic.texture = unit.Texture;
                mItem.Pic.enabled = true;
            }
            else
            {
                mItem.Pic.enabled = false;
            }
        }

        public void UpdateCell(string _itemID)
        {
            mMallItemID = _itemID;
            RefreshCellView();
        }

        private void OnClick()
        {
            // A click only logs the mall ID.
            DebugHelper.LogFormat("OnClick : {0}", mMallItemID);
        }

        [System.Serializable]
        public class ButtonData
        {
            public Button Btn;
            public Text Context;
            public Image Pic;
        }

        [System.Serializable]
        public class ItemData
        {
            public RawImage Pic;
            public Text Number;
            public Text Name;
            public Text Context;
        }
    }
}
