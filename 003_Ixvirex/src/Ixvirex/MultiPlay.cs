/*
 * Shared base for networked game modes. Init_co starts the server checker and subscribes to socket
 * and network events, and OnDestroy removes the same set. Start_co loads the room timer and starts
 * pathfinding and the skill hint. Player-info messages are handled one at a time: the first
 * creates the roles and objects and advances the step, and each one requests a resync. Reconnect
 * and login handlers log in again and resync according to the current step, while GameSeverChecker
 * blocks the screen when the server stops echoing.
 */
namespace Ixvirex
{
    using Ixvirex.Networking;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Events;

    internal class MultiPlay : MonoBehaviour, IModeLogic
    {
        /// <summary>
        /// True while ClientData_player_info_co is running; later calls wait on it so that two
        /// handlers never overlap.
        /// </summary>
        private bool mIsHandlingPlayerInfo;
        /// <summary>
        /// Makes sure roles and objects are created only on the first player-info message.
        /// </summary>
        private bool mAlreadyCreateObjects;
        /// <summary>
        /// Its Init runs from Init_co and its OnDestroy from this class's OnDestroy.
        /// </summary>
        protected GameSeverChecker mSeverChecker = new GameSeverChecker();

        public MultiPlay()
        {
        }

        protected virtual void Awake()
        {
        }

        protected virtual void OnDestroy()
        {
            // Removes every handler that Init_co adds. If Init_co never ran, removing a handler
            // that was never added does nothing.
            this.mSeverChecker.OnDestroy();
            ClientData.Instance.Socket_PlayerInfo -= new Action(this.Event_Socket_PlayerInfo);
            ClientData.Instance.Socket_GameBegin -= new Action<SGameBegin>(this.Event_Socket_GameBegin);
            ClientData.Instance.Socket_GameEnd -= new System.Action(this.Event_Socket_GameEnd);
            GameNetwork.Event_LoadSceneFinished -= new Action<int>(this.Event_LoadSceneFinished);
            ClientData.Instance.Socket_ConnectInfo -= new UnityAction<int, string>(this.Event_Socket_ConnectInfo);
            ClientData.Instance.Socket_LoginResult -= new UnityAction<LoginResult, string[]>(this.Event_Socket_LoginResult);
            ClientData.Instance.Event_SocketReconnectResult -= new Action<bool>(this.Event_Socket_ReconnectResult);
            Application.runInBackground = false;
        }

        /// <summary>
        /// StepSetter is supplied from outside and is null-checked before each use here.
        /// </summary>
        public System.Action<GameLogic.Step> StepSetter { get; set; }

        public System.Func<GameLogic.Step> StepGetter { get; set; }

        protected virtual void Start()
        {
        }

        public virtual IEnumerator Init_co()
        {
            // Subscriptions happen here rather than in Awake, so events before Init_co runs are
            // not handled.
            this.mSeverChecker.Init();
            ClientData.Instance.Socket_PlayerInfo += new Action(this.Event_Socket_PlayerInfo);
            ClientData.Instance.Socket_GameBegin += new Action<SGameBegin>(this.Event_Socket_GameBegin);
            ClientData.Instance.Socket_GameEnd += new System.Action(this.Event_Socket_GameEnd);
            GameNetwork.Event_LoadSceneFinished += new Action<int>(this.Event_LoadSceneFinished);
            ClientData.Instance.Socket_ConnectInfo += new UnityAction<int, string>(this.Event_Socket_ConnectInfo);
            ClientData.Instance.Socket_LoginResult += new UnityAction<LoginResult, string[]>(this.Event_Socket_LoginResult);
            ClientData.Instance.Event_SocketReconnectResult += new Action<bool>(this.Event_Socket_ReconnectResult);
            yield return null;
        }

        private void Event_Socket_GameEnd()
        {
            if (this.StepSetter != null)
            {
                this.StepSetter(GameLogic.Step.GameOver);
            }
        }

        protected virtual void Update()
        {
            // The checker is polled every frame; it does nothing until NeedCheck is turned on.
            this.mSeverChecker.CheckGameServer();
        }

        public virtual IEnumerator Start_co()
        {
            // Starts the timer from the room's time; subclasses may override this after the base
            // startup.
            StageTimer.TimeModel.Time = ClientData.Instance.GameRoom.Time;
            yield return null;
            // Pathfinding setup and skill-hint loading are started without waiting, so Start_co
            // ends right after launching them.
            base.StartCoroutine(AStarPathFindingMain.Create(ClientData.Instance.GameRoom.Map));
            base.StartCoroutine(this.LoadSkillHint());
        }

