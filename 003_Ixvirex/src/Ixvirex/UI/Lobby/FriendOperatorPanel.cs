/*
 * Requests the friend list when it wakes, and reports the result of a friend invite sent over the
 * socket. The subscription to that result lasts from Awake to OnDestroy.
 */
using UnityEngine;

namespace Ixvirex.UI.Lobby
{
    /// <summary>
    /// 管理監聽網路接收相關資訊(訊息)的腳本
    /// </summary>
    public class FriendOperatorPanel : MonoBehaviour
    {
        void Awake()
        {
            ClientData.Instance.Socket_InviteFriend += Event_InviteFriend;
            FriendUtility.GetFriendList();
        }

        void OnDestroy()
        {
            ClientData.Instance.Socket_InviteFriend -= Event_InviteFriend;
        }

        /// <summary>
        /// 邀請好友
        /// </summary>
        /// <param name="_result">1 => 成功 0 => 失敗</param>
        /// <param name="_error">錯誤代碼</param>
        void Event_InviteFriend(int _result, string _error)
        {
            // Whatever the result, the loading modal is closed first, but only if the lobby modal
            // exists.
            if (LobbyModal.IsExists)
            {
                LobbyModal.Instance.LoadingModal.Hide();
            }

            if (_result == 1)
            {
                if (LobbyModal.IsExists == true)
                {
                    LobbyModal.Instance.SystemMessageDialog.Show(
                        Localization.Get("系統訊息/新增同盟"),//title
                        Localization.Get("系統訊息/新增同盟內文"));//content
                }
            }
            else//存在不是交友狀態的人：發生錯誤!
            {
                // Any result other than 1 takes this path and shows the returned error code.
                ErrorHandler.ShowError(_error);
            }
        }
    }
}
