/*
 * Purchase dialog for one store item. Show takes the item's cell data and builds one buy option
 * for each sell entry with a positive amount. It shows that many option cells from m_ItemListRoot
 * and preselects the first. Option cells report clicks through Event_OnSelectCell into
 * UpdateSelectedData. Confirm checks the selected price against the player's balance. If the
 * balance suffices, it sends a mall_buy JSON request with a 15-second loading dialog; if not, it
 * switches to a top-up page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Store
{
	using Localization = Ixvirex.Localization;

	public class StoreBuyPanel : FullScreenDialog
	{
		/// <summary>
		/// 各商品選項的父物件
		/// </summary>
		[SerializeField]
		private GameObject m_ItemListRoot = null;

		[SerializeField]
		private Texts m_Texts = new Texts();

		public Action Event_BuyMore;

		[Serializable]
		private class Texts
		{
			public Text name = null;
			public Text buy = null;
		}

		/// <summary>
		/// Collected once in Awake; Show needs at least as many cells as buy options.
		/// </summary>
		private List<StoreItemBuyCell> mItemLists = new List<StoreItemBuyCell>();
		private List<StoreItemBuyData> mBuyInfoList = new List<StoreItemBuyData>();
		private StoreItemCellViewData mBuyItemData;
		private StoreItemBuyData mNowSelectedData;
		/// <summary>
		/// Reused for every purchase; each field is overwritten before sending.
		/// </summary>
		private StoreBuyDataJson mNowBuyData = new StoreBuyDataJson();

		protected override void Awake()
		{
			base.Awake();
			m_Texts.buy.text = Localization.Get("介面文字/購買");
			mItemLists = m_ItemListRoot.GetComponentsInChildren<StoreItemBuyCell>().ToList();
			for (var i = 0; i < mItemLists.Count; ++i)
			{
				// Cleared before adding, so each cell calls only this panel's handler.
				mItemLists[i].Event_OnSelectCell = null;
				mItemLists[i].Event_OnSelectCell += UpdateSelectedData;
			}
		}

		public override void Show(params object[] args)
		{
			base.Show();
			try
			{
				// Cleared first, so an early return leaves nothing selected.
				mNowSelectedData = default(StoreItemBuyData);
				mBuyItemData = (StoreItemCellViewData)args[0];
				if(mBuyItemData == null)
				{
					return;
				}
				Data_Item itemData = Data.Item[mBuyItemData.ID];
				if(itemData == null)
				{
					return;
				}
				mBuyInfoList.Clear();
				SetupStoreItemBuyData("pic/item/" + itemData.ICON圖號);
				if(mBuyInfoList.Count == 0)
				{
					DebugHelper.LogErrorFormat("未設定購買方案: {0}", mBuyItemData.ID);
					return;
				}
                m_Canvas.enabled = true;
                m_CanvasGroup.SetActiveWithAlpha(true);
                // All cells are hidden and deselected, then the first mBuyInfoList.Count are
                // shown. For example, three options on five cells leave cells 3 and 4 hidden. More
                // options than cells throws, and the catch logs it.
                for (var i = 0; i < mItemLists.Count; ++i)
				{
					mItemLists[i].gameObject.SetActive(false);
                    mItemLists[i].SelectButton.HideSelectImg();
                }
				for (var i = 0; i < mBuyInfoList.Count; ++i)
				{
					mItemLists[i].gameObject.SetActive(true);
					mItemLists[i].SetParam(mBuyInfoList[i]);
				}
                // The first option starts selected, matching mNowSelectedData.
                mItemLists[0].SelectButton.ShowSelectImg();
                mNowSelectedData = mBuyInfoList[0];
				m_Texts.name.text = Localization.Utility.GetItemName(itemData);
            }
			catch (Exception _ex)
			{
				DebugHelper.LogException(_ex);
			}
		}

		private void SetupStoreItemBuyData(string _icon)
		{
			for(int i = 0; i < mBuyItemData.Sellinfos.Length; ++i)
			{
				// Entries with an amount of zero or less are skipped, so an option's index can
				// differ from its sell-entry index.
				if(mBuyItemData.Sellinfos[i].Amount <= 0) continue;
				var _data = new StoreItemBuyData();
				_data.Image = _icon;
				_data.Rank = mBuyItemData.Rank;
                // StoreItemBuyCell shows "-1" as permanent.
                _data.ValidDays = mBuyItemData.Sellinfos[i].Expire.ToString();
				_data.Count = mBuyItemData.Sellinfos[i].Amount.ToString();
				if (!string.IsNullOrEmpty(mBuyItemData.Sellinfos[i].DiscountMessage))
				{
					var _str = Localization.Get("商店/折扣");
					// The localized discount string is a format that takes the discount message.
					_data.TagText = string.Format(_str, mBuyItemData.Sellinfos[i].DiscountMessage);
					_data.TagImg = "off2";
                }
                else
                {
                    _data.TagText = string.Empty;
                    _data.TagImg = string.Empty;
                }
				_data.Currency = mBuyItemData.Sellinfos[i].Currency;
				// The price comes from the field that matches the currency; any other currency
				// gets price 0 and no currency icon.
				switch (mBuyItemData.Sellinfos[i].Currency)
				{
					case Currency.Gold:
                        _data.Price = mBuyItemData.Sellinfos[i].PriceGold;
                        _data.CurrencyImg = "pic_coin";
						break;
					case Currency.Diamond:
                        _data.Price = mBuyItemData.Sellinfos[i].PriceDiamond;
						_data.CurrencyImg = "pic_coin_GS";
						break;
					default:
                        _data.Price = 0;
						_data.CurrencyImg = string.Empty;
						break;
				}
				mBuyInfoList.Add(_data);
			}
		}

		/// <summary>
		/// 購買按鈕
		/// </summary>
		protected override void ConfirmButton_OnClick()
		{
            // No selection (a Show that ended early), or a selection with no count, just closes the
            // dialog and sends nothing.
            if (string.IsNullOrEmpty(mNowSelectedData.Count))
            {
                base.ConfirmButton_OnClick();
                return;
            }
            // When funds are short, the dialog stays open, no request is sent, and
            // CheckBuyMoneyEnough has already switched page.
            if(!CheckBuyMoneyEnough())
            {
                return;
            }
            // The base confirm runs before the request fields are filled and sent.
            base.ConfirmButton_OnClick();
			mNowBuyData.idx = mBuyItemData.MallPK;
            mNowBuyData.money_type = (int)mNowSelectedData.Currency;
            mNowBuyData.price = mNowSelectedData.Price;
			mNowBuyData.item_id = mBuyItemData.ID;
            mNowBuyData.item_num = mNowSelectedData.Count;
            mNowBuyData.item_livetime = mNowSelectedData.ValidDays;
            var _info = JsonTools.ToJson(mNowBuyData);
			var _msg = string.Format("mall_buy {0}", _info);
			// The loading dialog times out after 15 seconds through a handler built from the same
			// message; the socket write follows.
			LobbyModal.Instance.LoadingModal.Show(Localization.Get("介面文字/取得資料"), 15f, new UnityEngine.Events.UnityAction(new DefaultTimeoutHandler(_msg).TimeoutHandler));
			ClientData.Instance.WriteSocket(_msg);
		}

        /// <summary>
        /// 檢查要用來購買這個物品的錢夠不夠
        /// </summary>
        private bool CheckBuyMoneyEnough()
        {
            bool _enough = true;
            // Short on diamonds opens the Iap page with argument 1, and short on gold opens the
            // diamond-to-gold page; other currencies skip the check.
            switch(mNowSelectedData.Currency)
            {
                case Currency.Diamond:
                    _enough = PreCheck.Directly.Diamond(mNowSelectedData.Price);
                    if (!_enough)
                    {
                        Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.Iap, 1);
                    }
                    return _enough;
                case Currency.Gold:
                    _enough = PreCheck.Directly.Gold(mNowSelectedData.Price);
                    if(!_enough)
                    {
                        Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.IapDiamondToGold);
                    }
                    return _enough;
                default:
                    return true;
            }
        }

        private void UpdateSelectedData(StoreItemBuyData _data)
        {
            // All highlights are cleared here, then the clicked cell shows its own in OnSelected,
            // leaving exactly one highlighted.
            mNowSelectedData = _data;
            for(int i = 0; i < mItemLists.Count; ++i)
            {
                mItemLists[i].SelectButton.HideSelectImg();
            }
        }
    }
}
