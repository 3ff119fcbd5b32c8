/*
 * Static actions that chat messages can carry. Closures returned here are later run through
 * ExcuteCallback, which refuses to run any of them while a team exists and shows a system message
 * instead. The actions open the game-select page for multiplayer, the mission list or the mail
 * page, or confirm invites through LobbyModal's team invite panel.
 */
using System;
using Ixvirex.Extensions;

namespace Ixvirex.UI.Lobby.Chat
{
    public class CallbackModel
    {
        /// <summary>
        /// 邀請組隊
        /// </summary>
        public static void ConfirmTeamInvite()
        {
            LobbyModal.Instance.TeamInvitePanel.ConfirmTeamInvite();
        }

        /// <summary>
        /// 邀請開團
        /// </summary>
        public static void ConfirmLobbyInvite(string _teamID)
        {
            LobbyModal.Instance.TeamInvitePanel.ConfirmInvite(_teamID);
        }

        /// <summary>
        /// 配對遊戲回呼
        /// </summary>
        public static void SwitchToMultiPlay(GameMode _mode)
        {
			// Does nothing when already on GameSelectRole, so a repeated tap does not switch pages
			// again.
			if (Ixvirex.Lobby.Instance.currentPage != LobbyPage.GameSelectRole)
			{
				var memberPanelSetting = new BattleMemberPanelSetting
				{
					Mode = _mode,
					NeedCreateTeam = true
				};
				Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.GameSelectRole, memberPanelSetting);
			}
		}

		public static System.Action GetMatchingCallback(int _mode)
        {
            // The int mode is captured and cast to GameMode only when the action runs.
            Action action = () => SwitchToMultiPlay((GameMode)_mode);
            return action;
        }

        /// <summary>
        /// 任務頁面回呼
        /// </summary>
        public static Action GetMissionPageCallback(MissionType _missionType)
        {
            // Archivement and Special open the list for their own type. None, Daily and Limit all
            // open it with Daily and Limit. Any other type returns null, which ExcuteCallback
            // ignores.
            switch (_missionType)
            {
                case MissionType.Archivement:
                case MissionType.Special:
                    Action missionSAPageAction = () =>
                    {
						Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.MissionList, _missionType);
                        LobbyEventDispatcher.CloseChatRoom(); //跳轉關閉聊天室
                    };
                    return missionSAPageAction;
                case MissionType.None:
                case MissionType.Daily:
                case MissionType.Limit:
                    Action missionDLPageAction = () =>
					{
						Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.MissionList, MissionType.Daily, MissionType.Limit);
                        LobbyEventDispatcher.CloseChatRoom(); //跳轉關閉聊天室
                    };
                    return missionDLPageAction;
            }

            return null;
        }

        public static void ExcuteCallback(Action _callback)
        {
			if (_callback == null)
			{
				return;
			}

			// While a team is created, the callback is dropped, not queued, after the hint is
			// shown.
			if (TeamInfo.Instance.IsTeamCreated)
			{
				LobbyModal.Instance.SystemMessageDialog.Show(string.Empty, Localization.Get("系統訊息/組隊中提示"));
			}
			else
			{
				_callback();
			}
        }

        /// <summary>
        /// 信件回呼
        /// </summary>
        public static void ReceivedMailCallBack()
        {
			Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.CommunityMail);
        }
    }
}
