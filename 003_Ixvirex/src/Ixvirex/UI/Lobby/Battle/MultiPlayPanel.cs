/*
 * Lobby panel that lists the game modes and opens the role selection page for the chosen mode.
 * Show takes an optional training flag as its first argument. That flag decides whether time
 * windows apply, whether bonus-time markers show, and is passed to the role page as IsCustomGame.
 * A mode's button is enabled only when ClientData's mode list contains that mode and, outside
 * training, the server time of day falls inside the mode's window. Showing and hiding are animated
 * by a LobbyPageTweener created in Awake.
 */
namespace Ixvirex.UI.Lobby.Battle
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;

	[AddComponentMenu("GunsRush/UI/Lobby/Game/MultiPlay/MultiPlayPanel")]
	public class MultiPlayPanel : PanelEx
	{
		[SerializeField]
		private CanvasGroup m_CanvasGroup;
		[SerializeField]
		private ModeButton m_AssaultButton;
		[SerializeField]
		private ModeButton m_OccupyButton;
		[SerializeField]
		private ModeButton m_DeathMatchButton;
		[SerializeField]
		private ModeButton m_DeadOrAliveButton;
		[SerializeField]
		private ModeButton m_AllianceButton;
		/// <summary>
		/// Bonus-time markers exist only for Assault, Occupy and DeathMatch.
		/// </summary>
		[SerializeField]
		private GameObjects m_BonusTimePoint;
		private LobbyPageTweener mShowTweener;
		/// <summary>
		/// Set on each Show, then read by CheckModeActive and the button handlers.
		/// </summary>
		private bool mIsTraining = false;

		#region function
		protected override void Awake()
		{
			m_AssaultButton.button.onClick.AddListener(AssaultButton_OnClick);
			m_AssaultButton.title.text = Localization.Get("開始遊戲/殲滅");
			m_AssaultButton.description.text = Localization.Get("開始遊戲/殲滅說明");
			m_OccupyButton.button.onClick.AddListener(Occupy_OnClick);
            m_OccupyButton.title.text = Localization.Get("開始遊戲/佔領", "佔領");
            m_OccupyButton.description.text = Localization.Get("開始遊戲/佔領說明", "進行爭奪藍礦的競技");
			m_DeathMatchButton.button.onClick.AddListener(DeathMatchButton_OnClick);
			m_DeathMatchButton.title.text = Localization.Get("開始遊戲/死鬥");
			m_DeathMatchButton.description.text = Localization.Get("開始遊戲/死鬥說明");
			m_DeadOrAliveButton.button.onClick.AddListener(DeadOrAliveButton_OnClick);
			m_DeadOrAliveButton.title.text = Localization.Get("開始遊戲/對決");
			m_DeadOrAliveButton.description.text = Localization.Get("開始遊戲/對決說明");

			m_AllianceButton.button.onClick.AddListener(AllianceButton_OnClick);
			m_AllianceButton.title.text = Localization.Get("開始遊戲/聯盟");
			m_AllianceButton.description.text = Localization.Get("開始遊戲/聯盟說明");

            // The tweener is built once, from the canvas inherited from PanelEx and this panel's
            // canvas group.
            mShowTweener = LobbyPageTweener.CreateClassPanelTweener(m_Canvas, m_CanvasGroup, 0.4f).Init();
		}
		protected override void OnDestroy()
		{
			m_AssaultButton.button.onClick.RemoveListener(AssaultButton_OnClick);
			m_OccupyButton.button.onClick.RemoveListener(Occupy_OnClick);
			m_DeathMatchButton.button.onClick.RemoveListener(DeathMatchButton_OnClick);
			m_DeadOrAliveButton.button.onClick.RemoveListener(DeadOrAliveButton_OnClick);
			m_AllianceButton.button.onClick.RemoveListener(AllianceButton_OnClick);
		}
		public override void Show(params object[] args)
		{
			mShowTweener.Show();
			// When present, the first argument must be a bool; with no arguments the panel opens
			// in normal mode.
			if (args.Length > 0) mIsTraining = (bool)args[0];
			else mIsTraining = false;

			// Mode locks are recomputed on every Show, so time windows are checked against the
			// server time at that moment and not while the panel stays open.
			CheckAllModeActive();

			// Training mode hides all bonus markers instead of checking bonus times.
			if(!mIsTraining)
					ShowBonusTimeNotify();
			else
			{
				m_BonusTimePoint.Assault.SetActive(false);
				m_BonusTimePoint.Occupy.SetActive(false);
				m_BonusTimePoint.DeathMatch.SetActive(false);
			}
		}
		private void CheckAllModeActive()
		{
			List<ModeData> list = ClientData.Instance.ModeDataList;

			// With an empty list the buttons keep the state they had before, so an empty list does
			// not lock every mode.
			if (list.Count == 0)
				return;

			// Every button is locked first, so any mode that has no entry in the list stays
			// locked.
			m_AssaultButton.SetBtnActive(false);
			m_OccupyButton.SetBtnActive(false);
			m_DeadOrAliveButton.SetBtnActive(false);
			m_DeathMatchButton.SetBtnActive(false);
			m_AllianceButton.SetBtnActive(false);

			for (int i = 0; i < list.Count; i++)
			{
				switch (list[i].Mode)
				{
					case GameMode.Assault:
						CheckModeActive(m_AssaultButton,"殲滅", list[i]);
						break;
					case GameMode.Occupy:
						CheckModeActive(m_OccupyButton, "佔領", list[i]);
						break;
					case GameMode.DoA:
						CheckModeActive(m_DeadOrAliveButton, "對決", list[i]);
						break;
					case GameMode.DeathMatch:
						CheckModeActive(m_DeathMatchButton, "死鬥", list[i]);
						break;
					case GameMode.Alliance:
						CheckModeActive(m_AllianceButton, "聯盟", list[i]);
						break;
					// Max has no button and is skipped.
					case GameMode.Max:
						break;
				}
			}
		}
		private void CheckModeActive(ModeButton _btn,string _modeName, ModeData _data)
		{
			// The localization key is built from the Chinese mode name; for example, 殲滅 gives
			// 開始遊戲/殲滅說明, the same key Awake uses for that button.
			string desc = string.Format("開始遊戲/{0}說明", _modeName);
			// Training ignores the time limit and always enables the mode.
			if (mIsTraining)
			{
				_btn.SetBtnActive(true);
				_btn.description.text = Localization.Get(desc);
			}
			else
			{
				if (_data.IsLimited) //mode的時間限制
				{
					// LimitStart and LimitEnd are parsed as time-of-day strings and compared with
					// the time of day taken from ClientData's NowUnixTime. A string that
					// TimeSpan.Parse cannot read throws out of this method.
					TimeSpan start = TimeSpan.Parse(_data.LimitStart);
					TimeSpan end = TimeSpan.Parse(_data.LimitEnd);
					TimeSpan now = Utility.GetDateTime(ClientData.Instance.NowUnixTime).TimeOfDay;

					// Both bounds are exclusive, and a window whose start is later than its end
					// wraps past midnight; e.g. start 20:00, end 02:00 is open overnight.
					if (start <= end ? (now > start && now < end) : (now > start || now < end))
					{
						_btn.SetBtnActive(true);
						_btn.description.text = Localization.Get(desc);
					}
					else
					{
						_btn.SetBtnActive(false);
						// The locked description uses the mode's limit text, falling back to
						// {0}~{1}開放, with the window start and end filled in. If the lookup or the
						// formatting throws, the text keeps whatever descLimit held at that point.
						string descLimit = string.Format("開始遊戲/{0}限制", _modeName);
						try
						{
							descLimit = Localization.Get(descLimit, "{0}~{1}開放");
							descLimit = string.Format(descLimit, _data.LimitStart, _data.LimitEnd);
						}
						catch { }
						_btn.description.text = descLimit;
					}
				}
				else
				{
					_btn.SetBtnActive(true);
					_btn.description.text = Localization.Get(desc);
				}
			}
		}
		public override void Hide()
		{
			mShowTweener.Hide();
		}
		private void AssaultButton_OnClick()
		{
			// Every mode button opens the same role selection page with NeedCreateTeam set to
			// true; only Mode differs between the handlers.
			BattleMemberPanelSetting setting = new BattleMemberPanelSetting()
			{
				Mode = GameMode.Assault,
				NeedCreateTeam = true,
				IsCustomGame = mIsTraining
			};
			Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.GameSelectRole, setting);
		}
		private void Occupy_OnClick()
		{
			BattleMemberPanelSetting setting = new BattleMemberPanelSetting()
			{
				Mode = GameMode.Occupy,
				NeedCreateTeam = true,
				IsCustomGame = mIsTraining
			};
			Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.GameSelectRole, setting);
		}
		private void DeathMatchButton_OnClick()
		{
			BattleMemberPanelSetting setting = new BattleMemberPanelSetting()
			{
				Mode = GameMode.DeathMatch,
				NeedCreateTeam = true,
				IsCustomGame = mIsTraining
			};
			Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.GameSelectRole, setting);
		}
		private void DeadOrAliveButton_OnClick()
		{
			BattleMemberPanelSetting setting = new BattleMemberPanelSetting()
			{
				Mode = GameMode.DoA,
				NeedCreateTeam = true,
				IsCustomGame = mIsTraining
			};
			Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.GameSelectRole, setting);
		}
		private void AllianceButton_OnClick()
		{
			BattleMemberPanelSetting setting = new BattleMemberPanelSetting()
			{
				Mode = GameMode.Alliance,
				NeedCreateTeam = true,
				IsCustomGame = mIsTraining
			};
			Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.GameSelectRole, setting);
		}
		private void ShowBonusTimeNotify()
		{
			List<ModeData> list = ClientData.Instance.ModeDataList;
			for (int i = 0; i < list.Count; i++)
			{
				// Bonus state is checked for every listed mode, but DoA and Alliance have no
				// marker to update. Markers for modes missing from the list keep their previous
				// state.
				bool isOn = ActivityBonus.Instance.CheckBonusTime(list[i]);
				switch (list[i].Mode)
				{
					case GameMode.Assault:
						m_BonusTimePoint.Assault.SetActive(isOn);
						break;
					case GameMode.Occupy:
						m_BonusTimePoint.Occupy.SetActive(isOn);
						break;
					case GameMode.DoA:
						break;
					case GameMode.Alliance:
						break;
					case GameMode.DeathMatch:
						m_BonusTimePoint.DeathMatch.SetActive(isOn);
						break;
				}
			}
		}
		#endregion

		#region class
		[Serializable]
		private class ModeButton
		{
			public Button button;
			public Text title;
			public Text description;
			public Image Lock;

			/// <summary>
			/// The lock image is the inverse of interactable, so a locked mode shows the lock and
			/// cannot be clicked.
			/// </summary>
			public void SetBtnActive(bool _active)
			{
				button.interactable = _active;
				Lock.enabled = !_active;
			}
		}

		[Serializable]
		private class GameObjects
		{
			public GameObject Assault;
			public GameObject Occupy;
			public GameObject DeathMatch;
		}
		#endregion
	}
}