        /// <summary>
        /// Loads and instantiates the hint prefab, then polls once per second for the local
        /// player's skills. The loop waits while the player id is 0 and retries after any
        /// exception, such as a missing role entry or an empty skill list. Once the skills are
        /// found, the instance goes to UIManager and the skills go to its hint UI.
        /// </summary>
        private IEnumerator LoadSkillHint()
        {
            string path = "Prefabs/Tutorials/TutorialSkillHint";
            ResourceRequest loadReq = Res.LoadAsyc<GameObject>(path);
            yield return loadReq;
            if (loadReq.isDone && (loadReq.asset != null))
            {
                GameObject obj = loadReq.asset as GameObject;
                GameObject tempObj = Instantiate(obj);
                string[] skills = null;
                while (skills == null)
                {
                    int roleId = MonoSingletonBase<CharacterStatus>.Instance.MinePlayerID;
                    if (roleId != 0)
                    {
                        try
                        {
                            GameRoleData data = ClientData.Instance.GameRoom.RoleInfo[roleId];
                            // Only the first list in BattleSkillList is used.
                            skills = data.BattleSkillList[0].ToArray();
                        }
                        catch (Exception ex)
                        {
                            DebugHelper.LogError("LoadSkillHint failed : " + ex.Message);
                            DebugHelper.LogError("LoadSkillHint failed : " + ex.Message);
                            DebugHelper.LogError("LoadSkillHint failed : " + ex.Message);
                        }
                    }
                    // The wait runs even after skills are found, so the hint appears at least 1
                    // second after the prefab loads.
                    yield return new WaitForSeconds(1f);
                }
                MonoSingletonBase<UIManager>.Instance.LoadSkillHint(tempObj.GetComponent<RectTransform>());
                MonoSingletonBase<UIManager>.Instance.SkillHintUI.Initial(skills);
            }
            else
            {
                DebugHelper.LogErrorFormat("顯示技能說明UI失敗，找不到 {0}", new object[] { path });
            }
        }
        private void Event_Socket_PlayerInfo()
        {
            base.StartCoroutine(this.ClientData_player_info_co());
        }

        /// <summary>
        /// Player-info messages are serialised: a later message spins frame by frame until the
        /// earlier one clears the flag.
        /// </summary>
        private IEnumerator ClientData_player_info_co()
        {
            while (this.mIsHandlingPlayerInfo)
            {
                yield return null;
            }
            this.mIsHandlingPlayerInfo = true;
            if (!this.mAlreadyCreateObjects)
            {
                // Creation order is local role, then the other roles, then objects, each finishing
                // before the next. The step moves to Player_Info only after all three.
                yield return null;
                yield return base.StartCoroutine(GameLogic.CreateMineRole_co(false));
                yield return base.StartCoroutine(GameLogic.PreCreateOtherRole_co());
                yield return base.StartCoroutine(GameLogic.PreCreateObjects_co());
                this.mAlreadyCreateObjects = true;
                if (this.StepSetter != null)
                {
                    this.StepSetter(GameLogic.Step.InitGameEnvirnment_Player_Info);
                }
            }
            // Runs on every player-info message, including repeats after creation: it resets KD,
            // creates connection tracking and requests a resync.
            ClientData.Instance.ResetKD();
            GameConnectionTracking.Create(base.gameObject);
            this.RequireSyncData();
            this.mIsHandlingPlayerInfo = false;
        }

        /// <summary>
        /// Asks the server for player info and turns on echo checking. It then tells other clients
        /// this rid has loaded the scene and sends them the local role info.
        /// </summary>
        private void RequireSyncData()
        {
            NetworkManager.Instance.WriteSocket("player_info");
            this.mSeverChecker.NeedCheck = true;
            GameNetwork.RPC(0, "RPC_LoadSceneFinished", GSRPCMode.Others, new object[] { GameNetwork.MyRid });
            this.SendMyRoleInfo();
        }

        private void SendMyRoleInfo()
        {
            Hashtable playerData = this.CreatePlayerData(GameNetwork.MyRid);
            GameNetwork.RPC("RPC_RoleInfo", GSRPCMode.Others, new object[] { MiniJSON.Encode(playerData) });
        }

        /// <summary>
        /// Returns null if there is no CharacterStatus or no object for the player. Otherwise it
        /// returns PlayerID, plus AttackType, ActState and RolePose as ints when a network frame
        /// exists, e.g. {PlayerID: 7, AttackType: 1, ActState: 0, RolePose: 2}.
        /// </summary>
        private Hashtable CreatePlayerData(int _playerID)
        {
            if (MonoSingletonBase<CharacterStatus>.Instance == null)
            {
                return null;
            }
            if (MonoSingletonBase<CharacterStatus>.Instance.GetPlayerObj(_playerID) == null)
            {
                return null;
            }
            Hashtable ht = new Hashtable();
            ht.Add("PlayerID", _playerID);
            NetworkFrame nf = MonoSingletonBase<CharacterStatus>.Instance.GetNetworkFrame(_playerID);
            if (nf != null)
            {
                ht.Add("AttackType", (int) nf.CurrentAttackType);
                ht.Add("ActState", (int) nf.CurrentActionState);
                ht.Add("RolePose", (int) nf.CurRolePose);
            }
            return ht;
        }

