/*
 * Connects and logs in as a stage of the login chain, with a timeout guarding each network step.
 * StartFlow first checks the connection state, then Step_1 connects to the configured server.
 * Socket events registered in Start drive the later steps: connect info, login result, then player
 * initial data. Each step stops the previous timeout and arms a new one with its own error code.
 * Errors and timeouts go through ShowError to the shared failure handler. On success the player
 * goes to the tutorial or the Lobby2 scene.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;

namespace Ixvirex
{
    public class Login2 : MonoBehaviour, ILoginFlow
    {
        [SerializeField]
        private GameObject m_LoginRoot;

        [SerializeField]
        private UltraAnim m_Ani;

        [SerializeField]
        private Text m_Info;

        private delegateFailure mOnFailure;
        private Coroutine mTimeoutCo;

        public ILoginFlow NextFlow
        {
            // The value is discarded, because on success this stage leaves by switching scene or
            // launching the tutorial rather than starting another flow.
            set { }
        }

        public delegateFailure OnFailure
        {
            set { mOnFailure = value; }
        }

        public void StartFlow()
        {
            m_Info.text = "start";
            m_LoginRoot.SetActive(true);
            m_Ani.PlaySection("play", -1);

            // With no network manager the login cannot run, so error C0009 is shown instead.
            if (Ixvirex.Networking.NetworkManager.Instance == null)
            {
                // google analytics
                GoogleAnalyticsHelper.LogEventThread("問題追蹤", "登入時網路狀態有誤", "Instance == null");

                ErrorHandler.ShowError("C0009");
                return;
            }

            switch (Ixvirex.Networking.NetworkManager.Instance.ConnectionStatus)
            {
                case Ixvirex.Networking.ConnectionState.Disconnected:
                    Step_1_StartLogin();
                    break;

                case Ixvirex.Networking.ConnectionState.Reconnecting:
                    // The status is Reconnecting at this point, so the existing connection is
                    // closed before a fresh login starts.
                    if (Ixvirex.Networking.NetworkManager.Instance != null && Ixvirex.Networking.NetworkManager.Instance.ConnectionStatus != Ixvirex.Networking.ConnectionState.Disconnected)
                    {
                        Ixvirex.Networking.NetworkManager.Instance.Disconnect();
                    }

                    Step_1_StartLogin();

                    // google analytics
                    GoogleAnalyticsHelper.LogEventThread("問題追蹤", "登入時網路狀態有誤", Ixvirex.Networking.NetworkManager.Instance.ConnectionStatus.ToString());
                    break;

                default:
                    DebugHelper.LogWarningFormat("預期外的ConnectionStatus : {0}", Ixvirex.Networking.NetworkManager.Instance.ConnectionStatus);

                    // google analytics
                    GoogleAnalyticsHelper.LogEventThread("問題追蹤", "登入時網路狀態有誤", Ixvirex.Networking.NetworkManager.Instance.ConnectionStatus.ToString());

                    ErrorHandler.ShowError("C0009");
                    break;
            }
        }

        private void Step_1_StartLogin()
        {
            // Only the last armed timeout is tracked, so the previous one is stopped before a 5 s
            // timeout is armed to cover the wait for the connect to begin.
            StopTimeout();
            mTimeoutCo = StartCoroutine(Timeout_co("C0004", 5f));

            // This subscription is removed when connect info arrives or when the object is
            // destroyed.
            ClientData.Instance.Event_SocketStartConnect += Step_1_1_OnStartConnect;

            m_Info.text = "connecting";
            DebugHelper.LogFormat("Connect to {0}", Param.Data.testServer);

            // google analytics
            UnityThreadHelper.Dispatcher.Dispatch(() => GoogleAnalyticsHelper.LogScreen("開始登入", string.Empty));

            Ixvirex.Networking.NetworkManager.Instance.Connect(Param.Data.testServer);
        }

        private void Step_1_1_OnStartConnect()
        {
            StopTimeout();

            // Once the socket starts connecting, the short timeout is replaced by a 20 s one.
            float _connectTimeout = 20.0f;
            mTimeoutCo = StartCoroutine(Timeout_co("C0004", _connectTimeout));
        }

        private void Step_2_OnConnectInfo(int ret, string msg)
        {
            ClientData.Instance.Event_SocketStartConnect -= Step_1_1_OnStartConnect;
            StopTimeout();

            // A ret of 1 continues the login. A ret of 2 or 3 reports the server's message, and
            // any other value reports the number itself.
            switch (ret)
            {
                case 1:
                    break;

                case 2:
                case 3:
                    StopTimeout();
                    m_Info.text = "conntect failed";

                    mOnFailure("error", msg);
                    return;

                default:
                    StopTimeout();
                    m_Info.text = "conntect failed";

                    mOnFailure("error", ret.ToString());
                    return;
            }

            // A fresh 5 s timeout, under code C0005, covers the wait for the login result.
            mTimeoutCo = StartCoroutine(Timeout_co("C0005", 5f));
            m_Info.text = "login";
            ClientData.Instance.StartLogin(2, new string[0]);
        }

        private void Step_3_OnLoginResult(LoginResult result, string[] msg)
        {
            StopTimeout();

            // Any result other than Done reports C0005 through ShowError.
            if (result != LoginResult.Done)
            {
                m_Info.text = "login failed";
                ShowError("C0005", "result != LoginResult.Done");
                return;
            }

            mTimeoutCo = StartCoroutine(Timeout_co("C0006", 5f));
            m_Info.text = "user data";

            // GetInt returns 0 when the key is absent, so deletion happens only when the flag was
            // set. The key is removed first, so the deletion runs once.
            if (PlayerPrefs.GetInt("DELETE_USER") > 0)
            {
                PlayerPrefs.DeleteKey("DELETE_USER");
                TutorialSwitch.ClearLocalData();
                Networking.NetworkManager.Instance.WriteSocket("delete_user");
            }
            else
            {
                Networking.NetworkManager.Instance.WriteSocket("get_player_initial_data");
            }
        }

        private void Step_4_OnGetPlayerInitialData(int result)
        {
            StopTimeout();

            bool _success = result == 1;
            if (_success == true)
            {
                m_Info.text = "switching";

                // google analytics
                GoogleAnalyticsHelper.LogLoginCompleted(TutorialSwitch.IsTutorialCompleted(), ClientData.Instance.UserData.userid);

                // The tutorial runs if it is not completed or if debug mode is on; otherwise the
                // game goes to Lobby2.
                bool _tutorial = !TutorialSwitch.IsTutorialCompleted() || TutorialSwitch.IsDebugMode();
                if (_tutorial == true)
                {
                    TutorialSwitch.Launch();
                }
                else
                {
                    SceneSwitch.SwitchTo("Lobby2", null);
                }
            }
            else
            {
                m_Info.text = "user data error.";
                ShowError("C0006", "user data error");
            }
        }

        private IEnumerator Timeout_co(string _errCode, float _time)
        {
            // Unless StopTimeout cancels it first, this reports the step's error code with the
            // text "timeout".
            yield return new WaitForSeconds(_time);
            ShowError(_errCode, "timeout");
        }

        private void ShowError(string _errCode, string _title)
        {
            // Without a failure handler, errors and timeouts are silently dropped.
            if (mOnFailure == null)
            {
                return;
            }

            // The dialog's title and message come from the error code; the _title argument only
            // goes to analytics.
            string _title1 = ErrorHandler.GetTitle(_errCode);
            string _title2 = ErrorHandler.GetMessage(_errCode);

            // google analytics
            GoogleAnalyticsHelper.LogEventThread("問題追蹤", _errCode, _title);

            mOnFailure(_title1, _title2);
        }

        private void StopTimeout()
        {
            if (mTimeoutCo != null)
            {
                StopCoroutine(mTimeoutCo);
            }
        }

        private void Start()
        {
            // The handlers for steps 2–4 stay subscribed for the object's whole lifetime. This
            // requires ClientData.Instance to exist at Start.
            ClientData.Instance.Socket_ConnectInfo += Step_2_OnConnectInfo;
            ClientData.Instance.Socket_LoginResult += Step_3_OnLoginResult;
            ClientData.Instance.Socket_GetPlayerInitialData += Step_4_OnGetPlayerInitialData;
        }

        private void OnDestroy()
        {
            // ClientData may already be gone during teardown, so unsubscribing is guarded.
            if (ClientData.Instance != null)
            {
                ClientData.Instance.Event_SocketStartConnect -= Step_1_1_OnStartConnect;

                ClientData.Instance.Socket_ConnectInfo -= Step_2_OnConnectInfo;
                ClientData.Instance.Socket_LoginResult -= Step_3_OnLoginResult;
                ClientData.Instance.Socket_GetPlayerInitialData -= Step_4_OnGetPlayerInitialData;
            }
        }
    }
}
