/*
 * Static registry that builds the monster roster for a match and controls the spawned AI.
 * InitialData must run first, assigning RIDs and tables to allies and foes. Create_Co then hands
 * that roster to MonsterAIGenerator on a coroutine, and the completion callback stores the spawned
 * controllers and bot data and merges them into the bot and attack managers. Launch may be called
 * before or after loading ends, because a request made during loading is replayed when loading
 * completes. OnDestroy of the helper instance resets the controller and bot lookups.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Ixvirex.AI;
using Ixvirex.AI.Monsters;

namespace Ixvirex
{
    public class MonsterManager : MonoBehaviour
    {
        /// <summary>
        /// Monster ID對應AI表
        /// </summary>
        private static Dictionary<int, Data_Character_AI> mAITables = new Dictionary<int, Data_Character_AI>();
        /// <summary>
        /// Monster ID對應表單
        /// </summary>
        private static Dictionary<int, GameMonsterData> mMainDatas = new Dictionary<int, GameMonsterData>();
        /// <summary>
        /// Monster ID對應類別
        /// </summary>
        private static Dictionary<int, MonsterMain> mBehaviorControlDatas = new Dictionary<int, MonsterMain>();
        /// <summary>
        /// Monster ID對應資料
        /// </summary>
        private static Dictionary<int, IBotData> mBotDatas = new Dictionary<int, IBotData>();

        /// <summary>
        /// Exists to run coroutines, which need a MonoBehaviour; CheckInstance creates it on
        /// demand.
        /// </summary>
        private static MonsterManager mInstance;
        /// <summary>
        /// Monster的父分類
        /// </summary>
        private static Transform mRagdollRoot;
        /// <summary>
        /// These totals come from the requested numbers, so they include RIDs that InitialData
        /// skips for lack of tables.
        /// </summary>
        private static int mTotalAllies;
        private static int mTotalFoes;
        private static bool mIsLoaded;
        /// <summary>
        /// Set by Launch, so that a launch requested before loading finishes runs from the
        /// completion callback.
        /// </summary>
        private static bool mIsRequiredLaunch;

        private static void CheckInstance()
        {
            if (mInstance == null)
            {
                GameObject obj = new GameObject("MonsterManager");
                mInstance = obj.AddComponent<MonsterManager>();
            }
        }

        public static Transform RagdollRoot
        {
            get
            {
                if (mRagdollRoot == null)
                {
                    // Created lazily on first access. The nested initializer sets the new
                    // transform's local position, rotation and scale rather than replacing the
                    // transform.
                    mRagdollRoot = new GameObject("Monster Ragdoll Root") { transform = { localPosition = Vector3.zero, localRotation = Quaternion.identity, localScale = Vector3.one } }.transform;
                }
                return mRagdollRoot;
            }
        }

        /// <summary>
        /// Answers only for RIDs in mBotDatas, which is filled when the generator reports
        /// completion; before that, every ID returns false.
        /// </summary>
        public static bool IsMonster(int _playerID)
        {
            IBotData data;
            return mBotDatas.TryGetValue(_playerID, out data);
        }

        /// <summary>
        /// 初始化與對應Data_Character_AI表單隨機配對戰機表單
        /// </summary>
        /// <param name="_remainAllies">剩餘友軍數量</param>
        /// <param name="_remainFoes">剩餘敵軍數量</param>
        /// <param name="_aceAlliesTables">不可更換的友軍列表</param>
        /// <param name="_remainAlliesTables">可更換的友軍列表</param>
        /// <param name="_aceFoesTables">不可更換的敵軍列表</param>
        /// <param name="_remainFoesTables">可更換的敵軍列表</param>
        /// <returns>MonsterID對應Monster表單</returns>
        public static Dictionary<int, GameMonsterData> InitialData(int _remainAllies, int _remainFoes, List<Data_Character_AI> _aceAlliesTables, List<Data_Character_AI> _remainAlliesTables, List<Data_Character_AI> _aceFoesTables, List<Data_Character_AI> _remainFoesTables, int _allyRespawnStartIndex, int _foeRespawnStartIndex)
        {
            int aceAllyCount = _aceAlliesTables.Count;
            int aceFoeCount = _aceFoesTables.Count;
            int remainAllyCount = _remainAlliesTables.Count;
            int remainFoeCount = _remainFoesTables.Count;
            mTotalAllies = _remainAllies + aceAllyCount;
            mTotalFoes = _remainFoes + aceFoeCount;
            mMainDatas.Clear();
            mAITables.Clear();
            // Allies take RIDs from 101 upward. The first aceAllyCount RIDs are aces that take the
            // ace list in order, and the rest each draw a random table from the replaceable list,
            // possibly repeating. For example, 2 aces and 3 remaining give RIDs 101 and 102 as
            // aces (indexes 0 and 1) and 103 to 105 as random picks.
            int rid = 101;
            int lastRID = rid + (aceAllyCount + _remainAllies) - 1;
            int allyRespawnIndex = _allyRespawnStartIndex;
            for (int i = rid; i <= lastRID; i++)
            {
                int count = (i - 1 - 100);
                bool isAce = (i - 100) <= aceAllyCount;
                Data_Character_AI aiTable = null;
                if (isAce)
                {
                    aiTable = _aceAlliesTables[count];
                }
                else if (remainAllyCount > 0)
                {
                    int index = Random.Range(0, remainAllyCount);
                    aiTable = _remainAlliesTables[index];
                }
                else
                {
                    // With no replaceable tables, the RID is left out of both dictionaries and the
                    // respawn index does not advance.
                    continue;
                }
                // The monster table is keyed by the AI table's 角色 field, and the skill table by
                // the monster's Id.
                Data_Monster main = Data.Monster[aiTable.角色];
                Data_Monster_Skill skillNode = Data.Monster_Skill[main.Id];
                string defaultMondelName = MonsterAIGenerator.GetRandomSkinMondelName(aiTable, main);
                //存UserID對應AI表
                mAITables.Add(i, aiTable);
                //存UserID與對應怪物資料
                mMainDatas.Add(i, new GameMonsterData(_RID: i, _team: 1, _isAce: isAce, _AITable: aiTable, _monsterTable: main, _skillTable: skillNode, _modelName: defaultMondelName, _defaultRespawnIndex: allyRespawnIndex));
                // The respawn index advances for each added ally but stops at 3, so starting at 1
                // with five allies gives 1, 2, 3, 3, 3.
                if (allyRespawnIndex < 3)
                {
                    allyRespawnIndex++;
                }
            }
            // Foes repeat the same scheme from RID 201 with team 2, and their respawn index stops
            // at 7.
            rid = 201;
            lastRID = rid + (aceFoeCount + _remainFoes) - 1;
            int foeRespawnIndex = _foeRespawnStartIndex;
            for (int i = rid; i <= lastRID; i++)
            {
                int id = i;
                int count = (i - 1 - 200);
                bool isAce = (i - 200) <= aceFoeCount;
                Data_Character_AI aiTable = null;
                if (isAce)
                {
                    aiTable = _aceFoesTables[count];
                }
                else if (remainFoeCount > 0)
                {
                    int index = Random.Range(0, remainFoeCount);
                    aiTable = _remainFoesTables[index];
                }
                else
                {
                    continue;
                }
                Data_Monster main = Data.Monster[aiTable.角色];
                Data_Monster_Skill skillNode = Data.Monster_Skill[main.Id];
                string defaultMondelName = MonsterAIGenerator.GetRandomSkinMondelName(aiTable, main);
                //存UserID對應AI表
                mAITables.Add(id, aiTable);
                //存UserID與對應怪物資料
                mMainDatas.Add(id, new GameMonsterData(_RID: id, _team: 2, _isAce: isAce, _AITable: aiTable, _monsterTable: main, _skillTable: skillNode, _modelName: defaultMondelName, _defaultRespawnIndex: foeRespawnIndex));
                if (foeRespawnIndex < 7)
                {
                    foeRespawnIndex++;
                }
            }
            // Returns the live static dictionary, so a later InitialData call clears and refills
            // what the caller holds.
            return mMainDatas;
        }

        #region GameMonsterData
        /// <summary>
        /// Monster表單間暫存各種資料
        /// </summary>
        public class GameMonsterData
        {
            /// <summary>
            /// Immutable after construction, because every property has a private setter and is set
            /// only here.
            /// </summary>
            public GameMonsterData(int _RID, int _team, bool _isAce, Data_Character_AI _AITable, Data_Monster _monsterTable, Data_Monster_Skill _skillTable, string _modelName, int _defaultRespawnIndex)
            {
                RID = _RID;
                Team = _team;
                IsAce = _isAce;
                AITable = _AITable;
                Table = _monsterTable;
                SkillTable = _skillTable;
                ModelName = _modelName;
                DefaultRespwanIndex = _defaultRespawnIndex;
            }
            /// <summary>
            /// GameManager內流水號
            /// </summary>
            public int RID { get; private set; }
            /// <summary>
            /// 隊伍
            /// </summary>
            public int Team { get; private set; }
            /// <summary>
            /// 是否為固定的隊友
            /// </summary>
            public bool IsAce { get; private set; }
            /// <summary>
            /// AI基礎表
            /// </summary>
            public Data_Character_AI AITable { get; private set; }
            /// <summary>
            /// 怪物表
            /// </summary>
            public Data_Monster Table { get; private set; }
            /// <summary>
            /// 怪物技能表
            /// </summary>
            public Data_Monster_Skill SkillTable { get; private set; }
            /// <summary>
            /// 模型名稱
            /// </summary>
            public string ModelName { get; private set; }
            /// <summary>
            /// 預設重生順序
            /// </summary>
            public int DefaultRespwanIndex { get; private set; }
        }
        #endregion

        /// <summary>
        /// Resets the load and launch flags and clears old controllers and bot data before
        /// generation, so a Launch called before this point is discarded. mMainDatas and the totals
        /// must already be filled by InitialData. The coroutine runs on the helper instance and
        /// finishes when the generator's coroutine does.
        /// </summary>
        public static IEnumerator Create_Co()
        {
            mIsLoaded = false;
            mIsRequiredLaunch = false;
            CheckInstance();
            mBehaviorControlDatas.Clear();
            mBotDatas.Clear();
            MonsterAIGenerator.CreatedCallback = MonsterAICreateCompleted;
            yield return mInstance.StartCoroutine(MonsterAIGenerator.Create(mMainDatas, mTotalAllies, mTotalFoes));
        }

        private static void MonsterAICreateCompleted(Dictionary<int, MonsterMain> _behaviorControlDatas, Dictionary<int, IBotData> _detailDatas)
        {
            // The generator's dictionaries replace the cleared ones rather than being copied into
            // them.
            mBehaviorControlDatas = _behaviorControlDatas;
            mBotDatas = _detailDatas;
            BotManager.CombineMonsterDatas(_detailDatas);
            AttackManager.Instance.CombineAllMonsterSkills(MonsterSkillAdapter.ConvertAllSkills(mMainDatas));
            // Marked loaded only after both managers have merged the data, so Launch proceeds only
            // after skills are registered.
            mIsLoaded = true;
            if (mIsRequiredLaunch)
            {
                Launch();
            }
        }

        public static void Launch()
        {
            // The request is recorded before the loaded check, so a call during loading is
            // deferred and replayed by MonsterAICreateCompleted.
            mIsRequiredLaunch = true;
            if (mIsLoaded == false)
            {
                return;
            }

            foreach (KeyValuePair<int, MonsterMain> current in mBehaviorControlDatas)
            {
                current.Value.Launch();
            }
        }

        /// <summary>
        /// Stops every controller from the last completed load and leaves the load and launch flags
        /// unchanged.
        /// </summary>
        public static void Shutdown()
        {
            foreach (KeyValuePair<int, MonsterMain> current in mBehaviorControlDatas)
            {
                current.Value.Shutdown();
            }
        }

        public static int GetTeam(int _RID)
        {
            IBotData botData = null;
            if (mBotDatas.TryGetValue(_RID, out botData))
            {
                return botData.Team;
            }
            // Unknown RIDs return 0, while InitialData assigns 1 to allies and 2 to foes.
            return 0;
        }

        /// <summary>
        /// Resets the controller and bot lookups and the cached root and instance, so the next
        /// access recreates them; the AI and roster dictionaries are kept as they are.
        /// </summary>
        void OnDestroy()
        {
            mBehaviorControlDatas.Clear();
            mBotDatas.Clear();
            mInstance = null;
            mRagdollRoot = null;
        }
    }
}
