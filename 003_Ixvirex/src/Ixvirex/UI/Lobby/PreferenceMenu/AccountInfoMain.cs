/*
 * Panel that is shown and hidden by switching its canvas, alpha and raycast blocking together. The
 * serialized account, password, email, gender and birth date fields and the two buttons are not
 * touched by this code. Awake hides the panel, so it stays invisible until Show is called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.PreferenceMenu
{
	public class AccountInfoMain : PanelEx
	{
		[SerializeField]
		private CanvasGroup m_CanvasGroup;

		[SerializeField]
		private InputField m_accountField;

		[SerializeField]
		private InputField m_passwordField;

		[SerializeField]
		private InputField m_confirmPwdField;

		[SerializeField]
		private InputField m_emailField;

		[SerializeField]
		private ToggleEx m_maleToggle;

		[SerializeField]
		private ToggleEx m_femaleToggle;

		[SerializeField]
		private InputField m_yearField;

		[SerializeField]
		private InputField m_monthField;

		[SerializeField]
		private InputField m_dayField;

		[SerializeField]
		private Button m_contractButton;

		[SerializeField]
		private Button m_registerButton;

		protected override void Awake()
		{
			base.Awake();
			Hide();
		}

		public override void Show(params object[] args)
		{
			m_Canvas.enabled = true;
			m_CanvasGroup.alpha = 1f;
			m_CanvasGroup.blocksRaycasts = true;
		}

		public override void Hide()
		{
			m_Canvas.enabled = false;
			m_CanvasGroup.alpha = 0f;
			m_CanvasGroup.blocksRaycasts = false;
		}
	}
}
