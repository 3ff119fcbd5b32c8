/*
 * A static registry and coordinator for the match's AI bots. InitialData picks AI tables for ally
 * slots 2-4 and foe slots 5-8, then writes the generated role data into the room's role info.
 * Create_Co clears the bot state and runs BotGenerator with that data, and
 * CharacterAICreateCompleted fills the bot dictionaries and team lists. Launch may be called
 * before creation finishes: a flag defers it until completion, which then calls Launch again. Once
 * launched, the bots' behavior trees are ticked manually from a coroutine on a lazily created host
 * object, and OnDestroy of that host clears all static state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using Ixvirex.AI;
using Ixvirex.AI.Bots;

namespace Ixvirex
{
    /// <summary>
    /// AI數據集合, 方便其它模塊快速提取與查詢AI 數據
    /// </summary>
    public class BotManager : MonoBehaviour
    {
        /// <summary>
        /// The number of frames yielded between manual behavior ticks. With 1, trees tick once per
        /// frame.
        /// </summary>
        const int SKIPPED_FRAMES = 1;

        /// <summary>
        /// A host component created on demand by CheckInstance to run coroutines. It is reset to
        /// null in OnDestroy.
        /// </summary>
        private static BotManager mInstance;

        //Parameter : CreateBot
        private static int mTotalAllies;
        /// <summary>
        /// Set by InitialData as the remaining count plus the number of ace tables, then passed to
        /// BotGenerator as the number of bots to pool.
        /// </summary>
        private static int mTotalFoes;

        private static Coroutine mTickingRoutine;

        // Event
        public static event System.Action<int, int, float> Event_UnderAttack;

        /// <summary>
        /// Raised by SetAimPoint with a player id and an aim point.
        /// </summary>
        public static event System.Action<int,Vector3> Event_UpdateAimPoint;

        private static void CheckInstance()
        {
            if (mInstance == null)
            {
                GameObject obj = new GameObject("BotManager");
                mInstance = obj.AddComponent<BotManager>();
            }
        }

        #region Function
        /// <summary>
        /// A snapshot of the room's role info taken at the end of InitialData. BotGenerator reads
        /// role data from it.
        /// </summary>
        private static Dictionary<int, GameRoleData> mGameRoomRoleDatas = new Dictionary<int, GameRoleData>();
        private static Dictionary<int, IBotData> mBotDatas = new Dictionary<int, IBotData>();
        /// <summary>
        /// Team id 1 goes to mTeam1Datas and any other team id goes to mTeam2Datas. The local entry
        /// added by CombineMyData also lands in team 1.
        /// </summary>
        private static List<IBotData> mTeam1Datas = new List<IBotData>();
        private static List<IBotData> mTeam2Datas = new List<IBotData>();

        private static Dictionary<int, Data_Character_AI> mCharacterAITables = new Dictionary<int, Data_Character_AI>();
        private static Dictionary<int, BotMain> mBehaviorControlDatas = new Dictionary<int, BotMain>();

        /// <summary>
        /// Maps a role id to the cover object it holds. A null value means the cover was released.
        /// </summary>
        private static Dictionary<int, GameObject> mCoverPointCaptureDatas = new Dictionary<int, GameObject>();

        private static bool mIsLoaded;
        /// <summary>
        /// Set by Launch and read when creation completes, so a Launch that arrives early is not
        /// lost.
        /// </summary>
        private static bool mIsRequiredLaunch;

        #region Public Parameter
        public static Dictionary<int, IBotData> BotDatas
        {
            get { return mBotDatas; }
        }
        public static List<IBotData> Team1Datas
        {
            get { return mTeam1Datas; }
        }
        public static List<IBotData> Team2Datas
        {
            get { return mTeam2Datas; }
        }
        public static Dictionary<int, GameObject> CoverPointCaptureStatus
        {
            get { return mCoverPointCaptureDatas; }
        }
        #endregion
        #endregion

        #region Monobehaivor Function
        /// <summary>
        /// Assigns AI tables to slots. Ace tables fill slots first, in order, and remaining slots
        /// draw randomly from the remaining tables. Each chosen table's role data is added to the
        /// room's role info under its slot id. Dictionary.Add throws if the room already holds that
        /// id.
        /// </summary>
        public static void InitialData(int _remainAllies, int _remainFoes
            , List<Data_Character_AI> _aceAlliesTables
            , List<Data_Character_AI> _remainAlliesTables
            , List<Data_Character_AI> _aceFoesTables
            , List<Data_Character_AI> _remainFoesTables
        )
        {
            int aceAllies = _aceAlliesTables.Count;
            int aceFoes = _aceFoesTables.Count;
            int remainAllies = _remainAlliesTables.Count;
            int remainFoes = _remainFoesTables.Count;

            // For example, _remainAllies 1 with 2 ace ally tables gives mTotalAllies 3.
            mTotalAllies = _remainAllies + aceAllies;
            mTotalFoes = _remainFoes + aceFoes;

            mCharacterAITables.Clear();

            var gameRoleDatas = ClientData.Instance.GameRoom.RoleInfo;

            // Seven values for bot names. Indexes 0-2 name allies and 3-6 name foes.
            var randomValues = Tools.GetRandomIntList(1, 50, 7);

            var playerLevel = ClientData.Instance.battleRole.Level;

            for (int i = 0; i < 3; i++)
            {
                // A value above 3 for allies or 4 for foes has no further effect, because only that
                // many slots are looped.
                if (i + 1 > mTotalAllies)
                {   //剩餘的將會以玩家去構建
                    break;
                }

                var rid = i + 2;
                var botname = Localization.GetFormat("AI隨機命名/{0}", randomValues[i]);
                // With 2 ace tables, slots 2 and 3 take them in order. Slot 4 draws from the
                // remaining tables, and the same table may be drawn for more than one slot.
                var isAce = i + 1 <= aceAllies;

                Data_Character_AI table = null;
                if (isAce)
                {   //A等玩家,優先處理

                    table = _aceAlliesTables[i];
                }
                else
                {
                    if (remainAllies > 0)
                    {   //用剩餘闖宮內隨機一位,作為補足以數量

                        var remainIndex = UnityEngine.Random.Range(0, remainAllies);
                        table = _remainAlliesTables[remainIndex];
                    }
                    else
                    {   //沒有可補足的,那就不產生
                        // The slot is left without role data, so BotGenerator skips it.
                        continue;
                    }
                }

                // Ally levels are capped by the local player's level: player 10 with table level
                // 15 gives 10. Foes below use the table level as is.
                var roleLevel = Mathf.Min(playerLevel, table.等級);

                gameRoleDatas.Add(rid, BotGenerator.CreateRoleData(table, 1, botname, roleLevel));
                mCharacterAITables.Add(rid, table);
            }

            for (int i = 0; i < 4; i++)
            {
                if (i + 1 > mTotalFoes)
                {   //剩餘的將會以玩家去構建
                    break;
                }

                var rid = i + 5;

                var randIndex = i + 3;
                var botname = Localization.GetFormat("AI隨機命名/{0}", randomValues[randIndex]);
                var isAce = i + 1 <= aceFoes;

                Data_Character_AI table = null;
                if (isAce)
                {   //A等玩家,優先處理

                    table = _aceFoesTables[i];
                }
                else if (remainFoes > 0)
                {   //沒有or不夠,那就用剩餘例外填滿

                    var remainIndex = UnityEngine.Random.Range(0, remainFoes);
                    table = _remainFoesTables[remainIndex];
                }
                else
                {   //沒有可補足的,那就不產生
                    continue;
                }

                gameRoleDatas.Add(rid, BotGenerator.CreateRoleData(table, 2, botname, table.等級));
                mCharacterAITables.Add(rid, table);
            }

            // Copied so that later changes to the room dictionary do not alter the data
            // BotGenerator reads.
            mGameRoomRoleDatas = new Dictionary<int, GameRoleData>(gameRoleDatas);
            ClientData.Instance.GameRoom.RoleInfo = gameRoleDatas;      //為了同步所以這邊也要使用RoomMsg.RoleInfo
        }

        /// <summary>
        /// Resets the load and launch flags and clears only the bot collections. Tables and role
        /// data from InitialData are kept for the generator.
        /// </summary>
        public static IEnumerator Create_Co()
        {
            mIsLoaded = false;
            mIsRequiredLaunch = false;

            CheckInstance();

            mBehaviorControlDatas.Clear();
            mBotDatas.Clear();
            mTeam1Datas.Clear();
            mTeam2Datas.Clear();

            // Must be assigned before Create starts, because Create reports its results only
            // through this callback at its end.
            BotGenerator.CreateCompletedCallback = CharacterAICreateCompleted;
            yield return mInstance.StartCoroutine(BotGenerator.Create(mInstance, mGameRoomRoleDatas, mCharacterAITables, mTotalAllies, mTotalFoes));
        }

        public static void Launch()
        {
            mIsRequiredLaunch = true;
            // Adds the local player's data under id 1 on every call, unless id 1 is already
            // present.
            CombineMyData();

            if (!mIsLoaded)
            {   //還沒創建完成, 那就先記著狀態, 由CharacterAICreateCompleted 來開啟Launch, 避免找不到資料問題
                return;
            }

            foreach (var item in mBehaviorControlDatas)
            {
                item.Value.Launch();
            }

            // Stops any previous ticking loop so the behavior manager is not ticked twice per
            // cycle.
            if (mTickingRoutine != null)
            {
                mInstance.StopCoroutine(mTickingRoutine);
            }
            mTickingRoutine = mInstance.StartCoroutine(mInstance.CustomBehaviorTicking());
        }

        public static void Shutdown()
        {
            foreach (var item in mBehaviorControlDatas)
            {
                item.Value.Shutdown();
            }

            if (mTickingRoutine != null)
            {
                mInstance.StopCoroutine(mTickingRoutine);
                mTickingRoutine = null;
            }
        }

        /// <summary>
        /// Merges externally created bot data by id. An id already present logs an error and is
        /// skipped. Team 1 goes to mTeam1Datas and every other team to mTeam2Datas.
        /// </summary>
        public static void CombineMonsterDatas(Dictionary<int, IBotData> _datas)
        {
            IBotData temp = null;
            foreach (var kvp in _datas)
            {
                var id = kvp.Key;
                var detail = kvp.Value;

                if (mBotDatas.TryGetValue(id, out temp))
                {
                    DebugHelper.LogErrorFormat("無法合併MonsterAIData -> BotManager : {0}", id);
                    continue;
                }

                mBotDatas.Add(id, detail);

                if (detail.Team == 1)
                {
                    if (!mTeam1Datas.Contains(detail))
                    {
                        mTeam1Datas.Add(detail);
                    }
                }
                else
                {
                    if (!mTeam2Datas.Contains(detail))
                    {
                        mTeam2Datas.Add(detail);
                    }
                }
            }
        }

        private static void CombineMyData()
        {
            // Id 1 holds the local player, built from CharacterStatus's entry 1.
            if (mBotDatas.ContainsKey(1))
            {
                return;
            }

            var status = MonoSingletonBase<CharacterStatus>.Instance;
            var cstempPvEData = new CharacterAIData(status.Table[1]);

            mBotDatas.Add(1, cstempPvEData);
            mTeam1Datas.Add(cstempPvEData);
        }
        #endregion

        #region Event
        /// <summary>
        /// Replaces both dictionaries with the generator's results. Entries added to mBotDatas
        /// earlier are dropped, while the team lists keep theirs. Afterwards it marks the bots
        /// loaded and runs any Launch that was requested early.
        /// </summary>
        private static void CharacterAICreateCompleted(Dictionary<int, BotMain> _behaviorControlDatas, Dictionary<int, IBotData> _detailDatas)
        {
            mBehaviorControlDatas = _behaviorControlDatas;
            mBotDatas = _detailDatas;

            foreach (var kvp in _detailDatas)
            {
                var id = kvp.Key;
                var detail = kvp.Value;

                if (detail.Team == 1)
                {
                    if (!mTeam1Datas.Contains(detail))
                    {
                        mTeam1Datas.Add(detail);
                    }
                }
                else
                {
                    if (!mTeam2Datas.Contains(detail))
                    {
                        mTeam2Datas.Add(detail);
                    }
                }
            }

            mIsLoaded = true;
            if (mIsRequiredLaunch)
            {
                Launch();
            }
        }
        #endregion

        // function 
        // 取得是否為AI
        public static bool IsAI(int _playerID)
        {
            // Only bots built by BotGenerator count. Id 1 and data merged through
            // CombineMonsterDatas do not.
            BotMain player = null;
            return mBehaviorControlDatas.TryGetValue(_playerID, out player);
        }
        // 取得AI Table
        public static Data_Character_AI GetTable(int _playerID)
        {
            Data_Character_AI table = null;

            // Returns null when the id has no AI table.
            mCharacterAITables.TryGetValue(_playerID, out table);
            return table;
        }
        // 註冊掩體
        public static void RegisterCoverPoint(int _rid, GameObject _coverPointObj)
        {
            GameObject registerCoverPoint = null;

            if (mCoverPointCaptureDatas.TryGetValue(_rid, out registerCoverPoint))
            {
                mCoverPointCaptureDatas[_rid] = _coverPointObj;
            }
            else
            {
                mCoverPointCaptureDatas.Add(_rid, _coverPointObj);
            }
        }
        // 解除註冊掩體
        public static void DeregisterCoverPoint(int _rid)
        {
            GameObject registerCoverPoint = null;

            if (mCoverPointCaptureDatas.TryGetValue(_rid, out registerCoverPoint))
            {
                mCoverPointCaptureDatas[_rid] = null;
            }
            else
            {
                mCoverPointCaptureDatas.Add(_rid, null);
            }
        }
        // 是否已經註冊掩體
        public static bool IsCoverPointRegisteredByAnother(int _rid, GameObject _coverPointObj)
        {
            GameObject registerdCoverPoint = null;
            if (mCoverPointCaptureDatas.TryGetValue(_rid, out registerdCoverPoint))
            {
                if (_coverPointObj == registerdCoverPoint)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

            return true;
        }
        // 設定目標瞄準點
        public static void SetAimPoint(int _playerID, Vector3 _aimPoint)
        {
            if (Event_UpdateAimPoint != null)
            {
                Event_UpdateAimPoint(_playerID, _aimPoint);
            }
        }
        // 玩家受傷害事件
        public static void Damage(int _fromRID, int _toRID, float _damage)
        {
            // Only negative amounts from a nonzero source are forwarded. For example, -30 from rid
            // 5 raises the event, while +10, 0, or any amount from source 0 is ignored.
            if(_damage >= 0f || _fromRID == 0)
            {   //避免Debug模式拉頭傷害請誤判AI隊友為敵人
                return;
            }

            if (Event_UnderAttack != null)
            {
                Event_UnderAttack(_fromRID, _toRID, _damage);
            }
        }
        // 玩家死亡
        public static void Death(int _playerID)
        {
            ClearBotAllEffect(_playerID);
        }

        // 設定Buff
        public static void SetBuff(int _playerID, string _buffID, float _duration)
        {
            // The same id is passed as both sender and owner.
            BuffManager.Instance.SetPlayerBuff(_playerID, _playerID, _buffID, _duration);
        }

        /// <summary>
        /// Closes each of the player's active effect units first, then clears all of the player's
        /// buffs in the buff manager.
        /// </summary>
        public static void ClearBotAllEffect(int _playerID)
        {
            var manager = MonoSingletonBase<BuffManager>.Instance;

            Dictionary<string, BuffEffectUnit> _countDict;

            if (manager.Table.TryGetValue(_playerID, out _countDict))
            {
                if (_countDict.Count > 0)
                {
                    foreach (var unit in _countDict.Values)
                    {
                        manager.ClosePlayerEffect(unit.Owner, unit.Sender, unit.BuffID);
                    }
                }
            }
            manager.ClearPlayerAllBuff(_playerID);
        }

        /// <summary>
        /// Clears all static state so the next match starts empty. Event_UnderAttack is the only
        /// event reset here.
        /// </summary>
        private void OnDestroy()
        {
            mInstance = null;
            ZoneModel.ClearCache();

            mGameRoomRoleDatas.Clear();
            mCharacterAITables.Clear();
            mBehaviorControlDatas.Clear();
            mBotDatas.Clear();
            mTeam1Datas.Clear();
            mTeam2Datas.Clear();
            mCoverPointCaptureDatas.Clear();

            Event_UnderAttack = null;
        }

        /// <summary>
        /// Bots on team 1 get _team1, and bots on any other team get _team2.
        /// </summary>
        public void TestChangeSmart(float _team1, float _team2)
        {
            foreach(var bot in mBehaviorControlDatas.Values)
            {
                bot.SetSmart(bot.Team == 1 ? _team1 : _team2);
            }
        }

        #region Behavior
        /// <summary>
        /// Waits until Behavior Designer's manager exists, switches it to manual updates, then
        /// ticks it once every SKIPPED_FRAMES frames. It runs until Launch or Shutdown stops it.
        /// </summary>
        private IEnumerator CustomBehaviorTicking()
        {
            while (BehaviorManager.instance == null)
            {
                yield return null;
            }

            var behaviorMain = BehaviorManager.instance;
            // In manual mode, trees update only when Tick is called below.
            behaviorMain.UpdateInterval = UpdateIntervalType.Manual;

            while (true)
            {
                behaviorMain.Tick();
                for (int i = 0; i < SKIPPED_FRAMES; i++)
                {
                    yield return null;
                }
            }
        }
        #endregion
    }
}
