/*
 * Invite-code panel with two toggles, one for the main page and one for a help web page. Awake
 * wires the toggles and the model's info event. Show tweens the panel in and requests invite data
 * at most once every five seconds, and the model's reply decides whether the help toggle can be
 * used. A toggle's position in m_MenuToggles is cast straight to CurrentPageType, so index 0 must
 * be the main page and index 1 the help page.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.PreferenceMenu.InviteCode
{
	public class InviteCodeMain : PanelEx
	{
		enum CurrentPageType
		{
			MainPage,
			Help,
		}

		[SerializeField]
		private CanvasGroup m_CanvasGroup;
		[SerializeField]
		private List<MenuToggleStyle1> m_MenuToggles = new List<MenuToggleStyle1>();
		[SerializeField]
		private InviteCodeMainPage m_MainPage;
		[SerializeField]
		private CommonWebViewPage m_WebView;
		[SerializeField]
		private Text m_MainPageButtonTitle;
		[SerializeField]
		private Text m_HelpButtonTitle;
		private CurrentPageType mLastPage;
		private LobbyPageTweener mShowTween;
		private InviteCodeModel mModel;
		private float mLastTriggerTime;

		protected override void Awake()
		{
			mModel = InviteCodeModel.Instance;
			mModel.Event_GetInviteCodeInfo += Event_GetInviteCodeInfo;
			int i = 0;
			int max = m_MenuToggles.Count;
			for (; i < max; i++)
			{
				var unit = m_MenuToggles[i];
				unit.onValueChanged.AddListener(OnToggleValueChanged);
				// The help toggle stays disabled while no help URL is known.
				if (i == 1) unit.interactable = !string.IsNullOrEmpty(mModel.HelpPageURL);
			}
			m_MainPageButtonTitle.text = Localization.Get("設定選單/7");
			m_HelpButtonTitle.text = Localization.Get("介面文字/說明");
			mShowTween = LobbyPageTweener.CreateClassPanelTweener(m_Canvas, m_CanvasGroup, 0.4f)
										 .Init();
			mShowTween.Event_OnTweenEnd += Event_OnPageTweenEnd;
		}

		protected override void OnDestroy()
		{
			mModel.Event_GetInviteCodeInfo -= Event_GetInviteCodeInfo;
			if (mShowTween != null) mShowTween.Event_OnTweenEnd -= Event_OnPageTweenEnd;
			int i = 0;
			int max = m_MenuToggles.Count;
			for (; i < max; i++)
			{
				m_MenuToggles[i].onValueChanged.RemoveListener(OnToggleValueChanged);
			}
			// Drops the shared model so the next Instance access builds a fresh one.
			InviteCodeModel.DestroyInstance();
		}

		public override void Show(params object[] args)
		{
			mShowTween.Show();
			// 限制觸發發送訊息的週期
			float curTime = Time.time;
			// mLastTriggerTime starts at 0. Showing at 12 s sends a request, showing again at 15 s
			// skips it, and showing at 18 s sends again.
			if (curTime - mLastTriggerTime > 5f)
			{
				mLastTriggerTime = curTime;
				SocketRequestFactory.Create(SocketReqMode.Default, "invite_download")
									.SetContent(Localization.Get("系統訊息/處理中"))
									.Send();
			}
		}

		public override void Hide()
		{
			CloseHelpPage();
			mShowTween.Hide();
		}

		private void OpenMainPage()
		{
			CloseHelpPage();
			m_MainPage.Show();
		}

		private void OpenHelpPage()
		{
			m_MainPage.Hide();
			LobbyEventDispatcher.OnWebViewPage(true);
			m_WebView.Show(mModel.HelpPageURL, false);
		}

		private void CloseHelpPage()
		{
			m_WebView.Hide();
			LobbyEventDispatcher.OnWebViewPage(false);
		}

		private void Event_OnPageTweenEnd()
		{
			// Only the forward (show) tween reopens the help page, which Hide closed, and only
			// when help was the last page chosen.
			if (mShowTween.IsBackwards) return;
			if (mLastPage == CurrentPageType.Help)
			{
				OpenHelpPage();
			}
		}

		private void OnToggleValueChanged(ToggleEx _toggle, bool _isOn)
		{
			// Turn-off events are ignored. A toggle not found in the list yields -1, which matches
			// neither case.
			if (!_isOn) return;
			int index = m_MenuToggles.IndexOf(_toggle as MenuToggleStyle1);
			mLastPage = (CurrentPageType)index;
			switch (mLastPage)
			{
				case CurrentPageType.MainPage: OpenMainPage(); break;
				case CurrentPageType.Help: OpenHelpPage(); break;
			}
		}

		private void Event_GetInviteCodeInfo(bool _result)
		{
			// A failed reply disables the help toggle; a successful one enables it only when the
			// help URL is not empty.
			if (m_MenuToggles.Count > 1) m_MenuToggles[1].interactable = _result ? !string.IsNullOrEmpty(mModel.HelpPageURL) : false;
		}
	}
}
