/*
 * Decides where the game goes with respect to the tutorial. Launch first obeys the debug flags
 * TestLaunch and TestSkip, then sends any locally held step to the server. It then branches on the
 * server's tutorial step and, when that is None, on the per-account local step in PlayerPrefs.
 * Progress lives in both ClientData.UserData.tutorial and the "playerpref_tutorial_step" key, and
 * these methods update them and switch to the Lobby2 or LobbyTutorial scene.
 */
namespace Ixvirex
{
    using UnityEngine;
    using Ixvirex.Networking;

    public class TutorialSwitch
    {
        public static bool TestLaunch = false; // 強制從第一步教學
        private static bool mTestSkip = false; // 強制跳過教學
        private static bool mIsTestSkipInit = false;

        /// <summary>
        /// Sets the flag for this run without touching PlayerPrefs and stops TestSkip from loading
        /// the saved value.
        /// </summary>
        public static bool TestSkipOnce { set { mIsTestSkipInit = true; mTestSkip = value; } }

        public static bool TestSkip
        {
            get
            {
                if (!mIsTestSkipInit)
                {
                    mTestSkip = PlayerPrefs.GetInt("LocalDebug_SkipTutorial", 0) == 1;
                    mIsTestSkipInit = true;
                }

                return mTestSkip;
            }

            // The value is always kept in memory, but it is saved to PlayerPrefs, with a warning
            // log, only while nothing has read or set the flag yet.
            set
            {
                mTestSkip = value;
                if (!mIsTestSkipInit)
                {
                    PlayerPrefs.SetInt("LocalDebug_SkipTutorial", mTestSkip ? 1 : 0);
                    DebugHelper.LogWarningFormat("設定強制跳過教學:{0}", mTestSkip);
                }
            }
        }

        public static bool IsDebugMode()
        {
            return TestLaunch || TestSkip;
        }

        public static bool IsTutorialCompleted()
        {
            // Only the exact TutorialCompleted value counts; earlier server stages such as
            // MultiPlayCompleted return false.
            return ClientData.Instance.UserData.tutorial == (int)ServerTutorialStep.TutorialCompleted;
        }

        public static void Launch()
        {
            if (TestLaunch)
            {
                Restart();
                return;
            }

            if (TestSkip)
            {
                ToLobby();
                return;
            }

            // Runs before the server step is read, so a step left in the temporary key is sent and
            // copied into UserData.tutorial first.
            CheckUnsendData();

            ServerTutorialStep serverStep = (ServerTutorialStep)ClientData.Instance.UserData.tutorial;

            switch (serverStep)
            {
                case ServerTutorialStep.None:
                    CheckLocalRecordData();
                    break;

                case ServerTutorialStep.GameTutorialCompleted:
                case ServerTutorialStep.SetNameCompleted:
                    ToLobbyTutorial();
                    break;

                case ServerTutorialStep.MultiPlayCompleted:
                case ServerTutorialStep.TutorialCompleted:
                default: // 到大廳
                    ToLobby();
                    break;
            }
        }

        public static void Restart()
        {
            ClearLocalData();
            SinglePlayHelper.CreateTutorial();
        }

        public static void ClearLocalData()
        {
            string key = PrefsKey.GetKeyWithAccount("playerpref_tutorial_step");
            PlayerPrefs.SetInt(key, 0);
        }

        public static void ToTutorialLobbyAfterTraining()
        {
            GoogleAnalyticsHelper.LogLobby(IsTutorialCompleted(), ClientData.Instance.UserData.level);

            // 請求玩家初始化資料.
            NetworkManager.Instance.WriteSocket("get_player_initial_data");

            SceneSwitch.UnloadAssetNextSwitch();
            ToLobbyTutorial();
        }

        public static void ToTutorialLobbyAfterSinglePlay()
        {
            GoogleAnalyticsHelper.LogScreen("[新手]單人關卡結算");

            string key = PrefsKey.GetKeyWithAccount("playerpref_tutorial_step");
            // This value is later read back by LobbyTutorialMain.RestoreCheckpoint through the
            // same key.
            PlayerPrefs.SetInt(key, 221);

            // 請求玩家初始化資料.
            NetworkManager.Instance.WriteSocket("get_player_initial_data");
            ToLobbyTutorial();
        }

        public static void ToLobby()
        {
            SceneSwitch.SwitchTo("Lobby2");
        }

        private static void ToLobbyTutorial()
        {
            SceneSwitch.SwitchTo("LobbyTutorial");
        }

        private static void CheckUnsendData()
        {
            string key = PrefsKey.GetKeyWithAccount("playerpref_temp_step_for_server");
            int unsentStep = PlayerPrefs.GetInt(key, 0);

            // Only positive steps are sent, and the key is reset to 0 afterwards so each step is
            // sent once. Example: 5 gives set_tutorial {"step":"5"}, because the doubled braces in
            // the format string are literal braces.
            if (unsentStep > 0)
            {
                NetworkManager.Instance.WriteSocket(string.Format("set_tutorial {{\"step\":\"{0}\"}}", unsentStep));
                PlayerPrefs.SetInt(key, 0);
                ClientData.Instance.UserData.tutorial = unsentStep;
            }
        }

        /// <summary>
        /// Always sends TutorialCompleted to the server whatever _step is; _step is only saved as
        /// the local step.
        /// </summary>
        private static void SetCompleted(TutorialStep _step)
        {
            int step = (int)ServerTutorialStep.TutorialCompleted;

            NetworkManager.Instance.WriteSocket(string.Format("set_tutorial {{\"step\":\"{0}\"}}", step));
            ClientData.Instance.UserData.tutorial = step;

            string key = PrefsKey.GetKeyWithAccount("playerpref_tutorial_step");
            PlayerPrefs.SetInt(key, (int)_step);
        }

        private static void CheckLocalRecordData()
        {
            string key = PrefsKey.GetKeyWithAccount("playerpref_tutorial_step");
            TutorialStep step = (TutorialStep)PlayerPrefs.GetInt(key, (int)TutorialStep.None);

            switch (step)
            {
                case TutorialStep.None:

                    // With no user name yet, the single-player tutorial is created; otherwise the
                    // lobby tutorial resumes.
                    if (string.IsNullOrEmpty(ClientData.Instance.UserName))
                    {
                        // 帳號進來，隨機配桌.
                        GoogleAnalyticsHelper.LogScreen("[新手]配桌畫面");
                        SinglePlayHelper.CreateTutorial();
                    }
                    else
                    {
                        ToLobbyTutorial();
                    }
                    break;
                // These local steps count as finished: the server is told the tutorial is
                // completed and the player goes to the main lobby.
                case TutorialStep.Lobby_MultiPlay_Members:
                case TutorialStep.Lobby_Final_Step:
                case TutorialStep.Review_Final_Step:
                case TutorialStep.Aborted_From_Server_Final_Step:
                    SetCompleted(step);
                    ToLobby();
                    break;

                default:
                    ToLobbyTutorial();
                    break;
            }
        }
    } // TutorialSwitch class
} // Ixvirex.namespace
