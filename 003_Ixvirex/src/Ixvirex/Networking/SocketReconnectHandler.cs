/*
 * Reacts to socket events from ClientData. Any connect-info event starts a login, whatever its
 * result code. A login result of Done requests the player's initial data over the socket. The
 * constructor subscribes, and Destroy must be called to unsubscribe; otherwise the singleton keeps
 * this handler alive and keeps calling it.
 */
using UnityEngine;
using Ixvirex.Networking;

namespace Ixvirex.Networking
{
    public class SocketReconnectHandler
    {
        public SocketReconnectHandler()
        {
            ClientData.Instance.Socket_ConnectInfo += OnConnectInfo;
            ClientData.Instance.Socket_LoginResult += OnLoginResult;
        }

        public void Destroy()
        {
            ClientData.Instance.Socket_ConnectInfo -= OnConnectInfo;
            ClientData.Instance.Socket_LoginResult -= OnLoginResult;
        }

        private void OnConnectInfo(int _result, string _msg)
        {
            ClientData.Instance.StartLogin(2, new string[0]);
        }

        void OnLoginResult(LoginResult _result, string[] _msg)
        {
            switch (_result)
            {
                case LoginResult.Done:
                    break;
                default:
                    DebugHelper.Log(_result);
                    return;
            }

            NetworkManager.Instance.WriteSocket("get_player_initial_data");
        }
    }
}
