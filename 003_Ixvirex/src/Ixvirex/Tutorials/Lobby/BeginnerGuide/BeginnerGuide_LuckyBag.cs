/*
 * Guides the player through claiming a free lucky bag. Show subscribes to the store's item-detail
 * event and the mall buy-failure event, fills four fixed icons and titles, and one frame later
 * opens the detail panel for item 85001. Clicking the button sends a mall_buy request for that
 * item at price 0. The step completes when the reward dialog is confirmed or cancelled, or when
 * the buy fails. Complete and OnDestroy both remove the two subscriptions that Show adds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tutorials.Lobby.BeginnerGuide
{
	public class BeginnerGuide_LuckyBag : MonoBehaviour
	{
		[SerializeField] Button m_Button;
		[SerializeField] UI.Lobby.Store.StoreLuckyBagDetailPanel m_LuckyBagDetail;
		[SerializeField] RawImage m_LuckyBagIcon1;
		[SerializeField] RawImage m_LuckyBagIcon2;
		[SerializeField] RawImage m_LuckyBagIcon3;
		[SerializeField] RawImage m_LuckyBagIcon4;
		[SerializeField] Text m_LuckyBagTitle1;
		[SerializeField] Text m_LuckyBagTitle2;
		[SerializeField] Text m_LuckyBagTitle3;
		[SerializeField] Text m_LuckyBagTitle4;
		[SerializeField] Text m_ContentTitle;
		[SerializeField] Text m_ContentDescription;
		[SerializeField] Text m_BuyButtonTitle;

		public Action StepCompleted;

		IconLoader mLuckyBagLoader1;
		IconLoader mLuckyBagLoader2;
		IconLoader mLuckyBagLoader3;
		IconLoader mLuckyBagLoader4;

		/// <summary>
		/// Table row for item 85001, set by SetData and passed to the detail panel by Load.
		/// </summary>
		Data_Item mTable;

		void Awake()
		{
			m_Button.onClick.AddListener(OnButton_Click);
			mLuckyBagLoader1 = new IconLoader(m_LuckyBagIcon1, this, IconLoadPreAction.Default);
			mLuckyBagLoader2 = new IconLoader(m_LuckyBagIcon2, this, IconLoadPreAction.Default);
			mLuckyBagLoader3 = new IconLoader(m_LuckyBagIcon3, this, IconLoadPreAction.Default);
			mLuckyBagLoader4 = new IconLoader(m_LuckyBagIcon4, this, IconLoadPreAction.Default);
		}

		void OnDestroy()
		{
			StoreLuckyBagButton.Event_ShowItem -= Event_ShowItem;
			ClientData.Instance.Event_OnMallBuyFailed -= Event_RefreshMallFailed;
			m_Button.onClick.RemoveListener(OnButton_Click);
		}

		public void Show()
		{
			StoreLuckyBagButton.Event_ShowItem += Event_ShowItem;
			ClientData.Instance.Event_OnMallBuyFailed += Event_RefreshMallFailed;
			gameObject.SetActive(true);
			SetData();
			StartCoroutine(Load());
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		void Complete()
		{
			StoreLuckyBagButton.Event_ShowItem -= Event_ShowItem;
			ClientData.Instance.Event_OnMallBuyFailed -= Event_RefreshMallFailed;
			if (StepCompleted != null)
			{
				StepCompleted();
			}
		}

		void SetData()
		{
			mTable = Data.Item["85001"];
			m_LuckyBagTitle1.text = Localization.Get("道具名稱/85001");
			m_LuckyBagTitle2.text = Localization.Get("道具名稱/85003");
			m_LuckyBagTitle3.text = Localization.Get("道具名稱/85005");
			m_LuckyBagTitle4.text = Localization.Get("道具名稱/85002");
			m_ContentTitle.text = m_LuckyBagTitle1.text;
			m_ContentDescription.text = Localization.Get("tip/85001");
			m_BuyButtonTitle.text = Localization.Get("介面文字/免費寶箱");
			mLuckyBagLoader1.Load("pic/item/item_098", string.Empty);
			mLuckyBagLoader2.Load("pic/item/item_100", string.Empty);
			mLuckyBagLoader3.Load("pic/item/item_100", string.Empty);
			mLuckyBagLoader4.Load("pic/item/item_099", string.Empty);
		}

		IEnumerator Load()
		{
			// Waits one frame after Show has activated the object before opening the detail panel.
			yield return null;
			m_LuckyBagDetail.Show(mTable);
		}

		/// <summary>
		/// Looks for the item in ClientData's mall list under key 7. If the list is missing or
		/// lacks the item, it logs a warning and builds its own MallItemData from a local
		/// dictionary: amount 1, day -1, price list of an empty string and 0, and gold as the
		/// currency of its single sell entry.
		/// </summary>
		MallItemData GetMallItem(string _itemID)
		{
			List<MallItemData> mallItems;
			ClientData.Instance.MallItems.TryGetValue(7, out mallItems);
			if (mallItems != null)
			{
				for (int i = 0; i < mallItems.Count; i++)
				{
					var mallItemData = mallItems[i];
					if (mallItemData.ItemId == _itemID)
					{
						return mallItemData;
					}
				}
			}

			DebugHelper.LogWarningFormat("背包無寶箱{0},自行組合資料", _itemID);
			List<object> priceList = new List<object>();
			priceList.Add(string.Empty);
			priceList.Add(0);
			var localData = new Dictionary<string, object>
			{
				{ "percent_show", string.Empty },
				{ "amount", 1 },
				{ "day", -1 },
				{ "price", priceList }
			};
			List<object> sellList = new List<object>() { localData };
			var jsonData = new Dictionary<string, object>
			{
				{ "tag", string.Empty },
				{ "item_id", _itemID },
				{ "sell", sellList }
			};
			MallItemData data = new MallItemData(7, _itemID, jsonData);
			data.Sells[0].Currency = Currency.Gold;
			return data;
		}

		void OnButton_Click()
		{
			// Both dialog callbacks are overwritten here, so confirming or cancelling the reward
			// dialog ends this step.
			UI.Lobby.RewardItemsModal dlg = LobbyModal.Instance.RewardItemsDialog;
			dlg.Event_Confirm = Callback_CloseRewardDialog;
			dlg.Event_Cancel = Callback_CloseRewardDialog;

			// Only Id and ItemId come from the found MallItemData; the request always sends
			// quantity "1", price 0, money_type -1 and livetime "-1".
			MallItemData item = GetMallItem("85001");
			var sendObj = new UI.Lobby.Store.StoreBuyDataJson
			{
				idx = item.Id,
				item_id = item.ItemId,
				item_num = "1",
				price = 0,
				money_type = -1,
				item_livetime = "-1",
			};
			var send = string.Format("mall_buy {0}", JsonTools.ToJson(sendObj));
			SocketRequestFactory.Create(SocketReqMode.Default, send)
				.SetContent(Localization.Get("系統訊息/處理中"))
				.Send();
		}

		void Callback_CloseRewardDialog()
		{
			Complete();
		}

		void Event_ShowItem(string _itemID)
		{
			LobbyModal.Instance.ItemDetailDialog.Show(_itemID);
		}

		/// <summary>
		/// A failed purchase completes the step the same way a closed reward dialog does.
		/// </summary>
		void Event_RefreshMallFailed()
		{
			Complete();
		}
	}
}
