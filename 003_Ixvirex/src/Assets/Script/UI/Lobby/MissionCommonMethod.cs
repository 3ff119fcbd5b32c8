/*
 * Maps a numeric mission "go to" code onto a lobby destination. Most codes switch the lobby to a
 * page, and one opens the birthday modal. The three battle-mode codes go through GotoMode, which
 * opens role selection with a prepared setting. Codes with no matching case show a hint panel
 * instead of navigating.
 */
using Ixvirex;

namespace Assets.Script.UI.Lobby
{
    public class MissionCommonMethod
    {
        /// <summary>
        /// The int is cast straight to MissionGotoType, so any integer is accepted. A value with no
        /// matching case, including one outside the enum, reaches the default branch and appears in
        /// the hint text as its raw number; for example, 99 is shown as "99".
        /// </summary>
        public static void GotoAction(int _type)
        {
            switch ((MissionGotoType)_type)
            {
                case MissionGotoType.GotoAssaultMode:
                    {
                        GotoMode(GameMode.Assault);
                        break;
                    }
                case MissionGotoType.GotoCommunityFriend:
                    {
                        Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.CommunityFriend);
                        break;
                    }
                case MissionGotoType.GotoDeathMatch:
                    {
                        GotoMode(GameMode.DeathMatch);
                        break;
                    }
                case MissionGotoType.GotoGameSettings:
                    {
                        Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.GameSetting);
                        break;
                    }
                case MissionGotoType.GotoIap:
                    {
                        // The extra argument is forwarded to SwitchPage as given, together with
                        // the page.
                        Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.Iap, 1);
                        break;
                    }
                case MissionGotoType.GotoLeaderboard:
                    {
                        Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.CommunityRanking);
                        break;
                    }
                case MissionGotoType.GotoMember:
                    {
                        Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.Members, false);
                        break;
                    }
                case MissionGotoType.GotoMultiMode:
                    {
                        Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.MultiPlayGame);
                        break;
                    }
                case MissionGotoType.GotoOccupy:
                    {
                        GotoMode(GameMode.Occupy);
                        break;
                    }
                case MissionGotoType.GotoSingleMode:
                    {
                        Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.SinglePlayRole);
                        break;
                    }
                case MissionGotoType.GotoStore:
                    {
                        Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.Store);
                        break;
                    }
                case MissionGotoType.EnterBirthDay:
                    {
                        LobbyModal.Instance.BirthdayModal.Show();
                        break;
                    }
                case MissionGotoType.GotoAccountSettings:
                    {
                        Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.AccountSetting);
                        break;
                    }
                default:
                    {
                        HintPanel.Show("任務前往類型", string.Format("尚未處理的前往類型: {0}", _type), HintPanel.ButtonType.確認);
                        break;
                    }
            }
        }

        /// <summary>
        /// The assault, deathmatch and occupy cases all use this. The chosen mode travels in a
        /// BattleMemberPanelSetting with NeedCreateTeam set to true, and that object is the
        /// argument SwitchPage passes to the GameSelectRole page.
        /// </summary>
        private static void GotoMode(GameMode _mode)
        {
            var persetting = new BattleMemberPanelSetting
            {
                Mode = _mode,
                NeedCreateTeam = true
            };
            Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.GameSelectRole, persetting);
        }
    }
}
