/*
 * Shows or hides a guide overlay step whose button raises StepCompleted; the owning guide assigns
 * that callback, and a click with no callback assigned does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tutorials.Lobby.BeginnerGuide
{
	public class BeginnerGuide_Back : MonoBehaviour
	{
		[SerializeField] Button m_Button;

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
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		void OnButton_Click()
		{
			if (StepCompleted != null)
			{
				StepCompleted();
			}
		}
	}
}