        private void Event_Socket_GameBegin(SGameBegin _data)
        {
            if (this.StepSetter != null)
            {
                this.StepSetter(GameLogic.Step.GameBegin);
            }
        }

        /// <summary>
        /// When GameNetwork reports a finished scene load, the local role and skill item state are
        /// sent again to the other clients.
        /// </summary>
        private void Event_LoadSceneFinished(int _rid)
        {
            this.SendMyRoleInfo();
            this.SendMySkillInfo();
        }

        private void SendMySkillInfo()
        {
            if (MonoSingletonBase<SkillManager>.Instance != null)
            {
                ArrayList skillItemData = this.CreateMySkillItemData();
                GameNetwork.RPC("RPC_SkillItemInfo", GSRPCMode.Others, new object[] { MiniJSON.Encode(skillItemData) });
            }
        }

        /// <summary>
        /// Collects only skill items owned by the local player. Position is stored as [x, y, z]
        /// under "Pt" and rotation as quaternion [x, y, z, w] under "Rt", next to the short-keyed
        /// ids, lifetime, HP, weapon index and server-object flag.
        /// </summary>
        private ArrayList CreateMySkillItemData()
        {
            ArrayList arr = new ArrayList();
            foreach (SkillItemBase skillItemBase in MonoSingletonBase<SkillManager>.Instance.SkillItemCollect.Values)
            {
                if (skillItemBase.UserID == MonoSingletonBase<CharacterStatus>.Instance.MinePlayerID)
                {
                    Hashtable ht = new Hashtable();
                    ht.Add("U", skillItemBase.UserID);
                    ht.Add("IID", skillItemBase.SkillItemRID);
                    ht.Add("KID", skillItemBase.SkillID);
                    ht.Add("T", skillItemBase.LifeTime);
                    ht.Add("H", skillItemBase.HP);
                    ht.Add("WI", skillItemBase.WeaponIndex);
                    ArrayList posArr = new ArrayList();
                    posArr.Add(skillItemBase.transform.position.x);
                    posArr.Add(skillItemBase.transform.position.y);
                    posArr.Add(skillItemBase.transform.position.z);
                    ht.Add("Pt", posArr);
                    ArrayList rotArr = new ArrayList();
                    rotArr.Add(skillItemBase.transform.rotation.x);
                    rotArr.Add(skillItemBase.transform.rotation.y);
                    rotArr.Add(skillItemBase.transform.rotation.z);
                    rotArr.Add(skillItemBase.transform.rotation.w);
                    ht.Add("Rt", rotArr);
                    ht.Add("SO", skillItemBase.IsServerObject);
                    arr.Add(ht);
                }
            }
            return arr;
        }

        /// <summary>
        /// Builds one entry per zone with its key under "i" and its durability under "h"; the list
        /// is empty if ZoneManager is absent.
        /// </summary>
        private ArrayList CreateMapData()
        {
            ArrayList arrList = new ArrayList();
            if (ZoneManager.Instance != null)
            {
                foreach (KeyValuePair<int, ZoneBase> keyValuePair in ZoneManager.Instance.Table)
                {
                    Hashtable table = new Hashtable();
                    table.Add("i", keyValuePair.Key);
                    table.Add("h", keyValuePair.Value.Durability);
                    arrList.Add(table);
                }
            }
            return arrList;
        }

        /// <summary>
        /// A successful reconnect during LogicInit resends the transition-complete signal, and one
        /// during Player_Info repeats RequireSyncData. Other steps, and failed reconnects, do
        /// nothing here; the checker handles the NeedCheck flag itself.
        /// </summary>
        private void Event_Socket_ReconnectResult(bool _isSuccess)
        {
            if (GameLogic.IsSingleMode)
            {
                DebugHelper.LogErrorFormat("MultiPlay.Socket_ReconnectResult 不該是這狀態... {0}", new object[] { ClientData.Instance.GameRoom.NetworkType });
            }
            else if (_isSuccess)
            {
                switch (this.StepGetter())
                {
                    case GameLogic.Step.InitGameEnvirnment_LogicInit:
                        GameLoading.SendTransitionComplete();
                        break;

                    case GameLogic.Step.InitGameEnvirnment_Player_Info:
                        this.RequireSyncData();
                        break;
                }
            }
        }

