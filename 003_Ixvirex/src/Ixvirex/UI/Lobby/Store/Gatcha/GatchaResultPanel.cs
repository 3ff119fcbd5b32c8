/*
 * Shows gacha draw results and serves as both the single-draw and ten-draw dialog. Show unpacks
 * the item id list, the slot and a buy-more callback from args. A single item fills the large
 * icon; any other count fills the icon grid found under m_ItemListRoot. Both paths store the
 * callback as the only Event_BuyMore handler and show the slot's price and currency. The buy-more
 * button invokes that callback, then hides the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Ixvirex.UI.Lobby.Store.Gatcha
{
    using Localization = Ixvirex.Localization;

    public class GatchaResultPanel : FullScreenDialog
    {
        [SerializeField] private RawImage m_ItemIconImage = null;
        [SerializeField] private Button m_BuyMoreButton = null;
        [SerializeField] private Texts m_Texts = new Texts();

        [Serializable]
        private class Texts
        {
            public Text title = null;
            public Text name = null;
            public Text confirm = null;
            public Text buyMore = null;
            public Text buyPrice = null;
        }

        [SerializeField]
        private Image m_BuyCurrency = null;

        [SerializeField]
        private GameObject m_ItemListRoot = null;

        private GachaData.GatchaSlot mSlot;

        public Action Event_BuyMore;

        private List<RawImage> mItemImageLists = new List<RawImage>();
        private List<StoreItemTip> mItemTipButtons = new List<StoreItemTip>();

        private IconLoader mIconLoader;
        private IconLoader[] mIconLoaderList;

        protected override void Awake()
        {
            base.Awake();
            
            m_BuyMoreButton.onClick.AddListener(BuyMoreButton_OnClick);
            m_Texts.confirm.text = Localization.Get("介面文字/確認");
            if (m_ItemListRoot != null)
            {
                // Images and tip buttons are collected in hierarchy order; the ten-draw path pairs
                // them by the same index, so both lists must line up.
                mItemImageLists = m_ItemListRoot.GetComponentsInChildren<RawImage>().ToList();
                mItemTipButtons = m_ItemListRoot.GetComponentsInChildren<StoreItemTip>().ToList();
                // One loader is created per grid image, matched by index.
                mIconLoaderList = new IconLoader[mItemImageLists.Count];
                for(int i = 0; i < mIconLoaderList.Length; ++i)
                {
                    mIconLoaderList[i] = new IconLoader(mItemImageLists[i], this, IconLoadPreAction.Default);
                }
            }
            if (m_ItemIconImage != null)
            {
                mIconLoader = new IconLoader(m_ItemIconImage, this, IconLoadPreAction.Default);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_BuyMoreButton.onClick.RemoveListener(BuyMoreButton_OnClick);
        }

        public override void Show(params object[] args)
        {
            try
            {
                // args must be (item list, slot, callback) in that order; a wrong type or short
                // array throws, is logged, and nothing is shown.
                List<string> _itemLists = (List<string>)args[0];
                GachaData.GatchaSlot _slot = (GachaData.GatchaSlot)args[1];
                Action _buyMore = (Action)args[2];
                // Exactly one item uses the single layout; zero or several items go to the grid.
                switch (_itemLists.Count)
                {
                    case 1:
                        ShowOneDrawResult(_itemLists[0], _slot, _buyMore);
                        break;
                    default:
                        ShowTenDrawResult(_itemLists, _slot, _buyMore);
                        break;
                }
            }
            catch (Exception _ex)
            {
                DebugHelper.LogException(_ex);
            }
        }

        private void ShowOneDrawResult(string _itemId, GachaData.GatchaSlot _slot, Action _buyMore)
        {
            // A missing id, missing large icon, or missing slot returns without showing the
            // dialog.
            if (string.IsNullOrEmpty(_itemId) || m_ItemIconImage == null || _slot == null) return;
            Data_Item item = null;
            if (Data.Item.TryGet(_itemId, out item) && item != null)
            {
                base.Show();
                mSlot = _slot;
                // Cleared before adding, so only the latest draw's callback runs.
                Event_BuyMore = null;
                Event_BuyMore += _buyMore;
                m_Texts.buyMore.text = Localization.Get("介面文字/再買一個");
                Init(_slot);
                m_Texts.name.text = Localization.Utility.GetItemName(item);
                var icoPath = string.Format("pic/item/{0}", item.ICON圖號);
                mIconLoader.Load(icoPath, string.Empty);
            }
            else
            {
                // An id not found in item data shows an error hint instead of the dialog.
                var _title = Localization.Get("errorTitle/無此道具");
                var _msg = Localization.Get("errorMsg/無此道具");
                HintPanel.Show(_title, _msg, HintPanel.ButtonType.確認);
            }
        }

        private void ShowTenDrawResult(List<string> _items, GachaData.GatchaSlot _slot, Action _buyMore)
        {
            if (mItemImageLists == null || mItemImageLists.Count == 0 || _slot == null) return;
            base.Show();
            mSlot = _slot;
            Event_BuyMore = null;
            Event_BuyMore += _buyMore;
            m_Texts.buyMore.text = Localization.Get("介面文字/再買十個");
            Init(_slot);
            // Stops at the number of grid images, so extra items are dropped. Grid cells past the
            // item count are not touched here.
            for (var i = 0; i < _items.Count; ++i)
            {
                if (i >= mItemImageLists.Count) break;
                Data_Item item = null;
                if (Data.Item.TryGet(_items[i], out item) && item != null)
                {
                    mItemTipButtons[i].ItemID = _items[i];
                    mItemTipButtons[i].enabled = true;
                    var icoPath = string.Format("pic/item/{0}", item.ICON圖號);
                    mIconLoaderList[i].Load(icoPath, string.Empty);
                }
                else
                {
                    // An unknown id disables the tip and makes that image fully transparent.
                    mItemTipButtons[i].enabled = false;
                    mItemImageLists[i].color = new Color(1, 1, 1, 0);
                }
            }
        }

        private void Init(GachaData.GatchaSlot _slot)
        {
            m_Texts.title.text = Localization.Get("轉蛋/一般獎說明");
            m_Texts.buyPrice.text = _slot.Cost.ToString();
            switch (_slot.Currency)
            {
                // Diamond gets its own sprite; Gold and any other currency use the coin sprite.
                case Currency.Diamond:
                    m_BuyCurrency.sprite = SpriteSheet.GetSprite("pic_coin_GS");
                    break;
                case Currency.Gold:
                default:
                    m_BuyCurrency.sprite = SpriteSheet.GetSprite("pic_coin");
                    break;
            }
        }

        private void BuyMoreButton_OnClick()
        {
            // The callback runs before Hide, so the next draw request is already sent as the
            // dialog closes.
            if (Event_BuyMore != null)
            {
                Event_BuyMore();
            }
            Hide();
        }
    }
}
