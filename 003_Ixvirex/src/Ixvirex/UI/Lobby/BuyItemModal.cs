/*
 * Modal for buying a chosen quantity of one grocery item. Show receives the item, a starting
 * count, a cap and an optional flag, loads the item's icon and name, and calls UpdateInfo.
 * UpdateInfo compares the total price against the player's diamonds or gold. The plus and minus
 * buttons move the count within 1 and the cap, and each change runs UpdateInfo again, which sets
 * mEnoughToBuy and the confirm button's text and state. On confirm, an affordable purchase is sent
 * over the socket as a buy_grocery JSON command behind a 15-second loading modal. If funds are
 * short, confirm switches the lobby to a top-up page for that currency instead.
 */
using Ixvirex.UI;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby
{
	public class BuyItemModal : FullScreenDialog
	{
		[Serializable]
		private class BuyAdjust
		{
			public UnityEngine.UI.Button AdjPlus;
			public EventTrigger PlusButtonEvent;
			public UnityEngine.UI.Button AdjMinus;
			public EventTrigger MinusButtonEvent;
			public UnityEngine.UI.Text BuyCount;
		}

		[Serializable]
		internal class BuyItemData
		{
			public string item_id;

			public int amount;

			public int money_type;

			public int price;
		}

		[SerializeField]
		private RawImage m_ItemImage;

		[SerializeField]
		private UnityEngine.UI.Text m_ItemNameText;

		[SerializeField]
		private UnityEngine.UI.Text m_ButtonText;

		[SerializeField]
		private BuyAdjust m_BuyAdj;

		[SerializeField]
		private UnityEngine.UI.Text m_PriceText;

		[SerializeField]
		private UnityEngine.UI.Text m_PriceValue;

		[SerializeField]
		private Image m_CurrencyImage;

		private IconLoader mIconLoader;

		private Data_Item mBuyItem;

		/// <summary>
		/// Request body reused across purchases: SetCurrencyIcon fills money_type on each Show, and
		/// ConfirmButton_OnClick fills the other fields just before sending.
		/// </summary>
		private BuyItemData mBuyData = new BuyItemData();

		/// <summary>
		/// Press-and-hold state: mPlusCount counts CheckAdjPlusHold calls while the plus button is
		/// held, and it is reset on each press and each release.
		/// </summary>
		private bool mIsPlusDown;

		private int mPlusCount;

		private bool mIsMinusDown;

		private int mMinusCount;

		private int mBuyCount = 1;

		private int mBuyMAX = 9999;

		private bool mEnoughToBuy;

		private string mGoldNotEnough = string.Empty;

		private string mDiamondNotEnough = string.Empty;

		private string mBuyText = string.Empty;

		private string mIapText = string.Empty;

		private string mIapToGoldText = string.Empty;

		/// <summary>
		/// When false, the confirm button is disabled while funds are short. Show resets it to true
		/// unless a fourth argument says otherwise.
		/// </summary>
		private bool mGuideOut = true;

		protected override void Awake()
		{
			base.Awake();
			m_PriceText.text = Localization.Get("介面文字/購買總價", "購買總價") + "：";
			mGoldNotEnough = Localization.Get("系統訊息/金幣不足");
			mDiamondNotEnough = Localization.Get("系統訊息/鑽石不足");
			mBuyText = Localization.Get("介面文字/購買");
			mIapText = Localization.Get("標題/儲值");
			mIapToGoldText = Localization.Get("購買金幣/介面訊息01");
			mIconLoader = new IconLoader(m_ItemImage, this, IconLoadPreAction.Keep);
			m_BuyAdj.AdjPlus.onClick.AddListener(AdjPlus);
			m_BuyAdj.AdjMinus.onClick.AddListener(AdjMinus);
			SetButtonEventTrigger();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			m_BuyAdj.AdjPlus.onClick.RemoveAllListeners();
			m_BuyAdj.AdjMinus.onClick.RemoveAllListeners();
			// Clearing the triggers drops the pointer down and pointer up entries that
			// SetButtonEventTrigger added.
			m_BuyAdj.PlusButtonEvent.triggers.Clear();
			m_BuyAdj.MinusButtonEvent.triggers.Clear();
		}

		public override void Show(params object[] args)
		{
			base.Show(args);
			try
			{
				// Expected args are [0] the Data_Item, [1] the starting count, [2] the maximum
				// count and an optional [3] bool for mGuideOut. A bad cast or a short array is
				// logged by the catch, and the modal stays shown with whatever fields were already
				// assigned.
				mBuyItem = (Data_Item)args[0];
				mBuyCount = (int)args[1];
				mBuyMAX = (int)args[2];
				mGuideOut = true;
				if (args.Length > 3)
				{
					mGuideOut = (bool)args[3];
				}
				string assetPath = $"pic/item/{mBuyItem.ICON圖號}";
				mIconLoader.Load(assetPath);
				m_ItemNameText.text = Localization.Utility.GetItemName(mBuyItem);
				// This also sets money_type in mBuyData, so it runs on every Show before any
				// confirm can send the request.
				SetCurrencyIcon();
				UpdateInfo();
			}
			catch (Exception ex)
			{
				DebugHelper.LogException(ex);
			}
		}

		public override void Hide()
		{
			base.Hide();
			// Clearing the hold flags keeps a press that was still held from carrying over into
			// the next Show.
			mIsPlusDown = false;
			mIsMinusDown = false;
		}

		protected override void ConfirmButton_OnClick()
		{
			base.ConfirmButton_OnClick();
			if (mEnoughToBuy)
			{
				mBuyData.item_id = mBuyItem.Id;
				mBuyData.amount = mBuyCount;
				// price holds the unit price and not the total; the count travels separately in
				// amount.
				mBuyData.price = mBuyItem.IGrocery.BuyPrice1;
				string str = JsonTools.ToJson(mBuyData);
				string text = $"buy_grocery {str}";
				// If no reply arrives within 15 seconds, DefaultTimeoutHandler replaces the
				// loading modal with a retry dialog that resends this same command text.
				LobbyModal.Instance.LoadingModal.Show(Localization.Get("介面文字/處理中"), 15f, new UnityAction(new DefaultTimeoutHandler(text).TimeoutHandler));
				ClientData.Instance.WriteSocket(text);
			}
			else
			{
				// Only Diamond and Gold lead to a page switch; any other currency value makes the
				// click do nothing here.
				switch ((Currency)mBuyItem.IGrocery.BuyCurrency1)
				{
				case Currency.Diamond:
					Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.Iap, 1);
					break;
				case Currency.Gold:
					Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.IapDiamondToGold);
					break;
				}
			}
		}

		private void SetCurrencyIcon()
		{
			switch ((Currency)mBuyItem.IGrocery.BuyCurrency1)
			{
			case Currency.Diamond:
				m_CurrencyImage.sprite = SpriteSheet.GetSprite("pic_coin_GS");
				// In the request, money_type is 0 for diamond and 1 for gold.
				mBuyData.money_type = 0;
				break;
			case Currency.Gold:
				m_CurrencyImage.sprite = SpriteSheet.GetSprite("pic_coin");
				mBuyData.money_type = 1;
				break;
			}
		}

		private void UpdateInfo()
		{
			m_BuyAdj.BuyCount.text = mBuyCount.ToString();
			// Example: a count of 3 at a price of 50 gives 150. Against 120 gold, the price text
			// reads 150 followed by the bracketed not-enough message, shown in red.
			int num = mBuyCount * mBuyItem.IGrocery.BuyPrice1;
			int num2 = 0;
			string arg = string.Empty;
			switch ((Currency)mBuyItem.IGrocery.BuyCurrency1)
			{
			case Currency.Diamond:
				num2 = ClientData.Instance.UserData.Diamond;
				arg = $"({mDiamondNotEnough})";
				// This top-up label survives only in the short-funds branch, because the
				// affordable branch below overwrites it with the buy text.
				m_ButtonText.text = mIapText;
				break;
			case Currency.Gold:
				num2 = ClientData.Instance.UserData.Gold;
				arg = $"({mGoldNotEnough})";
				m_ButtonText.text = mIapToGoldText;
				break;
			}
			if (num2 < num)
			{
				m_PriceValue.text = num + arg;
				m_PriceValue.color = Color.red;
				mEnoughToBuy = false;
				// While funds are short, the button stays clickable only when mGuideOut is true,
				// so the click can lead to a top-up page.
				m_ConfirmButton.interactable = mGuideOut;
			}
			else
			{
				m_ButtonText.text = mBuyText;
				m_PriceValue.text = num.ToString();
				m_PriceValue.color = Color.white;
				mEnoughToBuy = true;
				m_ConfirmButton.interactable = true;
			}
		}

		private void SetButtonEventTrigger()
		{
			// Each button gets pointer down and pointer up entries that drive its hold flag.
			// Pressing one button also clears the other button's flag.
			EventTrigger.Entry entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerDown;
			entry.callback.AddListener(OnPlusPressDown);
			m_BuyAdj.PlusButtonEvent.triggers.Add(entry);
			EventTrigger.Entry entry2 = new EventTrigger.Entry();
			entry2.eventID = EventTriggerType.PointerUp;
			entry2.callback.AddListener(OnPlusPressUp);
			m_BuyAdj.PlusButtonEvent.triggers.Add(entry2);
			EventTrigger.Entry entry3 = new EventTrigger.Entry();
			entry3.eventID = EventTriggerType.PointerDown;
			entry3.callback.AddListener(OnMinusPressDown);
			m_BuyAdj.MinusButtonEvent.triggers.Add(entry3);
			EventTrigger.Entry entry4 = new EventTrigger.Entry();
			entry4.eventID = EventTriggerType.PointerUp;
			entry4.callback.AddListener(OnMinusPressUp);
			m_BuyAdj.MinusButtonEvent.triggers.Add(entry4);
		}

		private void CheckAdjPlusHold()
		{
			if (mIsPlusDown)
			{
				// The counter climbs to 30 and then stays there. Because 30 % 5 is 0, every call
				// after that, while the button is held, adds one to the count.
				if (mPlusCount < 30)
				{
					mPlusCount++;
				}
				else if (mPlusCount % 5 == 0)
				{
					AdjPlus();
				}
			}
		}

		private void CheckAdjMinusHold()
		{
			// Same pattern as CheckAdjPlusHold, except it lowers the count.
			if (mIsMinusDown)
			{
				if (mMinusCount < 30)
				{
					mMinusCount++;
				}
				else if (mMinusCount % 5 == 0)
				{
					AdjMinus();
				}
			}
		}

		private void OnPlusPressDown(BaseEventData _data)
		{
			mIsPlusDown = true;
			mIsMinusDown = false;
			mPlusCount = 0;
		}

		private void OnPlusPressUp(BaseEventData _data)
		{
			mIsPlusDown = false;
			mPlusCount = 0;
		}

		private void OnMinusPressDown(BaseEventData _data)
		{
			mIsMinusDown = true;
			mIsPlusDown = false;
			mMinusCount = 0;
		}

		private void OnMinusPressUp(BaseEventData _data)
		{
			mIsMinusDown = false;
			mMinusCount = 0;
		}

		private void AdjPlus()
		{
			mBuyCount++;
			// The count is clamped to the cap: with a cap of 9999, a press at 9999 leaves it at
			// 9999.
			if (mBuyCount > mBuyMAX)
			{
				mBuyCount = mBuyMAX;
			}
			UpdateInfo();
		}

		private void AdjMinus()
		{
			mBuyCount--;
			// The count never goes below 1, so the minus button has no effect at 1.
			if (mBuyCount < 1)
			{
				mBuyCount = 1;
			}
			UpdateInfo();
		}
	}
}
