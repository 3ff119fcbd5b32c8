/*
 * Shows the connection quality and handles socket reconnect prompts during online play. Every 0.5
 * seconds it reads the ping from NetworkManager, turns it into a signal level and passes both to
 * SetSignal. SetSignal rewrites the millisecond text on every sample, but it recolours the text
 * and toggles the signal bars only when the level changes. For online games, socket events drive a
 * blocking UI flow. A reconnect attempt shows a waiting message. A result closes that message, and
 * on failure the player chooses between another in-game login and a return to the launcher scene.
 */
using Ixvirex.Networking;
using UnityEngine;

namespace Ixvirex
{
    public class GameSignalUI : MonoBehaviour
    {
        [SerializeField]
        private System.Collections.Generic.List<UnityEngine.UI.Image> m_Signals = new System.Collections.Generic.List<UnityEngine.UI.Image>();
        [SerializeField]
        private UnityEngine.UI.Text m_Ping;

        private long mPing;

        /// <summary>
        /// Holds the last level drawn. It starts at the enum's zero value, so a first sample at
        /// that same level leaves the colour and bars as they were authored.
        /// </summary>
        private NetworkSignal levelNow;

        //檢查間隔
        private float mUpdateGap = 0.5f;

        //檢查計時
        private float mUpdateNow = 0f;

        void Awake()
        {
            // Socket events are subscribed only for online games. OnDestroy repeats the same test,
            // so the network type must be the same at both points for each handler to be removed.
            if (ClientData.Instance.GameRoom.NetworkType == ClientType.OnlineGame)
            {
                ClientData.Instance.Event_SocketConnected += OnSocketConnected;
                ClientData.Instance.Event_SocketReconnectStart += OnSocketReconnectStart;
                ClientData.Instance.Event_SocketReconnectResult += OnSocketReconnectResult;
            }
        }

        void Update()
        {
            CheckProxySignal();
        }

        private void OnDestroy()
        {
            if (ClientData.Instance.GameRoom.NetworkType == ClientType.OnlineGame)
            {
                ClientData.Instance.Event_SocketConnected -= OnSocketConnected;
                ClientData.Instance.Event_SocketReconnectStart -= OnSocketReconnectStart;
                ClientData.Instance.Event_SocketReconnectResult -= OnSocketReconnectResult;
            }
        }

        private void OnSocketConnected()
        {
            DebugHelper.Log("[Socket Connected]");
            if (MonoSingletonBase<UIManager>.IsExists)
            {
                // Closes any blocking message still on screen, such as the reconnect wait.
                MonoSingletonBase<UIManager>.Instance.MessageUI.ForceCloseBlockMsg();
            }
        }

        private void OnSocketReconnectStart()
        {
            DebugHelper.Log("[Socket ReConnect Start]");
            // Title and body come from localisation keys formatted with code C0019. The waiting
            // block is given ReconnectMaxTime as its duration.
            string strGotText = Localization.GetFormat("錯誤代碼/標題/{0}", "C0019");
            string strMsgText = Localization.GetFormat("錯誤代碼/{0}", "C0019");
            if (MonoSingletonBase<UIManager>.IsExists)
            {
                MonoSingletonBase<UIManager>.Instance.MessageUI.BlockScreenMsg(GameMessageUI.emGameMsgType.Waiting, strGotText, strMsgText, string.Empty, null, string.Empty, null, null, NetworkManager.Instance.ReconnectMaxTime);
            }
        }

        private void OnSocketReconnectResult(bool _isSuccess)
        {
            DebugHelper.Log(string.Format("[Socket ReConnect {0}]", _isSuccess ? "Success" : "Failed, Start InGame Login"));

            if (MonoSingletonBase<UIManager>.IsExists)
            {
                // The waiting message is closed first, whether the reconnect succeeded or failed.
                MonoSingletonBase<UIManager>.Instance.MessageUI.ForceCloseBlockMsg();
            }

            if (_isSuccess == false)
            {
                string strGotText = Localization.GetFormat("錯誤代碼/標題/{0}", "C0021");
                string strMsgText = Localization.GetFormat("錯誤代碼/{0}", "C0021");
                string strConfirmText = Localization.GetFormat("介面文字/確認");
                string strCancelText = Localization.GetFormat("介面文字/取消");

                // Confirm retries the in-game login. Cancel leaves for the Launcher scene.
                UnityEngine.Events.UnityAction ConfirmOnClickTodo = () =>
                {
                    ClientData.Instance.InGameLogin();
                };

                UnityEngine.Events.UnityAction CancelOnClickTodo = () =>
                {
                    SceneSwitch.SwitchTo("Launcher", "GameSignalUI, OnSocketReconnectResult");
                };

                if (MonoSingletonBase<UIManager>.IsExists)
                {
                    MonoSingletonBase<UIManager>.Instance.MessageUI.BlockScreenMsg(GameMessageUI.emGameMsgType.YesOrNo, strGotText, strMsgText, strConfirmText, ConfirmOnClickTodo, strCancelText, CancelOnClickTodo, null, 0f);
                }
            }
        }

        /// <summary>
        /// 檢查訊號強弱
        /// </summary>
        private void CheckProxySignal()
        {
            // The timer counts down and is clamped at zero. Because it starts at 0, the first
            // Update samples at once, and later samples come every mUpdateGap seconds.
            mUpdateNow = Mathf.Max(0f, mUpdateNow - Time.deltaTime);
            if (mUpdateNow > 0f)
            {
                return;
            }

            //連線中斷
            if (NetworkManager.Instance == null)
            {
                return;
            }

            mPing = NetworkManager.Instance.PingTime;

            NetworkSignal level = NetworkSignal.None;
            // Example: a ping of 100 ms is above 75 but no more than 125, so the level is Normal.
            // A ping of 0 or below, or above 200, gives None.
            if (mPing > 0)
            {
                if (mPing <= 75)
                {
                    level = NetworkSignal.Strong;
                }
                else if (mPing <= 125)
                {
                    level = NetworkSignal.Normal;
                }
                else if (mPing <= 200)
                {
                    level = NetworkSignal.Weak;
                }
                else
                {
                    level = NetworkSignal.None;
                }
            }

            SetSignal(level, (int)mPing);
            mUpdateNow = mUpdateGap;
        }

        /// <summary>
        /// 設定強度及文字
        /// </summary>
        private void SetSignal(NetworkSignal _level, int _ping)
        {
            // The displayed value is capped at 999, so a ping of 1500 shows "999ms". A negative
            // ping shows "-ms".
            if(_ping > 999)
            {
                _ping = 999;
            }

            if (_ping < 0)
            {
                m_Ping.text = "-ms";
            }
            else
            {
                m_Ping.text = string.Format("{0}ms",_ping);
            }

            // When the level is unchanged, only the text above has been refreshed.
            if (_level == levelNow)
            {
                return;
            }

            switch (_level)
            {
                case NetworkSignal.None:
                    m_Ping.color = Color.gray;
                    break;
                case NetworkSignal.Weak:
                    m_Ping.color = Color.red;
                    break;
                case NetworkSignal.Normal:
                    m_Ping.color = Color.yellow;
                    break;
                case NetworkSignal.Strong:
                    m_Ping.color = Color.green;
                    break;
            }

            for (int i = 0; i < m_Signals.Count; i++)
            {
                // Bar i is visible when i is no greater than the level's integer value, so the
                // number of lit bars follows the enum's numeric order.
                m_Signals[i].gameObject.SetActive(i <= (int)_level);
            }

            levelNow = _level;
        }

    }
}
