/*
 * Runs the role-selection page: it builds one RoleSelectData per open role, feeds them to an
 * EnhancedScroller as fixed 520-unit cells, and routes each cell's buy and chapter clicks to other
 * lobby pages. How Show behaves depends on the page the player left. Coming from the game-mode,
 * main or mission pages, it rebuilds the list and scrolls to the top. Coming from any other page,
 * it keeps the list and jumps back to the last chosen role, which is kept in mSelectedData for
 * that return jump.
 */
using System.Collections.Generic;
using System;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
	public class RoleSelectPanel : PanelEx, IEnhancedScrollerDelegate
	{
		[SerializeField]
		private CanvasGroup m_CanvasGroup;

		[SerializeField]
		private RectTransform m_RectTransform;

		[SerializeField]
		private EnhancedScroller m_EnhancedScroller;

		[SerializeField]
		private ScrollRect m_ScrollRect;

		[SerializeField]
		private RoleCellPanel m_RoleCellPanelPrefab;

		private LobbyPageTweener mShowTweener;

		private bool mNeedReloadData;

		private readonly List<RoleSelectData> mRoleDatas = new List<RoleSelectData>();

		private RoleSelectData mSelectedData;

		protected override void Awake()
		{
			// Enhanced Scroller
			m_EnhancedScroller.Delegate = this;
			mNeedReloadData = false;

			mShowTweener = LobbyPageTweener.CreateClassPanelTweener(m_Canvas, m_CanvasGroup, 0.4f);
			mShowTweener.Init();
		}

		protected override void Start()
		{
			base.Start();

			mShowTweener.Hide();
			// The scroll rect stays off while the page is hidden; Show turns it on and Hide turns
			// it off again.
			m_ScrollRect.enabled = false;
		}

		/// <summary>
		/// 兌換 Button
		/// </summary>
		private void CellBuyButton_OnClick(int index)
		{
			RoleSelectData data = mRoleDatas[index];
			Lobby.Instance.SwitchPage(LobbyPage.MembersSkinSelect, data.Name);
		}

		/// <summary>
		/// 選擇章節 Button
		/// </summary>
		private void CellChapterButton_OnClick(int _dataIndex)
		{
			// Remembered so that coming back to this page can scroll to the same role.
			mSelectedData = mRoleDatas[_dataIndex];

			Lobby.Instance.SwitchPage(LobbyPage.SinglePlayChapter, mSelectedData.Name);

			if (AudioMixerManager.Instance != null)
			{
				AudioMixerManager.Instance.PlaySoundFromBulitInAsset(
					ButtonAudio.GetClipName(ButtonAudio.ClipKey.Btn_01),
					"sound"
				);
			}
		}
		
		//------------------------------
		// public
		//------------------------------

		public override void Show(params object[] args)
		{
			m_ScrollRect.enabled = true;

			switch (Lobby.Instance.previousPage)
			{
				case LobbyPage.GameMode:
				case LobbyPage.Main:
				case LobbyPage.MissionList:
					LoadData();
					// Reloading the scroller is the default; a caller can pass false as the first
					// argument to skip it.
					mNeedReloadData = args.Length > 0 ? (bool)args[0] : true;
					if (mNeedReloadData)
					{
						m_EnhancedScroller.ReloadData();
					}

					// A value of 1 puts the vertical scroll at the top.
					m_ScrollRect.verticalNormalizedPosition = 1;

					mShowTweener.Show();
					break;

				case LobbyPage.SinglePlayChapter:
					mNeedReloadData = false;
					ScrollerJump(GetLastSelectedIndex());

					mShowTweener.Show();
					break;

				default:
					mNeedReloadData = false;
					ScrollerJump(GetLastSelectedIndex());

					mShowTweener.Show();

					break;
			}
		}

		private int GetLastSelectedIndex()
		{
			// Falls back to index 0 when nothing was selected, the list is empty, or the selected
			// name is no longer in the list.
			int _index = 0;
			string selectedRoleName = mSelectedData == null ? string.Empty : mSelectedData.Name;
			if (mRoleDatas.Count > 0 && !string.IsNullOrEmpty(selectedRoleName))
			{
				for (int i = 0; i < mRoleDatas.Count; i++)
				{
					if (string.Equals(mRoleDatas[i].Name, selectedRoleName))
					{
						_index = i;
						break;
					}
				}
			}

			return _index;
		}

		/// <summary>
		/// 檢查是否在捲動清單的渲染範圍，不在的話做置中，在的話留在原位。
		/// </summary>
		/// <param name="_index"></param>
		private void ScrollerJump(int _index)
		{
			// Jumps only when all cells together are taller than the viewport: with 3 roles, 3 ×
			// 520 = 1560 exceeds a 1080 viewport and the list jumps, while 2 roles (1040) fit and
			// stay put.
			if (GetCellViewSize(m_EnhancedScroller, 0) * mRoleDatas.Count > m_EnhancedScroller.ScrollRectSize)
			{
				m_EnhancedScroller.JumpToDataIndex(
					_index, 0, 
					m_EnhancedScroller.snapCellCenterOffset,
					m_EnhancedScroller.snapUseCellSpacing,
					m_EnhancedScroller.snapTweenType,
					m_EnhancedScroller.snapTweenTime
				);
			}
		}

		public override void Hide()
		{
			LobbyPage _newPage = Lobby.Instance.currentPage;
			switch (_newPage)
			{
				case LobbyPage.SinglePlayChapter:
					mShowTweener.Hide();
					break;

				default:
					// Leaving for any page other than the chapter page resets the panel's
					// position; going to the chapter page keeps it for the way back.
					m_RectTransform.anchoredPosition = Vector2.zero;

					mShowTweener.Hide();
					break;
			}

			m_ScrollRect.enabled = false;
		}

		//------------------------------
		// private
		//------------------------------

		private void LoadData()
		{
			// Cleared first so repeated visits do not append duplicate roles.
			mRoleDatas.Clear();

			foreach (KeyValuePair<string, Data_Single_Section_1> _data in Data.Single_section_1.rawData)
			{
				// Roles whose 是否開放 flag is false get no entry; the order of the rest follows the
				// enumeration of rawData.
				if (!_data.Value.是否開放)
				{
					continue;
				}

				CreateDataByChar(_data.Key);
			}
		}

		private void CreateDataByChar(string _name)
		{
			RoleSelectData _char = new RoleSelectData();
			_char.Name = _name;
			_char.Weapon = Localization.GetFormat("角色武器/{0}", _name);
			_char.Story = Localization.GetFormat("角色故事/{0}", _name);
			_char.Owned = IsOwnedRole(_name);

			mRoleDatas.Add(_char);
		}

		/// <summary>
		/// 檢查是不是擁有角色
		/// </summary>
		/// <param name="_role"></param>
		/// <returns></returns>
		private bool IsOwnedRole(string _role)
		{
			// Linear scan by exact name over every role the client holds.
			foreach (RoleData _data in ClientData.Instance.Roles.Values)
			{
				if (_data.Name.Equals(_role))
				{
					return true;
				}
			}

			return false;
		}

		//------------------------------
		// EnhancedScroller Handlers
		//------------------------------

		public int GetNumberOfCells(EnhancedScroller scroller)
		{
			return mRoleDatas.Count;
		}

		public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
		{
			return 520;
		}

		public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
		{
			RoleCellPanel _cellView = GameObject.Instantiate(m_RoleCellPanelPrefab).GetComponent<RoleCellPanel>();
			// Subscriptions are made once per created view; recycled views keep them and only get
			// new data in GetCellView.
			_cellView.onBuyButtonClick += CellBuyButton_OnClick;
			_cellView.onChapterButtonClick += CellChapterButton_OnClick;
			return _cellView;
		}

		public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
		{
			RoleCellPanel _cellView = scroller.GetCellView(m_RoleCellPanelPrefab) as RoleCellPanel;
			RoleSelectData _data = mRoleDatas[dataIndex];
			_cellView.UpdateCell(_data);
			return _cellView;
		}
	}

	public class RoleSelectData
	{
		public string Name;

		public string Weapon;

		public string Story;

		public bool Owned;
	}
}
