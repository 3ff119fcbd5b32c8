/*
 * A member-management dialog. It lets a manager either raise one member's job value by one or kick
 * the member, then sends the matching guild command. Show takes a GuildMemberData as its first
 * argument, remembers its Fuid and Job, and resets the toggles so nothing is chosen. Picking a
 * toggle records the choice in mChooseAction and shows that option's border. Confirm sends the
 * command for the recorded choice, if there is one, and hides the dialog in either case.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Guild
{
    public class EditGuildJobPanel : PanelEx
    {
        [SerializeField]
        private ToggleExGroup m_ToggleGroup;

        [SerializeField]
        private ToggleEx m_JobButton;

        [SerializeField]
        private ToggleEx m_KickButton;

        [SerializeField]
        private Text m_JobButtonText;

        [SerializeField]
        private Text m_KickButtonText;

        [SerializeField]
        private Image m_JobBorder;

        [SerializeField]
        private Image m_KickBorder;

        [SerializeField]
        private Text m_TitleText;

        [SerializeField]
        private Button m_ConfirmButton;

        [SerializeField]
        private Text m_ConfirmButtonText;

        [SerializeField]
        private Button m_CloseButton;

        /// <summary>
        /// Stored in mChooseAction as plain ints. There, -1 means that no choice has been made yet.
        /// </summary>
        private enum ChooseAction
        {
            ChangeJob = 1,
            KickOut = 2,
        }

        private string mFuid;
        private int mJob;
        /// <summary>
        /// Starts at -1, so Confirm sends nothing until a toggle is picked.
        /// </summary>
        private int mChooseAction = -1;

        protected override void Awake()
        {
            base.Awake();
            // Labels are localized once in Awake, because they do not depend on the member.
            m_TitleText.text = Localization.GetFormat("介面文字/成員管理");
            m_JobButtonText.text = Localization.GetFormat("介面文字/升副會長");
            m_KickButtonText.text = Localization.GetFormat("介面文字/踢出公會");
            m_ConfirmButtonText.text = Localization.GetFormat("介面文字/確認");

            m_JobButton.onValueChanged.AddListener(MenuToggle_OnValueChanged);
            m_KickButton.onValueChanged.AddListener(MenuToggle_OnValueChanged);

            m_ConfirmButton.onClick.AddListener(ConfirmButton_OnClick);
            m_CloseButton.onClick.AddListener(OnClick_Close);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            m_JobButton.onValueChanged.RemoveAllListeners();
            m_KickButton.onValueChanged.RemoveAllListeners();
            m_ConfirmButton.onClick.RemoveAllListeners();
            m_CloseButton.onClick.RemoveAllListeners();
        }

        public override void Show(params object[] args)
        {
            base.Show();
            m_Canvas.enabled = true;

            // Precondition: args must hold at least one element, and args[0] must be a
            // GuildMemberData, or the cast or index throws.
            GuildMemberData _data = (GuildMemberData)args[0];
            mFuid = _data.Fuid;
            mJob = _data.Job;

            // The toggles, the choice and its border are cleared so an earlier member's choice is
            // neither shown nor sent again.
            m_ToggleGroup.SetAllTogglesOff();
            mChooseAction = -1;
            m_JobBorder.gameObject.SetActive(false);
            m_KickBorder.gameObject.SetActive(false);

            // Both options are made visible again on every Show.
            m_JobButton.gameObject.SetActive(true);
            m_KickButton.gameObject.SetActive(true);
        }

        public override void Hide()
        {
            base.Hide();
            m_Canvas.enabled = false;
        }

        public void MenuToggle_OnValueChanged(ToggleEx toggle, bool isOn)
        {
            // Only a toggle turning on changes the choice. Switch-off events are ignored, so they
            // cannot reset it.
            if (!isOn)
                return;

            // Each branch shows its own border and hides the other, so at most one border is
            // visible.
            if (toggle == m_JobButton)
            {
                mChooseAction = (int) ChooseAction.ChangeJob;
                m_JobBorder.gameObject.SetActive(true);
                m_KickBorder.gameObject.SetActive(false);
            }

            if (toggle == m_KickButton)
            {
                mChooseAction = (int) ChooseAction.KickOut;
                m_JobBorder.gameObject.SetActive(false);
                m_KickBorder.gameObject.SetActive(true);
            }
        }

        private void ConfirmButton_OnClick()
        {
            if (mChooseAction == (int) ChooseAction.ChangeJob)
            {
                // The new job is the current value plus one; a member with Job 1 is sent as job 2.
                // mJob itself changes, but the next Show reloads it from that member's data.
                mJob = mJob + 1;
                Guild.GuildUtility.GuildJob(mFuid, mJob);

                Debug.LogWarningFormat("變更職位 Fuid= {0}, Job= {1},", mFuid, mJob);
            }

            // A separate check rather than an else. Only one value can match, so at most one
            // command goes out.
            if (mChooseAction == (int) ChooseAction.KickOut)
            {
                Guild.GuildUtility.GuildMemberKick(mFuid);

                Debug.LogWarningFormat("踢出公會 Fuid= {0}", mFuid);
            }

            // Hides after any confirm, including one made with no choice.
            Hide();
        }

        private void OnClick_Close()
        {
            Hide();
        }
    }
}
