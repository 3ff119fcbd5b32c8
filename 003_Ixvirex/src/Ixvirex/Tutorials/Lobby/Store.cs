/*
 * Fills the static store page of the lobby tutorial with localized text. On every enable, SetData
 * writes the page title and three title/description pairs; the last pair uses keys from a
 * different key group.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tutorials.Lobby
{
	public class Store : MonoBehaviour
	{
		[SerializeField]
		private Text m_PageTitle;

		[SerializeField]
		private Text m_LuckyBagTitle;
		[SerializeField]
		private Text m_LuckyBagDescription;

		[SerializeField]
		private Text m_ConsumeTitle;
		[SerializeField]
		private Text m_ConsumeDescription;

		[SerializeField]
		private Text m_SellTitle;
		[SerializeField]
		private Text m_SellDescription;

		/// <summary>
		/// There is no Awake or Start, so the text is set only when the object becomes enabled, and
		/// again on each re-enable.
		/// </summary>
		private void OnEnable()
		{
			SetData();
		}

		private void SetData()
		{
			m_PageTitle.text = Localization.Get("標題/商店");

			m_LuckyBagTitle.text = Localization.Get("商店/寶箱");
			m_LuckyBagDescription.text = Localization.Get("商店/寶箱說明");

			m_ConsumeTitle.text = Localization.Get("商店/消耗品");
			m_ConsumeDescription.text = Localization.Get("商店/消耗品說明");

			m_SellTitle.text = Localization.Get("軍械庫/介面訊息01");
			m_SellDescription.text = Localization.Get("軍械庫/介面訊息02");
		}
	}
}
