/*
 * Fills a single-play role preview for the tutorial. Start writes the two headings plus three
 * weapon and three story labels from Localization, then starts a coroutine that loads the three
 * role pictures from asset bundles into their RawImages.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tutorials.Lobby
{
	public class RoleSelect : MonoBehaviour
	{
		[SerializeField]
		private Text m_MainTitle;
		[SerializeField]
		private Text m_ButtonTitle;

		[SerializeField]
		private RawImage m_Ace;
		[SerializeField]
		private RawImage m_Duc;
		[SerializeField]
		private RawImage m_Noise;

		/// <summary>
		/// Both arrays need at least three labels in the order ace, duc, noise, because SetData
		/// writes indices 0 to 2 directly.
		/// </summary>
		[SerializeField]
		private Text[] m_Weapons = new Text[0];
		[SerializeField]
		private Text[] m_Stories = new Text[0];

		private void Start()
		{
			SetData();
			// Text is set synchronously before icon loading starts, so the labels are filled even
			// while the bundles are still loading.
			StartCoroutine(Load());
		}

		private void SetData()
		{
			m_MainTitle.text = Localization.Get("介面文字/單人闖關");
			m_ButtonTitle.text = Localization.Get("介面文字/選擇章節");

			m_Weapons[0].text = Localization.Get("角色武器/ace");
			m_Weapons[1].text = Localization.Get("角色武器/duc");
			m_Weapons[2].text = Localization.Get("角色武器/noise");

			m_Stories[0].text = Localization.Get("角色故事/ace");
			m_Stories[1].text = Localization.Get("角色故事/duc");
			m_Stories[2].text = Localization.Get("角色故事/noise");
		}

		private IEnumerator Load()
		{
			yield return AssetManUtility.SetIconFromBundle(m_Ace, "pic/pve/role/pic_stage_ace");
			yield return AssetManUtility.SetIconFromBundle(m_Duc, "pic/pve/role/pic_stage_duc");
			yield return AssetManUtility.SetIconFromBundle(m_Noise, "pic/pve/role/pic_stage_noise");
		}
	}
}
