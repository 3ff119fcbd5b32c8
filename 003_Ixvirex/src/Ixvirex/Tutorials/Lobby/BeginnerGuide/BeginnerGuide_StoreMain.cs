/*
 * Shows the store guide's first step with a localized lucky-bag title and description; clicking
 * the button raises StepCompleted, then hides the step.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tutorials.Lobby.BeginnerGuide
{
	public class BeginnerGuide_StoreMain : MonoBehaviour
	{
		[SerializeField] Button m_Button;
		[SerializeField] Text m_LuckyBagTitle;
		[SerializeField] Text m_LuckyBagDescription;

		public Action StepCompleted;

		void Awake()
		{
			m_Button.onClick.AddListener(OnButton_Click);
		}

		void OnDestroy()
		{
			m_Button.onClick.RemoveListener(OnButton_Click);
		}

		public void Show()
		{
			m_LuckyBagTitle.text = Localization.Get("商店/寶箱");
			m_LuckyBagDescription.text = Localization.Get("商店/寶箱說明");
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// StepCompleted runs before Hide, so the owner opens the next step while this one is still
		/// active.
		/// </summary>
		void OnButton_Click()
		{
			if (StepCompleted != null)
			{
				StepCompleted();
			}

			Hide();
		}
	}
}
