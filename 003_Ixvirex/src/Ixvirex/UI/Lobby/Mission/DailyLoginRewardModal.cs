/*
 * Pops up a claimed check-in reward, taking an AttendanceData as the first Show argument. Show
 * fills the icon, reward name, tip and description by reward type and registers the back handler
 * with GlobalBack. The confirm button, the back button and the global back all end in Hide, which
 * turns the canvas off, removes the back handler and raises Event_Confirm.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Ixvirex.UI;
namespace Ixvirex.UI.Lobby.Mission
{
	public sealed class DailyLoginRewardModal : PanelEx
	{
		[SerializeField] CanvasGroup m_CanvasGroup;

		[SerializeField] RawImage m_RewardIcon;
		[SerializeField] Text m_HeaderText;

		[SerializeField] Button m_ConfirmButton;
		[SerializeField] Text m_ConfirmButtonText;
		[SerializeField] Button m_BackButton;
		[SerializeField] Text m_RewardTipText;
		[SerializeField] Text m_DescriptionText;

        public Action Event_Confirm;

		AttendanceData mData;
		IIconLoader mIconLoader;
        protected override void Awake()
        {
			base.Awake();
			m_BackButton.onClick.AddListener(OnClickBack);
			m_ConfirmButton.onClick.AddListener(OnClickConfirm);

			m_HeaderText.text = Localization.Get("每日簽到/領取完成");
			m_ConfirmButtonText.text = Localization.Get("任務/介面訊息11");

			// One loader is made per modal and reused on every Show.
			mIconLoader = new IconLoader(m_RewardIcon, this, IconLoadPreAction.Default);
		}
		protected override void OnDestroy()
		{
			base.OnDestroy();
			m_BackButton.onClick.RemoveAllListeners();
			m_ConfirmButton.onClick.RemoveAllListeners();
			GlobalBack.RemoveListener(OnClickBack);
		}
		void OnClickConfirm()
		{
			Hide();
		}
		void OnClickBack()
		{
			Hide();
		}
		public override void Show(params object[] args)
		{
			try
			{
				m_Canvas.enabled = true;
				m_CanvasGroup.alpha = 1;
				m_CanvasGroup.blocksRaycasts = true;
				// A missing or wrongly typed first argument throws here, and the catch below logs
				// it.
				mData = (AttendanceData)args[0];
				string IconPath = string.Empty;
				string strName = string.Empty;
				string strTip = string.Empty;
				
				switch (mData.Type)
				{
					case RewardType.Gold:
						{
							IconPath = string.Format("pic/item/item_002");
						strName = Localization.Get("任務獎勵/03");
						strTip = Localization.Get("任務獎勵tip/03");
					}
					break;
					case RewardType.Diamond:
						{
							IconPath = string.Format("pic/item/item_001");
						strName = Localization.Get("任務獎勵/04");
						strTip = Localization.Get("任務獎勵tip/04");
					}
					break;
					// Gun and Item share one branch: the icon comes from the item's ICON圖號, and
					// the name and info come from Localization.Utility.
					case RewardType.Gun:
					case RewardType.Item:
						{
							IconPath = string.Format("pic/item/" + mData.RewardItem.ICON圖號);
						strName = Localization.Utility.GetItemName(mData.RewardItem);
						strTip = Localization.Utility.GetItemInfo(mData.RewardItem);
					}
					break;
				}
				// The tip format receives the reward name and mData.Amount, in that order.
				m_RewardTipText.text = string.Format(Localization.Get("簽到獲得tip/01"),strName,mData.Amount);
				m_DescriptionText.text = strTip;
				mIconLoader.Load(IconPath, string.Empty);
				GlobalBack.AddListener(OnClickBack);
			}
			catch(Exception e)
			{
				DebugHelper.LogException(e);
			} 
		}
		public override void Hide()
		{
			m_Canvas.enabled = false;
			m_CanvasGroup.alpha = 0;
			m_CanvasGroup.blocksRaycasts = false;
			GlobalBack.RemoveListener(OnClickBack);
			// Event_Confirm runs on every Hide, so closing with the back button raises it just as
			// confirming does.
			if (Event_Confirm != null)
			{
				Event_Confirm();
			}
		}
	}
}