        /// <summary>
        /// Connect info outside single mode starts a login with 3 and an empty argument array; the
        /// result arrives in Event_Socket_LoginResult.
        /// </summary>
        private void Event_Socket_ConnectInfo(int _result, string _msg)
        {
            if (GameLogic.IsSingleMode)
            {
                DebugHelper.LogErrorFormat("MultiPlay.GameLogin_ConnectInfo 不該是這狀態... {0}", new object[] { ClientData.Instance.GameRoom.NetworkType });
            }
            else
            {
                ClientData.Instance.StartLogin(3, new string[0]);
            }
        }

        /// <summary>
        /// A Done login requests the player's initial data again. Any other result is only logged.
        /// </summary>
        private void Event_Socket_LoginResult(LoginResult _result, string[] _msgs)
        {
            if (GameLogic.IsSingleMode)
            {
                DebugHelper.LogErrorFormat("MultiPlay.GameLogin_Result 不該是這狀態... {0}", new object[] { ClientData.Instance.GameRoom.NetworkType });
            }
            else if (_result == LoginResult.Done)
            {
                LoggerBase<Dean>.WarningFormat("InGame Reconnect Success!!", new object[0]);
                NetworkManager.Instance.WriteSocket("get_player_initial_data");
            }
            else
            {
                DebugHelper.Log(ClientData.Instance.GameRoom.NetworkType + " GameLogin Failed " + _result);
            }
        }

        /// <summary>
        /// Watches the server echo time. Checking is off until RequireSyncData turns it on, goes
        /// off on game end or reconnect start, and follows the result when a reconnect ends.
        /// </summary>
        internal class GameSeverChecker
        {
            private bool mNeedCheck;

            public bool NeedCheck
            {
                get
                {
                    return this.mNeedCheck;
                }
                set
                {
                    this.mNeedCheck = value;
                }
            }

            public void Init()
            {
                // In single mode nothing is subscribed, and the error is logged.
                if (GameLogic.IsSingleMode)
                {
                    DebugHelper.LogErrorFormat("這模式怎會用到 GameSeverChecker ? {0}", new object[] { ClientData.Instance.GameRoom.GameMode });
                }
                else
                {
                    ClientData.Instance.Socket_GameEnd += new System.Action(this.OnGameEnd);
                    ClientData.Instance.Event_SocketReconnectStart += new System.Action(this.OnSocketReconnectStart);
                    ClientData.Instance.Event_SocketReconnectResult += new System.Action<bool>(this.OnSocketReconnectResult);
                }
            }

            public void OnDestroy()
            {
                ClientData.Instance.Socket_GameEnd -= new System.Action(this.OnGameEnd);
                ClientData.Instance.Event_SocketReconnectStart -= new System.Action(this.OnSocketReconnectStart);
                ClientData.Instance.Event_SocketReconnectResult -= new System.Action<bool>(this.OnSocketReconnectResult);
            }

            /// <summary>
            /// Fires only while NeedCheck and ClientData.IsCheckEcho are both true. For example,
            /// with LastEchoTime 100 and Time.time 121, the gap of 21 exceeds 20 seconds. A
            /// blocking message then offers only a Yes button.
            /// </summary>
            public void CheckGameServer()
            {
                if (this.NeedCheck)
                {
                    if (ClientData.Instance.IsCheckEcho)
                    {
                        if (Time.time - ClientData.Instance.LastEchoTime > 20f)
                        {
                            DebugHelper.Log("[GameServer No Response...Plz Restart APP.]");
                            string title = Localization.GetFormat("錯誤代碼/標題/{0}", new object[] { "C0018" });
                            string content = Localization.GetFormat("錯誤代碼/{0}", new object[] { "C0018" });
                            string yesText = Localization.GetFormat("介面文字/確認", new object[0]);
                            UnityAction onYes = delegate {
                                // Confirming leaves the game for the Launcher scene.
                                SceneSwitch.SwitchTo("Launcher", "GameSignalUI, CheckGameServer");
                            };
                            MonoSingletonBase<UIManager>.Instance.MessageUI.BlockScreenMsg(GameMessageUI.emGameMsgType.OnlyYes, title, content, yesText, onYes, string.Empty, null, null, 0f);
                            // Turning the flag off makes the message show once rather than every
                            // frame.
                            this.mNeedCheck = false;
                        }
                    }
                }
            }

            private void OnGameEnd()
            {
                this.mNeedCheck = false;
            }

            private void OnSocketReconnectStart()
            {
                this.mNeedCheck = false;
            }

            private void OnSocketReconnectResult(bool _isSuccess)
            {
                this.mNeedCheck = _isSuccess;
            }
        }
    }
}
