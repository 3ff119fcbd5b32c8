/*
 * Drives one button that either opens the store or, while the user holds a VIP card, shows the
 * card's details and a countdown to its expiry. CheckCard reads the card from ClientData at Start
 * and on each Socket_VipCard event. It swaps the button's listener and icon and starts the
 * countdown coroutine through Undead. When the countdown reaches zero, a background vip_card
 * request is sent.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
	public class ValidityPeriodServiceManagement : MonoBehaviour
	{
		[SerializeField]
		private Button m_Button;
		[SerializeField]
		private Text m_RemainTime;
		[SerializeField]
		private Image m_ButtonIcon;

		[SerializeField]
		private Sprite m_BuyImage;
		[SerializeField]
		private Sprite[] m_ItemImage = new Sprite[] { };



		/// <summary>
		/// Holds the running countdown coroutine, or null; each path that starts a new one stops
		/// the old one first.
		/// </summary>
		private Coroutine mTimer;

		private double mUntilTime;

		private string mCardPk = string.Empty;

		private string mPID = string.Empty;

		private int index;

		/// <summary>
		/// Counts countdown starts over the object's lifetime. With the check in StartCountDown, at
		/// most 11 countdowns start, and after that StartCountDown only stops the timer.
		/// </summary>
		private int mCheckCounter;

		private void Awake()
		{
            m_Button.onClick.RemoveListener(Event_ShowDetail);
            m_Button.onClick.AddListener(Event_GoToStore);
			m_ButtonIcon.sprite = m_BuyImage;
			m_RemainTime.enabled = false;
			if (mTimer != null)
			{
                Undead.StopCo(mTimer);
				mTimer = null;
			}
			ClientData.Instance.Socket_VipCard += Socket_VipCard;
		}

		private void Start()
		{
			CheckCard();
		}

		private void OnDestroy()
		{
			m_Button.onClick.RemoveAllListeners();
			if (mTimer != null)
			{
                Undead.StopCo(mTimer);
				mTimer = null;
			}
			ClientData.Instance.Socket_VipCard -= Socket_VipCard;
		}

		public void StartCountDown()
		{
			if (mTimer != null)
			{
                Undead.StopCo(mTimer);
				mTimer = null;
			}

			if (mCheckCounter > 10)
			{
				return;
			}

			mCheckCounter++;

			mTimer = Undead.StartCo(Timer());
		}

		private IEnumerator Timer()
		{
			string i18nFormat = Localization.Get("直購/介面訊息02", "服務截止{0}日:{1:00}時:{2:00}分");

			m_RemainTime.enabled = true;

			while (true)
			{
				// For example, 1 day 2 h 3 min 30 s left shows days 1, hours 02 and minutes 03.
				// Seconds are dropped, and the text is refreshed once a second.
				TimeSpan remain = Utility.GetDateTime(mUntilTime) - Utility.GetDateTime(ClientData.Instance.NowUnixTime); ;

				if (remain.TotalSeconds > 0)
				{
					m_RemainTime.text = string.Format(i18nFormat, remain.Days, remain.Hours, remain.Minutes);
				}
				else
				{
					m_RemainTime.text = string.Format(i18nFormat, 0, 0, 0);
					break;
				}
				yield return new WaitForSeconds(1);
			}

			// After showing zeros, the coroutine waits half a second and then asks for the card
			// state again in the background.
			yield return new WaitForSeconds(0.5f);

            var cmd = "vip_card";
            SocketRequestFactory.Create(SocketReqMode.Background, cmd).Send();
		}

		public void Event_GoToStore()
		{
			Lobby.Instance.SwitchPage(LobbyPage.Store, StoreCategory.CashItem);
		}

		public void Event_ShowDetail()
		{
			LobbyModal.Instance.DirectPurchaseModal.Show(mCardPk);
		}

		private void Socket_VipCard(SVipCard _data)
		{
			CheckCard();
		}

		private void CheckCard()
		{
			if (ClientData.Instance.UserData.HasVipCard)
			{
				mUntilTime = ClientData.Instance.UserData.vipcard.until_time;
				mCardPk = ClientData.Instance.UserData.vipcard.card;
				mPID = ClientData.Instance.UserData.vipcard.product_id;


				// Maps three card keys to sprite slots in reverse order; any other key keeps the
				// previous index, which starts at 0.
				switch (mCardPk)
				{
                case "110002":
                    index = 2;
                    break;
                case "110003":
					index = 1;
					break;
                case "110004":
					index = 0;
					break;
				}

                // Both listeners are removed before one is added, so repeated checks do not stack
                // handlers on the button.
                m_Button.onClick.RemoveListener(Event_GoToStore);
                m_Button.onClick.RemoveListener(Event_ShowDetail);
                m_Button.onClick.AddListener(Event_ShowDetail);
				m_ButtonIcon.sprite = m_ItemImage[index];
				StartCountDown();
			}
			else
			{
                m_Button.onClick.RemoveListener(Event_ShowDetail);
                m_Button.onClick.RemoveListener(Event_GoToStore);
                m_Button.onClick.AddListener(Event_GoToStore);
                m_ButtonIcon.sprite = m_BuyImage;
				m_RemainTime.enabled = false;
				if (mTimer != null)
				{
                    Undead.StopCo(mTimer);
					mTimer = null;
				}
			}
		}
	}
}
