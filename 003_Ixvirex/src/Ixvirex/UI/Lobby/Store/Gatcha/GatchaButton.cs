/*
 * Shows a gacha slot's price or its free-draw status. SetParam picks a mode: free mode when free
 * draws remain and no cooldown is running, and otherwise normal mode with the cost, which also
 * shows a countdown while a cooldown runs. Update decrements the cooldown each frame, writes it
 * back to the slot and refreshes the countdown text. It also feeds a timer whose interval event is
 * SetFreeMode.
 */
using Ixvirex.UI.Lobby;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Store.Gatcha
{
	public class GatchaButton : MonoBehaviour
	{
		/// <summary>
		/// 2,592,000 seconds is 30 days; SetParam clamps the cooldown to this same value.
		/// </summary>
		private const double CDMAX_TIME = 2592000.0;

		[SerializeField]
		private Text m_Title;

		[SerializeField]
		private Text m_Price;

		[SerializeField]
		private Text m_FreeText;

		[SerializeField]
		private Text m_FreeTimes;

		[SerializeField]
		private Text m_FreeCD;

		[SerializeField]
		private Image m_CurrencyIcon;

		private GachaData.GatchaSlot mNormalSlot;

		private GachaData.GatchaSlot mFreeSlot;

		private double mCDTime;

		private string FreeCDText = string.Empty;

		private SimpleTimer mFreeTimer = new SimpleTimer();

		private void Awake()
		{
			if (m_FreeText != null)
			{
				m_FreeText.text = Localization.Get("轉蛋/免費抽", "今日免費");
			}
			FreeCDText = Localization.Get("轉蛋/免費抽CD", "{0}後免費");
			mFreeTimer.SetIntervalEvent(SetFreeMode);
		}

		private void Update()
		{
			if (m_FreeCD != null && mFreeSlot != null && mCDTime > 0.0)
			{
				mCDTime -= Time.deltaTime;
				if (mCDTime < 0.0)
				{
					mCDTime = 0.0;
				}
				// The countdown is written back as whole seconds into the slot object passed to
				// SetParam.
				mFreeSlot.NowFreeDrawCD = (int)mCDTime;
				m_FreeCD.text = string.Format(FreeCDText, mFreeSlot.NormalizeCDTime());
				// SetParam armed this timer with the starting cooldown as its interval, so
				// SetFreeMode is its interval event.
				mFreeTimer.AddTime(Time.deltaTime);
			}
		}

		public void SetParam(GachaData.GatchaSlot _data, GachaData.GatchaSlot _freeSlot)
		{
			mNormalSlot = _data;
			mFreeSlot = _freeSlot;
			mCDTime = 0.0;
			// Example: 1 free draw left with a cooldown of 0 shows free mode, while a cooldown of
			// 3600 starts a 3600-second countdown in normal mode.
			if (mFreeSlot != null && mFreeSlot.NowFreeDraw > 0 && mFreeSlot.NowFreeDrawCD <= 0)
			{
				mCDTime = 0.0;
				SetFreeMode();
				return;
			}
			if (mFreeSlot != null && mFreeSlot.NowFreeDrawCD > 0)
			{
				mCDTime = mFreeSlot.NowFreeDrawCD;
				mCDTime = Mathf.Clamp((float)mCDTime, 0f, 2.592E+06f);
				mFreeTimer.Initial();
				mFreeTimer.SetIntervalTime((float)mCDTime);
			}
			SetNormalMode();
		}

		public void SetTitleText(string _text)
		{
			m_Title.text = _text;
		}

		public void SetFreeMode()
		{
			// Buttons that lack the free-draw widgets or a free slot ignore this call and keep
			// normal mode.
			if (m_FreeText == null || m_FreeTimes == null || m_FreeCD == null || mFreeSlot == null)
			{
				return;
			}
			m_CurrencyIcon.enabled = false;
			m_Price.enabled = false;
			m_FreeCD.enabled = false;
			m_FreeText.enabled = true;
			m_FreeTimes.enabled = true;
			m_FreeTimes.text = $"{mFreeSlot.NowFreeDraw} / {mFreeSlot.FreeDraw}";
		}

		private void SetNormalMode()
		{
			m_CurrencyIcon.enabled = true;
			m_Price.enabled = true;
			if (m_FreeText != null)
			{
				m_FreeText.enabled = false;
			}
			if (m_FreeTimes != null)
			{
				m_FreeTimes.enabled = false;
			}
			m_Price.text = mNormalSlot.Cost.ToString();
			if (m_FreeCD != null && mFreeSlot != null)
			{
				if (mFreeSlot != null && mFreeSlot.NowFreeDrawCD > 0)
				{
					m_FreeCD.enabled = true;
					m_FreeCD.text = string.Format(FreeCDText, mFreeSlot.NormalizeCDTime());
				}
				else
				{
					m_FreeCD.enabled = false;
				}
			}
			// Diamond uses the pic_coin_GS sprite; every other currency uses pic_coin.
			switch (mNormalSlot.Currency)
			{
			case Currency.Diamond:
				m_CurrencyIcon.sprite = SpriteSheet.GetSprite("pic_coin_GS");
				break;
			default:
				m_CurrencyIcon.sprite = SpriteSheet.GetSprite("pic_coin");
				break;
			}
		}
	}
}
