/*
 * Panel hosting a SystemSettingsUI created under m_Root in Awake, faded in and out by a 0.4-second
 * LobbyPageTweener.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.PreferenceMenu
{
	public class GameSettingMain : PanelEx
	{
		[SerializeField]
		private CanvasGroup m_CanvasGroup;
		[SerializeField]
		private Transform m_Root;
		private SystemSettingsUI mSettingsUI;
		private LobbyPageTweener mShowTweener;

		protected override void Awake()
		{
			mSettingsUI = SystemSettingsUI.CreateInstance(m_Root);
			mShowTweener = LobbyPageTweener.CreateClassPanelTweener(m_Canvas, m_CanvasGroup, 0.4f);
			mShowTweener.Init();
		}

		public override void Show(params object[] args)
		{
			// Show runs the tween and then the settings UI; Hide does the same steps in reverse
			// order.
			mShowTweener.Show();
			mSettingsUI.Show(true);
		}

		public override void Hide()
		{
			mSettingsUI.Hide();
			mShowTweener.Hide();
		}
	}
}
