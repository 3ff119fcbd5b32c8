/*
 * A full-screen dialog with Facebook and Google Plus buttons. Each button only invokes a public
 * callback, which the code that opens the dialog must assign. The texts are localized in Start.
 * OnDestroy clears both callbacks and all button listeners.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Ixvirex.UI.Lobby.PreferenceMenu
{
    public class SwitchAccModal : FullScreenDialog
    {
        [SerializeField] private Button m_FacebookBtn;
		[SerializeField] private Button m_GooglePlusBtn;

		[SerializeField] private Text m_TitleText;
		[SerializeField] private Text m_DescriptionText;

        /// <summary>
        /// If a callback is left null, the matching button click does nothing.
        /// </summary>
        public System.Action Event_SwitchFacebook;
		public System.Action Event_SwitchGooglePlus;

		protected override void Start()
		{
			base.Start();

			m_TitleText.text = Localization.Get("帳號設定/切換帳號");
			m_DescriptionText.text = Localization.Get("帳號設定/切換說明");

			m_FacebookBtn.onClick.AddListener(SwitchToFaceBook);
			m_GooglePlusBtn.onClick.AddListener(SwitchToGooglePlus);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Dropping the callbacks releases any objects that were captured by the caller's
			// delegates.
			Event_SwitchFacebook = null;
			Event_SwitchGooglePlus = null;
			m_FacebookBtn.onClick.RemoveAllListeners();
			m_GooglePlusBtn.onClick.RemoveAllListeners();
		}

        private void SwitchToFaceBook ()
        {
            if (Event_SwitchFacebook != null)
            {
                Event_SwitchFacebook();
            }
        }

		private void SwitchToGooglePlus ()
		{
			if (Event_SwitchGooglePlus != null)
			{
				Event_SwitchGooglePlus();
			}
		}
    }
}
