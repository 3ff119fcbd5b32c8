/*
 * Sets up the lobby for one tutorial step while this object is enabled. OnEnable shows pages and
 * elements, unlocks the chosen main-menu buttons, shows icons, makes listed buttons interactable,
 * hides other elements and makes some buttons non-interactable. Each unlocked or activated target
 * also goes on the teaching input module's allow list and into mAllowedList. OnDisable removes
 * exactly those allow-list entries but leaves the visibility and interactable changes in place.
 * AddAllowedList lets other code add targets that get the same cleanup.
 */
using Ixvirex.Tutorials.Lobby;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Ixvirex.Tutorials
{
	public class LobbyPageSettings : MonoBehaviour
	{
		[SerializeField]
		private GameObject[] m_ShowPages = new GameObject[0];
		[SerializeField]
		private GameObject[] m_ShowElements = new GameObject[0];

		[SerializeField]
		private MenuButtonControl[] m_ActivatedMainMenuButtons = new MenuButtonControl[0];
		[Tooltip("因應特殊需求:按鈕鎖定,但icon需清楚標示")]
		[SerializeField]
		private MenuButtonControl[] m_ActivatedMainMenuIcons = new MenuButtonControl[0];
		[SerializeField]
		private Button[] m_ActivatedButtons = new Button[0];
		[SerializeField]
		private GameObject[] m_HideElements = new GameObject[0];

		[Tooltip("需改變顯示狀態的按鈕")]
		[SerializeField]
		private Button[] m_DeactiveButtons = new Button[0];

		/// <summary>
		/// Records every object this component has allowed so that OnDisable can remove them. A
		/// target added twice is recorded twice and removed twice.
		/// </summary>
		private List<GameObject> mAllowedList = new List<GameObject>();

		private ITeachInputModule mCurrentInputModule;

		/// <summary>
		/// Fetches the current input module on first use and caches it. If the module is not an
		/// ITeachInputModule, the cast yields null, so the lookup is repeated on the next access.
		/// </summary>
		private ITeachInputModule CurrentInputModule
		{
			get
			{
				if (mCurrentInputModule == null)
				{
					mCurrentInputModule = EventSystem.current.currentInputModule as ITeachInputModule;
				}

				return mCurrentInputModule;
			}
		}

		private void OnEnable()
		{
			for (int i = 0; i < m_ShowPages.Length; i++)
			{
				m_ShowPages[i].SetActive(true);
			}

			for (int i = 0; i < m_ShowElements.Length; i++)
			{
				m_ShowElements[i].SetActive(true);
			}

			for (int i = 0; i < m_ActivatedMainMenuButtons.Length; i++)
			{
				MenuButtonControl button = m_ActivatedMainMenuButtons[i];
				button.Unlock();
				CurrentInputModule.AddAllowList(button.ButtonTarget);
				mAllowedList.Add(button.ButtonTarget);
			}

			for (int i = 0; i < m_ActivatedMainMenuIcons.Length; i++)
			{
				m_ActivatedMainMenuIcons[i].ShowIcon();
			}

			for (int i = 0; i < m_ActivatedButtons.Length; i++)
			{
				Button button = m_ActivatedButtons[i];
				button.interactable = true;
				CurrentInputModule.AddAllowList(button.gameObject);
				mAllowedList.Add(button.gameObject);
			}

			for (int i = 0; i < m_HideElements.Length; i++)
			{
				m_HideElements[i].SetActive(false);
			}

			for (int i = 0; i < m_DeactiveButtons.Length; i++)
			{
				m_DeactiveButtons[i].interactable = false;
			}
		}

		private void OnDisable()
		{
			for (int i = 0; i < mAllowedList.Count; i++)
			{
				CurrentInputModule.RemoveAllowList(mAllowedList[i]);
			}
			
			mAllowedList.Clear();
		}

		public void AddAllowedList(GameObject _obj)
		{
			CurrentInputModule.AddAllowList(_obj);
			mAllowedList.Add(_obj);
		}
	}
}
