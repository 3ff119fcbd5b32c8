/*
 * Shows a fixed weapon-detail page for item "10006" in the lobby tutorial. OnEnable asks
 * WeaponStudio to display that weapon each time the page appears. Start runs once to fill the
 * localized labels, power, level and experience bar from the Data tables, then loads the preview
 * icon in a coroutine.
 */
using Ixvirex.UI.Lobby;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tutorials.Lobby
{
	public class WeaponSelect : MonoBehaviour
	{
		[SerializeField]
		private Text m_PageTitle;
		[SerializeField]
		private Text m_PowerTitle;
		[SerializeField]
		private Text m_LockButtonTitle;
		[SerializeField]
		private Text m_SellButtonTitle;
		[SerializeField]
		private Text m_WeaponUpgradeButtonTitle;
		[SerializeField]
		private Text m_AccessoryUpgradeButtonTitle;
		[SerializeField]
		private Text m_EquipTitle;

		[SerializeField]
		private RawImage m_PreviewIcon;

		[SerializeField]
		private WeaponStudio m_WeaponStudio;

		[SerializeField]
		private Text m_Power;
		[SerializeField]
		private Slider m_ExpBar;
		[SerializeField]
		private Text m_Level;
		/// <summary>
		/// Every label in this array gets the same weapon name, so it may hold any number of
		/// entries, including none.
		/// </summary>
		[SerializeField]
		private Text[] m_WeaponTitles = new Text[0];
		[SerializeField]
		private Text m_Description;

		private void Start()
		{
			SetData();
			StartCoroutine(Load());
		}

		private void OnEnable()
		{
			m_WeaponStudio.Show("10006");
		}

		private void SetData()
		{
			string weaponTitle = Localization.Get("道具名稱/10006");

			for (int i = 0; i < m_WeaponTitles.Length; i++)
			{
				m_WeaponTitles[i].text = weaponTitle;
			}

			m_PageTitle.text = Localization.Get("調整武器/介面訊息2");
			m_Description.text = Localization.Get("tip/10006");
			m_PowerTitle.text = Localization.Get("lobby/共用武器/介面訊息02");
			m_EquipTitle.text = Localization.Get("調整武器/介面訊息4");

			m_LockButtonTitle.text = Localization.Get("調整武器/介面訊息6");
			m_SellButtonTitle.text = Localization.Get("調整武器/介面訊息7");
			m_WeaponUpgradeButtonTitle.text = Localization.Get("調整武器/介面訊息8");
			m_AccessoryUpgradeButtonTitle.text = Localization.Get("調整武器/介面訊息9");

			// m_Power shows the 基礎火力 value of item 10006, and the level is always shown as "1".
			Data_Item info = Data.Item["10006"];
			Data_Weapon_Level levelInfo = Data.Weapon_Level["0"];

			m_Power.text = info.基礎火力.ToString();
			m_Level.text = "1";

			// With level data present, the bar spans 0 to the exp of Levels[1] and is filled with
			// LobbyTutorialMain.CurrentWeaponExp. Without it, min, max and value are all zeroed,
			// so the bar stays empty.
			if (levelInfo != null)
			{
				m_ExpBar.minValue = 0;
				m_ExpBar.maxValue = levelInfo.Levels[1].exp;
				m_ExpBar.value = LobbyTutorialMain.CurrentWeaponExp;
			}
			else
			{
				m_ExpBar.minValue = 0f;
				m_ExpBar.maxValue = 0f;
				m_ExpBar.value = 0f;
			}
		}

		private IEnumerator Load()
		{
			yield return AssetManUtility.SetIconFromBundle(m_PreviewIcon, "pic/item/ace_w002").Wait();
		}
	}
}
