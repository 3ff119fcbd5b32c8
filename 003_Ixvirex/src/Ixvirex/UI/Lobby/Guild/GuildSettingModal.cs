/*
 * Reuses the guild-creation form as a settings dialog. Start relabels the confirm button as save,
 * locks the name field, and wires save and close. It also subscribes to the icon editor's save
 * event so RebuildImage runs after an icon change. Show enables the canvas, turns both option
 * switches on and registers the close handler with GlobalBack; Hide reverses those steps. Saving
 * reads the introduction field into mIntroduction and logs it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Guild
{
    public class GuildSettingModal : GuildCreatePanel
    {
        [SerializeField]
        private Button m_ClossButton;


        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            m_ConfirmButtonText.text = "保存";
            // The guild name is shown but cannot be edited in settings mode.
            m_GuildNameInputField.interactable = false;
            m_ConfirmButton.onClick.AddListener(SaveButton_OnClick);
            m_ClossButton.onClick.AddListener(OnCloseClick);
            // After the icon editor saves, RebuildImage runs on this modal.
            LobbyModal.Instance.EditGuildIconPanel.Event_SaveGuildIcon += RebuildImage;

        }

        protected override void OnDestroy()
        {
            m_OpenInviteToggle.Destroy();
            m_OpenInviteToggle.Destroy();
            m_ConfirmButton.onClick.RemoveAllListeners();
        }



        private void OnCloseClick()
        {
            // Any exception from Hide is discarded, so a back press or close click never
            // propagates it.
            try
            {
                Hide();
            }
            catch
            {

            }
        }

        public override void Show(params object[] args)
        {
            m_Canvas.enabled = true;
            m_CanvasGroup.SetActiveWithAlpha(true);
            // SetValue changes only the visuals and IsOn; it does not run the option callbacks.
            m_OpenInviteToggle.SetValue(true);
            m_OpenJoinToggle.SetValue(true);
            if (args != null)
            {
                var _type = (int)args[0];
            }

            // Paired with the RemoveListener in Hide, so the back action closes this modal only
            // while it is shown.
            GlobalBack.AddListener(OnCloseClick);
        }

        public override void Hide()
        {
            m_Canvas.enabled = false;
            m_CanvasGroup.SetActiveWithAlpha(false);
            GlobalBack.RemoveListener(OnCloseClick);
        }
        public void SaveButton_OnClick()
        {
            
            // Only the introduction is read; the name field is locked in Start.
            mIntroduction = m_IntroductionInputField.text;
            Debug.LogWarningFormat("Introduction= {0} ", mIntroduction);


        }
        private void OnValueChanged_OpenJoin(bool _isOn)
        {
            // Turns the switch state into a 1 or 0 flag: on gives 1, off gives 0.
            mApplyFor = _isOn ? 1 : 0;
            Debug.LogWarning(_isOn + "mApplyFor = " + mApplyFor);
        }

        private void OnValueChanged_OpenInvite(bool _isOn)
        {
            // Same mapping as the join option: on gives 1, off gives 0.
            mMemberInvite = _isOn ? 1 : 0;
            Debug.LogWarning(_isOn + "mMemberInvite = " + mMemberInvite);
        }




    }
}
