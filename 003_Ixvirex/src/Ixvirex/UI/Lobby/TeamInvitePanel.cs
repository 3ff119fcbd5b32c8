/*
 * Handles team invitations that arrive over the socket. When the static CanBeInvited flag is on,
 * an invite is stored and a 10-second countdown starts; unless ConfirmTeamInvite is called first,
 * the countdown raises Event_AutoReject and refuses. When the flag is off, invites are refused
 * immediately. Accepting and refusing each write a command to the socket and show a 5-second
 * loading modal, whose timeout handler shows a failure panel.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Ixvirex.UI.Lobby
{
    public class TeamInvitePanel : MonoBehaviour
    {
        /// <summary>
        /// Static, so every instance shares it; nothing in this class sets it.
        /// </summary>
        public static bool CanBeInvited = false;
        public event System.Action Event_AutoReject;

        /// <summary>
        /// 邀請我的人的資料
        /// </summary>
        STeamInvite mTeamInviteData;
        /// <summary>
        /// 自動拒絕倒數屬性
        /// </summary>
        Coroutine mRejectCountdown;
        /// <summary>
        /// 接受組隊邀請失敗處理
        /// </summary>
        TeamJoinTimeoutHandler mTeamJoinTimeoutHandler = new TeamJoinTimeoutHandler();
        /// <summary>
        /// 拒絕組隊邀請失敗處理
        /// </summary>
        TeamRefuseTimeoutHandler mTeamRefuseTimeoutHandler = new TeamRefuseTimeoutHandler();

        void Awake()
        {
            ClientData.Instance.Socket_TeamInvite += ShowTeamInvite;
            ClientData.Instance.Socket_LobbyInviteBroadcast += ShowLobbyInvite;
        }

        void OnDestroy()
        {
            ClientData.Instance.Socket_TeamInvite -= ShowTeamInvite;
            ClientData.Instance.Socket_LobbyInviteBroadcast -= ShowLobbyInvite;
        }

        void ShowTeamInvite(STeamInvite data)//被邀請組隊事件
        {
            if (CanBeInvited)
            {
                // A new invite replaces the stored one and restarts the countdown rather than
                // adding a second one.
                mTeamInviteData = data;

                StopTimer();
                mRejectCountdown = StartCoroutine(AutoReject());
            }
            else CloseTeamInvite();//關閉組隊邀請畫面
        }

        void ShowLobbyInvite(STeamInvite data)
        {
            // Lobby broadcast invites are handled only to refuse them; while invites are allowed,
            // this handler does nothing.
            if (!CanBeInvited) CloseTeamInvite();//關閉組隊邀請畫面
        }

        /// <summary>
        /// 停止Timer
        /// </summary>
        void StopTimer()
        {
            if (mRejectCountdown != null) StopCoroutine(mRejectCountdown);
        }

        /// <summary>
        /// 默默拒絕組隊
        /// </summary>
        /// <returns></returns>
        IEnumerator AutoReject()
        {
            yield return new WaitForSeconds(10);

            if (Event_AutoReject != null)
                Event_AutoReject();

            CloseTeamInvite();
        }

        /// <summary>
        /// 接受組隊邀請
        /// </summary>
        public void ConfirmInvite(string _teamID)
        {
            var data = ClientData.Instance;
            var send = new CTeamJoin();

            //加入組隊
            send.team_id = _teamID;

            //選擇角色
            string role = PlayerPrefsManager.LatestUsedRole;

            // The last used role saved in PlayerPrefs is looked up in ClientData's roles. If it is
            // missing, the saved choice is reset to "ace" and looked up again. If that also fails,
            // nothing is sent and no loading modal appears.
            RoleData roleData = null;
            data.Roles.TryGetValue(role, out roleData);

            //Hack: 因為我方不會記錄奇怪的角色紀錄...
            if (roleData == null)
            {
                PlayerPrefsManager.LatestUsedRole = "ace";
                role = "ace";
                data.Roles.TryGetValue(role, out roleData);
            }

            //若還是為空表示錯誤
            if (roleData == null)
            {
                DebugHelper.LogErrorFormat("沒有預設角色{0}資料, 無法開戰", "ace");
                return;
            }

            send.weapon = roleData.Gun;
            send.role = roleData.Name;
            send.skin = roleData.Skin;

            //帶入buff
            JfxItem[] items = new JfxItem[2];

            //體力道具
            int stamina1 = data.GetItemCountInBackpack("80025", null);
            int stamina2 = data.GetItemCountInBackpack("80027", null);
            // Slot 0 always carries item 80025, even with a count of 0. Slot 1 is filled only when
            // 80027 is held and otherwise stays null.
            items[0] = new JfxItem { item_id = "80025", item_num = stamina1 };

            if (stamina2 > 0)
            {
                items[1] = new JfxItem { item_id = "80027", item_num = stamina2 };
            }

            send.item = items;

            //發送訊息
            string message = "team_join " + JsonTools.ToJson(send);
            UnityAction confirmAction = new UnityAction(mTeamJoinTimeoutHandler.TimeoutHandler);

            // The command is the text "team_join " followed by the request as JSON. The modal is
            // shown before the write, so its 5-second timer is already running when the command
            // goes out.
            LobbyModal.Instance.LoadingModal.Show(Localization.Get("介面文字/處理中"), 5f, confirmAction);
            data.WriteSocket(message);
        }

        /// <summary>
        /// 接受組隊
        /// </summary>
        public void ConfirmTeamInvite()
        {
            if (mTeamInviteData != null)
            {
                ConfirmInvite(mTeamInviteData.team_id);
                // ConfirmInvite can return without sending when no role data exists, but the
                // countdown is stopped in either case.
                StopTimer();
            }
        }

        /// <summary>
        /// 關掉組隊邀請的畫面
        /// </summary>
        public void CloseTeamInvite()
        {
            // Stops any pending countdown so it does not later send a second refusal. The refusal
            // is sent every time this is called, whether or not an invite is stored.
            StopTimer();

            string message = "team_refuse";
            UnityAction confirmAction = new UnityAction(mTeamRefuseTimeoutHandler.TimeoutHandler);

            LobbyModal.Instance.LoadingModal.Show(Localization.Get("介面文字/處理中"), 5f, confirmAction);
            ClientData.Instance.WriteSocket(message);
        }

        #region 失敗檢查

        /// <summary>
        /// 拒絕組隊邀請
        /// </summary>
        private class TeamRefuseTimeoutHandler : ConnectionRetry.EventHandler
        {
            public void ConfirmHandler()
            {
            }

            public void TimeoutHandler()
            {
                // Both timeout handlers hide the loading modal and show MembersTeamInvitePanel
                // with false; they differ only in the title key.
                LobbyModal.Instance.LoadingModal.Hide();

                string title = Localization.Get("介面文字/組隊邀請");
                string content = Localization.Get("錯誤代碼/標題/C0019");

                LobbyModal.Instance.MembersTeamInvitePanel.Show(false, title, content);
            }
        }

        /// <summary>
        /// 接受組隊邀請
        /// </summary>
        private class TeamJoinTimeoutHandler : ConnectionRetry.EventHandler
        {
            public void ConfirmHandler()
            {
            }

            public void TimeoutHandler()
            {
                LobbyModal.Instance.LoadingModal.Hide();
                string title = Localization.Get("錯誤代碼/E0152");
                string content = Localization.Get("錯誤代碼/標題/C0019");

                LobbyModal.Instance.MembersTeamInvitePanel.Show(false, title, content);
            }
        }

        #endregion
    }
}
