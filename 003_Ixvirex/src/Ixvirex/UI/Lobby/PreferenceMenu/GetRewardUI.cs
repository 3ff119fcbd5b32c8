/*
 * Shows a list of received items in fixed item slots with a confirm button. Confirming, either by
 * the button or by the global back action, hides the panel and raises Event_OnDone.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.PreferenceMenu
{
	internal class GetRewardUI : MonoBehaviour
	{
		[Serializable]
		private class Texts
		{
			public Text Title;

			public Text Confirm;
		}

		/// <summary>
		/// Because of the empty default handler, OnConfirm can raise the event without a null
		/// check.
		/// </summary>
		public event Action Event_OnDone = delegate
		{
		};

		[SerializeField]
		private CanvasGroup m_Canvas;

		[SerializeField]
		private Texts m_Texts;

		[SerializeField]
		private ItemButton[] m_Items;

		[SerializeField]
		private Button m_ConfirmBtn;

		private void Awake()
		{
			m_ConfirmBtn.onClick.AddListener(OnConfirm);
			m_Texts.Confirm.text = Localization.Get("介面文字/確認");
			m_Texts.Title.text = Localization.Get("系統訊息/領取成功");
		}

		private void OnDestroy()
		{
			m_ConfirmBtn.onClick.RemoveListener(OnConfirm);
		}

		public void Show(SCommonItem[] _items)
		{
			// Slots past the item count are hidden; for example, 2 items in 5 slots shows only
			// slots 0 and 1. Items beyond the slot count are ignored.
			for (int i = 0; i < m_Items.Length; i++)
			{
				bool flag = i < _items.Length;
				ItemButton itemButton = m_Items[i];
				itemButton.gameObject.SetActive(flag);
				if (flag)
				{
					SCommonItem sCommonItem = _items[i];
					itemButton.SetData(sCommonItem.item_id, sCommonItem.item_num);
					itemButton.LoadIcon();
				}
			}
			// Registering with GlobalBack lets the back action confirm too; OnConfirm removes this
			// listener again.
			GlobalBack.AddListener(OnConfirm);
			m_Canvas.SetActiveWithAlpha(true);
		}

		private void OnConfirm()
		{
			GlobalBack.RemoveListener(OnConfirm);
			m_Canvas.SetActiveWithAlpha(false);
			this.Event_OnDone();
		}
	}
}
