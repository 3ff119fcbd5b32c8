/*
 * Builds a debug page of action buttons in Awake by cloning a template button once per action and
 * binding it to a handler. The handlers change local game state, write PlayerPrefs keys, send
 * socket commands or RPCs, edit private fields by reflection, or open monitoring tools, and most
 * of them close the debugger window afterwards. The static Event_ResetAllSkills event is how skill
 * cooldown resets reach listeners. The mIsAutoResetAllSkill flag is shared by the toggle handler
 * and the coroutine that it starts.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using System;
using System.Collections;
using System.Reflection;
using LocalDebug;
using Ixvirex.Networking;
using Ixvirex.UI.LevelUp;

namespace Ixvirex
{
    internal class DebugTestButtonPage : FunctionUIBase
    {
        public override string Title
        {
            get { return "功能測試"; }
        }
        /// <summary>
        /// Raised by the manual and the automatic cooldown reset actions; the empty initial handler
        /// lets it be raised with no subscribers.
        /// </summary>
        public static event Action Event_ResetAllSkills = () => { };

        [SerializeField] Button m_ButtonSample;

        /// <summary>
        /// While true, the AutoResetAllSkill loop keeps raising resets; only the auto-reset toggle
        /// handler changes it.
        /// </summary>
        bool mIsAutoResetAllSkill;

        /// <summary>
        /// Each clone is appended as the last child of the template's parent, so the on-screen
        /// order follows the order of these calls.
        /// </summary>
        void Awake()
        {
            AddBtn("清除快取"          , 清除快取   );
            AddBtn("快速通關"          , 快速通關   );
            AddBtn("延長時間"          , 延長時間   );
            AddBtn("遊戲教學"          , 遊戲新手教學 );
            AddBtn("大廳教學(命名)"    , LobbyTutorial_Reconnect);
            AddBtn("大廳教學(任務)"    , LobbyTutorial_Mission  );
            AddBtn("大廳教學(商店)"    , LobbyTutorial_Store    );
            AddBtn("永久跳過教學"      , SkipTutorial);
            AddBtn("清除本機教學記錄"  , 重設本機教學記錄);
            AddBtn("清除新手引導記錄"  , 重設新手引導記錄);
            AddBtn("完全單機單人Ace 1-1", 完全單機單人Ace1_1);
            AddBtn("凍結AI"            , 凍結BOT);
            AddBtn("重啟AI"            , 重啟BOT);
            AddBtn("重設\n技能CD"      , 技能CD重設);
            AddBtn("自動重設\n技能CD"  , 自動技能CD重設);
            AddBtn("單人AI強度"        , 單人AI強度);
            AddBtn("血量監控"          , 單人AI狀態);
            AddBtn("顯示傷害"          , 傷害顯示);
            AddBtn("時間暫停"          , 時間停止器);
            AddBtn("繼續倒數"          , 繼續倒數);
            AddBtn("升級測試"         , 升級測試);
            AddBtn("自殺"              , 自殺    );
            AddBtn("清除指定地圖"      , 清除指定地圖);
            AddBtn("切換排行更新時間"  , Leaderboard_ChangeTime);
            AddBtn("假GPS"             , GSP_主動發送給沒辦法開的設備用);
            AddBtn("大家集合"         , GatherTogether);
            AddBtn("回LOGO"            , BackToLauncher);
            AddBtn("跳評價"            , 跳評價);
            AddBtn("護送模式測試"       , 護送模式測試);
        }

        /// <summary>
        /// Opens the role selection page in Escort mode and asks for a team to be created; unlike
        /// most actions, it leaves the window open.
        /// </summary>
        private void 護送模式測試()
        {
            var panelSetting = new BattleMemberPanelSetting()
            {
                Mode = GameMode.Escort,
                NeedCreateTeam = true
            };
            Lobby.Instance.SwitchPage(LobbyPage.GameSelectRole, panelSetting);
        }

        /// <summary>
        /// Clones the template under the template's own parent and activates the clone whatever the
        /// template's state is. It resets the scale and labels the first Text found among the
        /// children, inactive ones included; it throws if the clone has no Text child.
        /// </summary>
        void AddBtn(string _buttonTitle, UnityEngine.Events.UnityAction _callback)
        {
            Button tObj = Instantiate(m_ButtonSample);
            tObj.transform.SetParent(m_ButtonSample.transform.parent);
            tObj.transform.localScale = Vector3.one;
            tObj.gameObject.SetActive(true);
            tObj.onClick.AddListener(_callback);

                var tTexts = tObj.GetComponentsInChildren<Text>(true);
            var tTitle = tTexts[0];
            tTitle.text = _buttonTitle;
        }


        void HideDebugWindow()
        {
            DebuggerUI.Singleton.CloseWindow();
        }

//自訂函數

        void 清除快取()
        {
            // Caching.CleanCache returns false while the cache is in use, and in that case the
            // window stays open and an error is logged instead.
            if (Caching.CleanCache() == true)
            {
                HideDebugWindow();
            }
            else
            {
                Log.Error("清除快取失敗!!");
            }
        }

        void 快速通關()
        {
            // Single mode sets the local timer directly to 1; online mode sends a gameTime command
            // whose patch value is a large negative number.
            if (GameLogic.IsSingleMode)
            {
                StageTimer.TimeModel.Time = 1f;
            }
            else
            {
                var data = MiniJSON.CreateTable();
                data["patch"] = -9999999;

                NetworkManager.Instance.WriteSocket("gameTime " + MiniJSON.Encode(data));
            }
            HideDebugWindow();
        }

        void 延長時間()
        {
            if (GameLogic.IsSingleMode)
            {
                // Adds 1800 to the local timer in single mode; online mode sends the same 1800 as
                // the patch value.
                StageTimer.TimeModel.Time += 1800;
            }
            else
            {
                Hashtable data = MiniJSON.CreateTable();
                data["patch"] = 1800;

                NetworkManager.Instance.WriteSocket("gameTime " + MiniJSON.Encode(data));
            }
            HideDebugWindow();
        }

        void 遊戲新手教學()
        {
            // The room and game status are replaced before the tutorial stage load is requested,
            // so the load sees the Tutorial mode, map and time set here.
            RoomData tmpRoomData = new RoomData();
            ClientData.Instance.GameRoom = tmpRoomData;
            ClientData.Instance.GameStatus = new GameStatus();
            tmpRoomData.GameMode = GameMode.Tutorial;
            tmpRoomData.Rid = 1;
            tmpRoomData.Map = "mp_2001";
            tmpRoomData.Time = 9999;
            SinglePlayHelper.ReadyToLoadingTutorialStage("ace");
            HideDebugWindow();
        }

        void LobbyTutorial_Reconnect()
        {
            // The three lobby tutorial actions differ only in the tutorial value, the stored step
            // number and, for this one only, clearing the user name. All of them clear both
            // test-skip flags before calling Launch.
            ClientData.Instance.UserData.name = string.Empty;
            ClientData.Instance.UserData.tutorial = 1;

            string tmpTutorialKey = PrefsKey.GetKeyWithAccount("playerpref_tutorial_step");
            PlayerPrefs.SetInt(tmpTutorialKey, 201);
            TutorialSwitch.TestSkipOnce = false;
            TutorialSwitch.TestSkip = false;

            TutorialSwitch.Launch();
            HideDebugWindow();
        }
        void LobbyTutorial_Mission()
        {
            ClientData.Instance.UserData.tutorial = 1;
            string tmpTutorialKey = PrefsKey.GetKeyWithAccount("playerpref_tutorial_step");
            PlayerPrefs.SetInt(tmpTutorialKey, 221);
            TutorialSwitch.TestSkipOnce = false;
            TutorialSwitch.TestSkip = false;

            TutorialSwitch.Launch();
            HideDebugWindow();
        }
        void LobbyTutorial_Store()
        {
            ClientData.Instance.UserData.tutorial = 3;
            string tmpTutorialKey = PrefsKey.GetKeyWithAccount("playerpref_tutorial_step");
            PlayerPrefs.SetInt(tmpTutorialKey, 216);
            TutorialSwitch.TestSkipOnce = false;
            TutorialSwitch.TestSkip = false;

            TutorialSwitch.Launch();
            HideDebugWindow();
        }

        void SkipTutorial()
        {
            // Only sets the skip flags and does not call Launch itself.
            TutorialSwitch.TestLaunch = false;
            TutorialSwitch.TestSkip = true;
            HideDebugWindow();
        }

        void 重設本機教學記錄()
        {
            // The step key is built per account, so this resets only the current account's stored
            // step.
            string tmpTutorialKey = PrefsKey.GetKeyWithAccount("playerpref_tutorial_step");
            PlayerPrefs.SetInt(tmpTutorialKey, 0);
            HideDebugWindow();
        }

        void 重設新手引導記錄()
        {
            // Deletes the four per-account guide keys, then uses reflection to set every public
            // instance field of the guide object to false. SetValue throws if any of those fields
            // cannot take a bool. This action leaves the window open.
            PlayerPrefs.DeleteKey(PrefsKey.GetKeyWithAccount("BeginnerGuide_members"));
            PlayerPrefs.DeleteKey(PrefsKey.GetKeyWithAccount("BeginnerGuide_mission"));
            PlayerPrefs.DeleteKey(PrefsKey.GetKeyWithAccount("BeginnerGuide_community"));
            PlayerPrefs.DeleteKey(PrefsKey.GetKeyWithAccount("BeginnerGuide_store"));

            UserDataUnit.Guide tGuide = ClientData.Instance.UserData.guide;
            FieldInfo[] tFIs = typeof(UserDataUnit.Guide).GetFields(BindingFlags.Instance | BindingFlags.Public);
            for(int i = 0; i < tFIs.Length; ++i)
            {
                tFIs[i].SetValue(tGuide, false);
            }
        }

        void 完全單機單人Ace1_1()
        {
            SinglePlayHelper.CurrentData = Data.Single_section_2["1"];

            // mRoleID is a private static field, so it is written by reflection with a null
            // target; if the field cannot be found, GetField returns null and the SetValue call
            // throws.
            var roleIDField = typeof(SinglePlayHelper).GetField("mRoleID", BindingFlags.Static|BindingFlags.NonPublic);
            roleIDField.SetValue(null, "ace");

            var roomData = new RoomData();
            roomData.GameMode        = GameMode.Single;
            roomData.Rid             = 1;
            roomData.Time            = 9999;
            roomData.SinglePlayInfo = SinglePlayHelper.CurrentData;

            ClientData.Instance.GameRoom = roomData;
            ClientData.Instance.GameStatus = new GameStatus();

            SinglePlayHelper.ReadyToLoading();
            HideDebugWindow();
        }

        void 凍結BOT()
        {
            // Single mode shuts down the local bot manager, while online mode asks the server to
            // switch AI off.
            if (GameLogic.IsSingleMode)
            {
                BotManager.Shutdown();
            }
            else
            {
                SwitchOnlineAI(false);
            }
        }

        void 重啟BOT()
        {
            // In single mode, restarting is only logged as a warning and nothing is restarted.
            if (GameLogic.IsSingleMode)
            {
                DebugHelper.LogWarning("單機AI尚未支援!!");
            }
            else
            {
                SwitchOnlineAI(true);
            }
        }


        void 技能CD重設()
        {
            DebugTestButtonPage.Event_ResetAllSkills();
            HideDebugWindow();
        }
        void 自動技能CD重設()
        {
            // Turning this off clears the flag, and the running loop ends at its next check.
            // Because that check follows the wait and the reset, one more reset can still fire
            // after this.
            if (mIsAutoResetAllSkill)
            {
                mIsAutoResetAllSkill = false;
                Undead.StopCo(AutoResetAllSkill());
            }
            else
            {
                mIsAutoResetAllSkill = true;
                Undead.StartCo(AutoResetAllSkill());
            }
        }
        /// <summary>
        /// The first reset comes one second after the loop starts, and then one follows each second
        /// while the flag stays true.
        /// </summary>
        IEnumerator AutoResetAllSkill()
        {
            while(mIsAutoResetAllSkill)
            {
                yield return new WaitForSeconds(1);
                DebugTestButtonPage.Event_ResetAllSkills();
            }
        }

        void 單人AI強度()
        {
            AISmartTest.Create();
            HideDebugWindow();
        }
        void 單人AI狀態()
        {
            PlayerMonitor.Create();
            HideDebugWindow();
        }
        void 傷害顯示()
        {
            DamageMonitor.Create();
            HideDebugWindow();
        }
        void 時間停止器()
        {
            // Does nothing, and leaves the window open, when no stage timer model exists.
            if (StageTimer.TimeModel == null) return;
            StageTimer.TimeModel.Pause();
            HideDebugWindow();
        }
        void 繼續倒數()
        {
            if (StageTimer.TimeModel == null) return;
            StageTimer.TimeModel.Resume();

            HideDebugWindow();
        }

        void 升級測試()
        {
            // Loads fixed JSON in which each stat is a pair of two values, stores the parsed
            // result as the level-up data, and opens the level-up UI with it.
            HideDebugWindow();
            string tResult = "{\"user\":{\"stamina\":[\"76\",\"77\"],\"level\":[\"17\",\"18\"],\"unlock_mode\":2},\"role\":{\"arm\":[\"3400289\",\"3568855\"],\"level\":[\"17\",\"18\"],\"hp\":[\"1663\",\"1704\"]}}";
            ClientData.Instance.LevelUP = JsonTools.FromJson<SLevelUP>(tResult);
            LevelUpMain.Create(ClientData.Instance.LevelUP);
        }

        void 自殺()
        {
            // Single mode kills the player's own room id, with itself as the killer, only when
            // that id is in the status table. Online mode sends killMe only when a CharacterStatus
            // instance exists.
            if (ClientData.Instance.GameRoom == null) return;
            if (GameLogic.IsSingleMode)
            {
                int tRID = ClientData.Instance.GameRoom.Rid;
                if(CharacterStatus.Instance != null && CharacterStatus.Instance.Table.ContainsKey(tRID))
                {
                    CharacterStatus.Instance.KillPlayer(tRID, tRID, null);
                }
            }
            else
            {
                if (CharacterStatus.Instance != null)
                {
                    NetworkManager.Instance.WriteSocket("killMe");
                }
            }
        }

        void 清除指定地圖()
        {
            // Unlike the tutorial keys, this key is not built per account, so it is cleared for
            // every account on the device.
            PlayerPrefs.DeleteKey("FirstTimePvP");
        }

        void Thread_Set_1()
        {
            if(ClientData.Instance != null)
            {
                ClientData.Instance.ThreadTesting = new csThreadTestSet(0, 1);
            }
        }
        void Thread_Set_2()
        {
            if(ClientData.Instance != null)
            {
                ClientData.Instance.ThreadTesting = new csThreadTestSet(25, 1);
            }
        }
        void Thread_Set_3()
        {
            if(ClientData.Instance != null)
            {
                ClientData.Instance.ThreadTesting = new csThreadTestSet(50, 10);
            }
        }

        /// <summary>
        /// Requires the lobby. It reads the private static int REFRESH_TIME by reflection and flips
        /// it: 600 or more becomes 60, and anything less becomes 600. Example: 600 → 60, 60 → 600,
        /// 300 → 600.
        /// </summary>
        void Leaderboard_ChangeTime()
        {
            DebugHelper.Log("切換排行榜更新冷卻時間");
            if (Lobby.Instance == null)
            {
                DebugHelper.LogError("不在lobby");
                return;
            }

            BindingFlags tBindField = BindingFlags.Static | BindingFlags.NonPublic;
            var fieldInfo = typeof(UI.Lobby.Leaderboard.LeaderboardRankModel).GetField("REFRESH_TIME", tBindField);
            int tTime = (int)fieldInfo.GetValue(null);
            tTime = (tTime >= 10 * 60 ? 1 * 60 : 10 * 60);
            fieldInfo.SetValue(null, tTime);
            DebugHelper.LogFormat("切換成功, 目前排行榜更新冷卻時間是 {0} 秒", tTime);
        }

        void GSP_主動發送給沒辦法開的設備用()
        {
            // Sends a fixed location payload, only when a network manager exists.
            if (NetworkManager.Instance != null)
                NetworkManager.Instance.WriteSocket("update_location {\"location\":[121.500000,25.0000000]}");
        }

        void SwitchOnlineAI(bool _active)
        {
            // Doubled braces are literal braces in string.Format, so true produces switchAI
            // {"toggle":"1"} and false produces a toggle of "0".
            var cmd = string.Format("switchAI {{\"toggle\":\"{0}\"}}", _active ? "1" : "0");
            SocketRequestFactory.Create(SocketReqMode.Background, cmd).Send();
        }

        void GatherTogether()
        {
            if (CharacterStatus.IsExists == false)
                return;

            int myID = CharacterStatus.Instance.MinePlayerID;

            //去掉自己，其餘任選一位前往
            System.Collections.Generic.List<int> tmp = new System.Collections.Generic.List<int>();
            // Collects every role id in the room except the player's own; if no other role exists,
            // nothing is sent.
            foreach(int x in ClientData.Instance.GameRoom.RoleInfo.Keys)
            {
                if (x != myID)
                    tmp.Add(x);
            }
            if (tmp.Count == 0)
                return;
            // Random.Range with int bounds excludes the maximum, so the index runs from 0 to Count
            // - 1 and each other role is equally likely.
            int target = tmp[UnityEngine.Random.Range(0, tmp.Count)];

            GameNetwork.RPC("RPC_GatherTogether", GSRPCMode.All, target);
        }

        void BackToLauncher()
        {
            // Disconnects only when not already disconnected, then switches to the Launcher scene.
            if(NetworkManager.Instance.ConnectionStatus != Ixvirex.Networking.ConnectionState.Disconnected)
                NetworkManager.Instance.Disconnect();
            
            SceneSwitch.SwitchTo("Launcher", "test button page");

            HideDebugWindow();
        }

        void 跳評價()
        {
            RatingHelper.ShowDialog();
            HideDebugWindow();
        }
    }
}
