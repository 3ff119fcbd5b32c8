/*
 * Runs a single-player stage as an IModeLogic component. Init_co hooks the stage time-up and
 * socket connect-info events. Start_co builds bots, monsters, the player's role, preloaded objects
 * and pathfinding, plays the opening drama and title, then resets and starts the stage timer. When
 * time runs out the step becomes GameOver and Endding_co reports the result to the server with
 * game_finish, refreshes player data and picks a lobby page from the victory value, the player's
 * choice and the tutorial state. StepSetter and StepGetter are supplied by the owner, and
 * StepSetter is null-checked before each use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.Events;
using Ixvirex.UI.LevelUp;
using Ixvirex.UI;
using JsonFx.Json;
using System.Linq;

namespace Ixvirex
{
    /// <summary>
    /// The owner should run Init_co before Start_co, so the time-up handler is attached before
    /// Start_co resets and resumes the timer.
    /// </summary>
    class SinglePlay : MonoBehaviour, IModeLogic
    {
        /// <summary>
        /// The timer event is static and ClientData is a shared instance, so both outlive this
        /// component; the handlers added in Init_co are removed here so they cannot fire after it
        /// is destroyed.
        /// </summary>
        void OnDestroy()
        {
            StageTimer.Event_StageTimeUp -= UIManager_Event_StageTimeUp;
            ClientData.Instance.Socket_ConnectInfo -= GameLogin_ConnectInfo;
        }

        /// <summary>
        /// Stores the player's energy in hp_keeping, truncated by the int cast, before Endding_co
        /// starts, because GetResult_co sends GameStatus to the server.
        /// </summary>
        void UIManager_Event_StageTimeUp()
        {
            if (StepSetter != null)
                StepSetter(GameLogic.Step.GameOver);

            ClientData.Instance.GameStatus.hp_keeping = (int)CharacterStatus.Instance.GetPlayerEnergy(ClientData.Instance.GameRoom.Rid, 0, false);

            StartCoroutine(Endding_co());
        }

        private IEnumerator LoadSkillHint()
        {
            string skillHintPrefab = "Prefabs/Tutorials/TutorialSkillHint";
            // The coroutine waits on the async request, so the asset is only checked after loading
            // has finished.
            ResourceRequest loadReq = Res.LoadAsyc<GameObject>(skillHintPrefab);
            yield return loadReq;
            // 讀取完成
            if (loadReq.isDone && loadReq.asset != null)
            {
                GameObject loadAsset = loadReq.asset as GameObject;
                GameObject _tempObj = Instantiate(loadAsset);

                // The player's skill list is copied to an array before the hint UI is attached and
                // initialised with it.
                var skills = ClientData.Instance.GameRoom.GetMySkillList().ToArray();
                UIManager.Instance.LoadSkillHint(_tempObj.GetComponent<RectTransform>());
                UIManager.Instance.SkillHintUI.Initial(skills);
            }
            else
            {
                DebugHelper.LogErrorFormat("顯示技能說明UI失敗，找不到 {0}", skillHintPrefab);
            }
        }

        /// <summary>
        /// Ignores _result and _msg. In single mode it always calls StartLogin(2); in any other
        /// mode it only logs.
        /// </summary>
        void GameLogin_ConnectInfo(int _result, string _msg)
        {
            if (!GameLogic.IsSingleMode)
            {
                DebugHelper.LogErrorFormat("SinglePlay.GameLogin_ConnectInfo 不該是這狀態... {0}", ClientData.Instance.GameRoom.NetworkType);
                return;
            }

            ClientData.Instance.StartLogin(2);
        }

        /// <summary>
        /// IsSucceed reflects the server reply. Within it, victory 0 means a lost stage, 1 a won
        /// stage, and any other value is logged and sends the player back to the lobby.
        /// </summary>
        private IEnumerator Endding_co()
        {
            BotManager.Shutdown();

            // 與server端做單人場結算
            Coroutine getResultCo = StartCoroutine(GetResult_co());
            yield return getResultCo;

            // Assets are flagged for unloading before any of the BackToLobby calls below.
            SceneSwitch.UnloadAssetNextSwitch();

            // 核對前進成功或失敗
            if(ClientData.Instance.GameFinish.IsSucceed == true)
            {
                // 失敗
                if (ClientData.Instance.GameFinish.victory == 0)
                {
                    SinglePlayUI ui = UIManager.Instance.gameObject.GetComponentInChildren<SinglePlayUI>();
                    // The player's choice on the failed screen is kept in FailedResult and only
                    // read after the level-up and data refresh have finished.
                    yield return ui.ShowFailed();

                    if (ClientData.Instance.LevelUP != null)
                    {
                        LevelUpMain lvUp = LevelUpMain.Create(ClientData.Instance.LevelUP);
                        if (lvUp != null)
                        {
                            yield return lvUp.Wait();
                        }
                    }

                    // Player data is reloaded from the server before leaving, so the lobby page
                    // opens with post-stage values.
                    yield return StartCoroutine(RefreshData_co());

                    if(TutorialSwitch.IsTutorialCompleted())
                    {
                        // Confirm and TryAgain both return to the chapter page for the same
                        // section. AbilityUp and WeaponUp open an upgrade page for a role. Any
                        // other value goes to the main lobby.
                        switch (ui.FailedResult)
                        {
                            case SinglePlayFailedUI.ResulType.Confirm:
                            case SinglePlayFailedUI.ResulType.TryAgain:
                                var info = ClientData.Instance.GameRoom.SinglePlayInfo;
                                SceneSwitch.BackToLobby(LobbyPage.SinglePlayChapter, info.誰的關卡, info.關卡章, info.關卡節);
                                break;
                            case SinglePlayFailedUI.ResulType.AbilityUp:
                                var gr1 = ClientData.Instance.GameRoom;
                                // The role opened is the first entry in the room's RoleList for
                                // this player's rid, used as a key into Roles.
                                string roleKey1 = gr1.RoleInfo[gr1.Rid].RoleList[0];
                                {
                                    var role = ClientData.Instance.Roles[roleKey1];
                                    SceneSwitch.BackToLobby(LobbyPage.MembersSkillUpgrade, role);
                                }
                                break;
                            case SinglePlayFailedUI.ResulType.WeaponUp:
                                var gr2 = ClientData.Instance.GameRoom;
                                string roleKey2 = gr2.RoleInfo[gr2.Rid].RoleList[0];
                                {
                                    var role = ClientData.Instance.Roles[roleKey2];
                                    SceneSwitch.BackToLobby(LobbyPage.MembersWeaponSelect, role);
                                }
                                break;
                            default:
                                SceneSwitch.BackToLobby(LobbyPage.Main);
                                break;

                        }
                    }
                    else
                    {
                        TutorialSwitch.ToTutorialLobbyAfterSinglePlay();
                    }
                }
                // 成功
                else if(ClientData.Instance.GameFinish.victory == 1)
                {
                    Data_Single_Section_2 scetionData = ClientData.Instance.GameRoom.SinglePlayInfo;

                    // 劇本
                    TinyDrama drama = UIManager.Instance.GetComponentInChildren<TinyDrama>();

                    // The section's drama JSON holds its ending script under "ed". The prefix
                    // joins owner, chapter and section, so owner A, chapter 1, section 2 gives
                    // "A/1/2/".
                    Hashtable dramaHt = MiniJSON.ToHashtable(scetionData.劇情);
                    if (dramaHt != null)
                    {
                        string prefix = string.Format("{0}/{1}/{2}/", scetionData.誰的關卡, scetionData.關卡章, scetionData.關卡節);
                        ArrayList scriptArr = dramaHt.GetArrayList("ed");
                        yield return StartCoroutine(drama.Go_co(scriptArr, prefix));
                    }
                    else
                        LoggerBase<Solrenia>.LogFormat("沒有對應的劇本 : {0}/{1}/{2}/", scetionData.誰的關卡, scetionData.關卡章, scetionData.關卡節);

                    if (ClientData.Instance.LevelUP != null)
                    {
                        LevelUpMain lvUp = LevelUpMain.Create(ClientData.Instance.LevelUP);
                        if (lvUp != null)
                        {
                            yield return lvUp.Wait();
                        }
                    }

                    // On a win the order differs from a loss: the ending drama and level-up come
                    // first, then the success screen.
                    SinglePlayUI ui = UIManager.Instance.gameObject.GetComponentInChildren<SinglePlayUI>();
                    yield return ui.ShowSucceed();

                    yield return StartCoroutine(RefreshData_co());

                    if ( TutorialSwitch.IsTutorialCompleted() )
                    {
                        // The next section is looked up from the stage just played, and its role,
                        // chapter and section open in the chapter page.
                        StageData nextSection = ClientData.Instance.Stages.GetNextSection(ClientData.Instance.GameRoom.SinglePlayInfo);
                        SceneSwitch.BackToLobby(LobbyPage.SinglePlayChapter, nextSection.Role, nextSection.Chapter, nextSection.Section);
                    }
                    else
                    {
                        TutorialSwitch.ToTutorialLobbyAfterSinglePlay();
                    }
                    
                }
                // 預期外的result
                else
                {
                    // This branch covers any victory value other than 0 or 1.
                    LoggerBase<Solrenia>.Error("預期外的結果 : ", ClientData.Instance.GameFinish.victory);
                    // 回主選單
                    if( TutorialSwitch.IsTutorialCompleted() )
                        SceneSwitch.BackToLobby(LobbyPage.Main);
                    else
                        TutorialSwitch.ToTutorialLobbyAfterSinglePlay();
                }
            }
            else
            {
                // When the server request itself failed, the error is shown and the player always
                // returns to the main lobby, without the tutorial check.
                ErrorHandler.Handler errHandle = ErrorHandler.ShowError(ClientData.Instance.GameFinish);
                yield return errHandle.Wait();
                SceneSwitch.BackToLobby(LobbyPage.Main);
            }
        }

        /// <summary>
        /// The listener is added before the command is sent, so a quick reply cannot be missed. The
        /// loop then checks once per frame until the callback sets cmdArrived.
        /// </summary>
        private IEnumerator GetResult_co()
        {
            // 取得GameFinish ACK
            bool cmdArrived = false;
            UnityAction<int> waitFinish = _bit => { cmdArrived = true; };
            ClientData.Instance.Socket_GameFinish += waitFinish;

            CGameFinish finishData = new CGameFinish();
            finishData.mode = (int)ClientData.Instance.GameRoom.GameMode;
            // The score array order is my team first, then the foe.
            finishData.score = new int[] { UIManager.Instance.ScoreUI.MyTeamScore, UIManager.Instance.ScoreUI.FoeScore };

            // ReadyParam is called on GameStatus before it is attached to the finish payload.
            ClientData.Instance.GameStatus.ReadyParam();
            finishData.gameStatus = ClientData.Instance.GameStatus;
            finishData.item_consume = ItemManager.Instance.CFinishItemConsume();

            // The command is the word game_finish, a space, then the JSON payload.
            var cmd = "game_finish " + JsonTools.ToJson(finishData);
            SocketRequestFactory.Create(SocketReqMode.Important, cmd).Send();

            while(!cmdArrived)
                yield return null;

            ClientData.Instance.Socket_GameFinish -= waitFinish;

            RequestBase.HideUI();
        }

        private IEnumerator RefreshData_co()
        {
            // The wait handle is registered before the request is sent, matching the ordering in
            // GetResult_co.
            ClientData.WaitUnit waitUnit = ClientData.Instance.WaitCommand("get_player_initial_data");
            var cmdString = "get_player_initial_data";
            SocketRequestFactory.Create(SocketReqMode.Important, cmdString)
                                .Send();

            yield return waitUnit.Wait();
            RequestBase.HideUI();
        }

        /// <summary>
        /// Assigned by the owning game logic; it may be null, so every caller here checks it first.
        /// </summary>
        public Action<GameLogic.Step> StepSetter
        {
            get;
            set;
        }

        public Func<GameLogic.Step> StepGetter
        {
            get;
            set;
        }

        
        public IEnumerator Init_co()
        {
            ClientData.Instance.Socket_ConnectInfo += GameLogin_ConnectInfo;
            StageTimer.Event_StageTimeUp += UIManager_Event_StageTimeUp;

            // Only when the user's tutorial flag is 1 does the timer report every 30 time units to
            // analytics.
            if (ClientData.Instance.UserData.tutorial == 1)
            {
                StageTimer.TimeModel.PeriodTime = 30;
                StageTimer.TimeModel.PeriodReport += SendPeriodEventToGA;
            }
            yield return null;
        }


        void SendPeriodEventToGA( StageTimer.IModel _m )
        {
            // Time is split into minutes and seconds without zero padding: 95 gives "1:35" and 65
            // gives "1:5".
            string period = String.Format("{0}:{1}", (int)(_m.Time / 60), (int)(_m.Time % 60));
            GoogleAnalyticsHelper.LogEvent("[新手]單人遊戲場景", period);
        }

        public IEnumerator Start_co()
        {
            if (StepSetter != null)
                StepSetter(GameLogic.Step.InitGameEnvirnment_Player_Info);

            // Bot and monster creation run alongside the drama and loading below and are only
            // joined just before the timer starts.
            Coroutine botCreateCo = StartCoroutine(BotManager.Create_Co());
            Coroutine monsterCreateCo = StartCoroutine(MonsterManager.Create_Co());
            yield return null;   // 一定要wait frame
            
            // 玩家資訊(劇情...等...)
            var scetionData = ClientData.Instance.GameRoom.SinglePlayInfo;
            TinyDrama drama = UIManager.Instance.GetComponentInChildren<TinyDrama>();
            // 進場劇情 + 玩家資訊
            Coroutine dramaCo = StartCoroutine(drama.Go_co(scetionData.劇情, "op"));
            // 我方Role
            yield return StartCoroutine(GameLogic.CreateMineRole_co(true));
            // 預先設定物件
            yield return StartCoroutine( GameLogic.PreCreateObjects_co() );
            yield return null;
            // Pathfinding setup and the skill hint load that follows are started without being
            // awaited.
            StartCoroutine( AStarPathFindingMain.Create( ClientData.Instance.GameRoom.Map));

            // 讀取技能說明UI
            StartCoroutine(LoadSkillHint());

            // A fixed three-second wait runs before waiting for the opening drama to finish.
            yield return new WaitForSeconds(3);
            
            // 等待劇情
            yield return dramaCo;
            
            // 顯示關卡名稱
            SinglePlayUI ui = UIManager.Instance.gameObject.GetComponentInChildren<SinglePlayUI>();
            string roleName = ClientData.Instance.GameRoom.SinglePlayInfo.誰的關卡;
            string stageName = ClientData.Instance.GameRoom.SinglePlayInfo.ILocal.Scetion;

            // The stage title shows the section owner and the localized section name, and the
            // coroutine waits until it is done.
            yield return StartCoroutine(ui.ShowTitle_co(roleName,stageName));

            yield return botCreateCo;
            yield return monsterCreateCo;

            // The timer is reset to the room's time and then resumed, so the time-up event can
            // only fire from this point on.
            StageTimer.TimeModel.Reset(ClientData.Instance.GameRoom.Time);
            StageTimer.TimeModel.Resume();

            BotManager.Launch();
            MonsterManager.Launch();

            // GameBegin is set only after bots and monsters are launched.
            if (StepSetter != null)
                StepSetter(GameLogic.Step.GameBegin);

            // While the tutorial is not completed, the skill hint panel opens at game start.
            if( ! TutorialSwitch.IsTutorialCompleted() )
                UIManager.Instance.SkillHintUI.Open();

        }
    }
}
