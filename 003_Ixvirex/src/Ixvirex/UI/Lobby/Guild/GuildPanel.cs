/*
 * Hosts the guild page: a toggle group selects one sub-panel (lobby, members, mission, group mail)
 * and the rest are hidden. Show either takes a GuildUnit directly or asks the server for guild
 * details, which arrive in Socket_GuildDetail. Both paths store the guild in mGuildData, then turn
 * the lobby toggle on. That toggle change runs MenuToggle_OnValueChanged, which passes mGuildData
 * to the chosen sub-panel. Show and Hide play a shared page tweener instead of switching the
 * canvas directly.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Guild
{
    public class GuildPanel : PanelEx
    {
        /// <summary>
        /// Numbering starts at 1. CallBack_Event's case 4 matches GuildMembers here.
        /// </summary>
        public enum CellType
        {
            GuildList = 1,
            GuildInvite = 2,
            GuildLobby = 3,
            GuildMembers = 4,
            GuildMission = 5,
            GuildSkill = 6,
            GroupMail = 7,
            ApplyCheck = 8,
            Manage = 9
        }

        [Serializable]
        public class Toggles
        {
            public ToggleEx GuildLobby;
            public ToggleEx GuildMembers;
            public ToggleEx GuildMission;
            public ToggleEx GuildSkill;
            public ToggleEx GroupMail;
        }

        [Serializable]
        public class ToggleText
        {
            public Text GuildLobby;
            public Text GuildMembers;
            public Text GuildMission;
            public Text GuildSkill;
            public Text GroupMail;
        }

        [SerializeField]
        private CanvasGroup m_CanvasGroup;
        [SerializeField]
        private ToggleExGroup m_ToggleGroup;

        [SerializeField]
        private Toggles m_Toggle;
        [SerializeField]
        private ToggleText m_Text;

        [SerializeField]
        private GuildCreatePanel m_GuildSettingPanel;

        [SerializeField]
        private GuildLobbyPanel m_GuildLobbyPanel;
        [SerializeField]
        private GuildMemberPanel m_GuildMemberPanel;
        [SerializeField]
        private GuildMissionPanel m_GuildMissionPanel;
        [SerializeField]
        private GameObject m_GroupMailPanel;

        private LobbyPageTweener mShowTween;

        private string mGuildId;
        private int mDataType = -1;

        /// <summary>
        /// Starts as an empty GuildUnit rather than null. It is replaced by Show's argument or by a
        /// guild-detail reply.
        /// </summary>
        private GuildUnit mGuildData = new GuildUnit();

        protected override void Awake()
        {
            base.Awake();
            // GuildSkill gets no listener, so only these four toggles switch sub-panels.
            m_Toggle.GuildLobby.onValueChanged.AddListener(MenuToggle_OnValueChanged);
            m_Toggle.GuildMembers.onValueChanged.AddListener(MenuToggle_OnValueChanged);
            m_Toggle.GuildMission.onValueChanged.AddListener(MenuToggle_OnValueChanged);
            m_Toggle.GroupMail.onValueChanged.AddListener(MenuToggle_OnValueChanged);
            m_Text.GuildLobby.text = Localization.GetFormat("介面文字/公會大廳");
            m_Text.GuildMembers.text = Localization.GetFormat("介面文字/公會成員");
            m_Text.GuildMission.text = Localization.GetFormat("介面文字/公會任務");
            m_Text.GuildSkill.text = "公會技能";
            m_Text.GroupMail.text = Localization.GetFormat("介面文字/群發郵件");
            ClientData.Instance.Socket_GuildDetail += Socket_GuildDetail;
            // Built once here. Show and Hide only play it forward or back.
            mShowTween = LobbyPageTweener.CreateClassPanelTweener(m_Canvas, m_CanvasGroup, 0.4f).Init();
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_Toggle.GuildLobby.onValueChanged.RemoveAllListeners();
            m_Toggle.GuildMembers.onValueChanged.RemoveAllListeners();
            m_Toggle.GroupMail.onValueChanged.RemoveAllListeners();
            ClientData.Instance.Socket_GuildDetail -= Socket_GuildDetail;
        }

        public override void Show(params object[] args)
        {
            // Any exception is logged and not rethrown, so a failure part-way through can leave
            // the panel shown with an old tab selected.
            try
            {
                mShowTween.Show();
                m_Toggle.GuildLobby.gameObject.SetActive(true);
                m_Toggle.GuildMembers.gameObject.SetActive(true);

                if (args != null && args.Length > 0)
                {
                    mGuildData = args[0] as GuildUnit;
                    // Turning every toggle off first makes the lobby toggle go from off to on.
                    // That triggers MenuToggle_OnValueChanged and redisplays the lobby with the
                    // new guild data, even if the lobby tab was already selected.
                    m_ToggleGroup.SetAllTogglesOff();
                    m_Toggle.GuildLobby.isOn = true;
                }
                else
                {
                    // With no arguments, the tab switch waits for Socket_GuildDetail.
                    GetGuildDetail();
                }
            }
            catch (Exception _e)
            {
                DebugHelper.LogException(_e);
            }
            

        }

        public override void Hide()
        {
            mShowTween.Hide();
        }

        public void MenuToggle_OnValueChanged(ToggleEx toggle, bool isOn)
        {
            // Each switch raises an off event for the old toggle and an on event for the new one.
            // Only the on event does work, so panels are rebuilt once per switch.
            if (!isOn)
                return;

            // Every sub-panel is hidden before the selected one is shown, so at most one is
            // visible.
            m_GuildLobbyPanel.Hide();
            m_GuildMemberPanel.Hide();
            m_GuildMissionPanel.Hide();
            m_GuildSettingPanel.Hide();
            m_GroupMailPanel.SetActive(false);
            if (toggle == m_Toggle.GuildLobby)
            {
                m_GuildLobbyPanel.Show(mGuildData);
            }
            if (toggle == m_Toggle.GuildMembers)
            {
                m_GuildMemberPanel.Show(mGuildData);
            }
            if (toggle == m_Toggle.GuildMission)
            {
                // The mission panel receives a mission type rather than the guild data.
                m_GuildMissionPanel.Show(MissionType.Limit);
            }
            if (toggle == m_Toggle.GroupMail)
            {
                m_GroupMailPanel.SetActive(true);
            }

        }


        public void CallBack_Event(int dataType)
        {

            switch (dataType)
            {
                // Only 4 is handled: it selects the members tab the same way Show selects the
                // lobby. Other values do nothing.
                case 4:
                    m_ToggleGroup.SetAllTogglesOff();
                    m_Toggle.GuildMembers.isOn = true;
                    break;
            }


        }

        public void CellApplyButton_OnClick(GuildData data)
        {
            Debug.LogWarning("ApplyBtn!");
        }


        public void CellRejectButton_OnClick(GuildData data)
        {
            Debug.LogWarning("DisagreBtn!");
        }

        public void CellAcceptButton_OnClick(GuildData data)
        {
            Debug.LogWarning("AcceptBtn!");
        }

        /// <summary>
        /// The reply is handled in Socket_GuildDetail.
        /// </summary>
        private void GetGuildDetail()
        {
            var _guildId = string.Empty;
            GuildUtility.GuildDetail(_guildId);
        }

        private void Socket_GuildDetail(GuildUnit _data)
        {
            // A null reply is ignored, keeping the current guild data and tab.
            if (_data != null)
            {
                mGuildData = _data;
                m_ToggleGroup.SetAllTogglesOff();
                m_Toggle.GuildLobby.isOn = true;
            }
        }


    }
}
