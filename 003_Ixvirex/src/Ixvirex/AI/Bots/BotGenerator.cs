/*
 * Builds AI bot characters for one match. Create first fills a shared static pool with one prefab
 * instance per requested ally and foe. Each has a behavior tree attached and is prepared one frame
 * at a time. It then walks slots 2 to 8, with 2 to 4 as team 1 and 5 to 8 as team 2, and gives
 * each filled slot an object taken from the front of the pool. Unused pool objects are destroyed,
 * and CreateCompletedCallback receives the bot controllers and their data, both keyed by slot id.
 * CreateRoleData is used separately to build the role data that Create later reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;


namespace Ixvirex.AI.Bots
{
    public static class BotGenerator
    {
        /// <summary>
        /// Create invokes this once at its very end, only if it is set, with both dictionaries
        /// keyed by slot id.
        /// </summary>
        public static System.Action<Dictionary<int, BotMain>, Dictionary<int, IBotData>> CreateCompletedCallback;

        /// <summary>
        /// Filled by CreateCachedObjs and consumed from index 0 by CreateCharacter. Whatever is
        /// left after Create's slot loop is destroyed and the list is cleared.
        /// </summary>
        private static List<GameObject> mCachedList = new List<GameObject>();

        public static IEnumerator Create(MonoBehaviour _behavior
            , Dictionary<int, GameRoleData> _roleDatas
            , Dictionary<int, Data_Character_AI> _tableDict
            , int _allies = 3, int _foes = 4
        )
        {
            // The whole pool must exist before the slot loop starts, because CreateCharacter reads
            // mCachedList[0].
            yield return _behavior.StartCoroutine(CreateCachedObjs(_allies, _foes));

            var behaviorControlDatas = new Dictionary<int, BotMain>();
            var detailDatas = new Dictionary<int, IBotData>();

            // Slot ids 2..4 are allies and 5..8 are foes. Slot 1 is never built here.
            for (int i = 2; i <= 8; i++)
            {
                if (i <= 4)
                {   //友軍

                    // i - 1 is the ally ordinal. With _allies 2, slots 2 and 3 pass, and slot 4
                    // (ordinal 3) is skipped.
                    if (i - 1 > _allies)
                    {
                        continue;
                    }

                    GameRoleData roleData = null;
                    // A slot with no role data is skipped silently. If role data exists,
                    // _tableDict must also hold that id, or the indexer throws
                    // KeyNotFoundException.
                    if (_roleDatas.TryGetValue(i, out roleData))
                    {
                        var table = _tableDict[i];
                        var behaviorControl = CreateCharacter(i, roleData, table, 1);
                        behaviorControlDatas.Add(i, behaviorControl);
                        detailDatas.Add(i, behaviorControl.PlayerData);
                    }
                }
                else
                {   //敵軍

                    // i - 4 is the foe ordinal, so slot 5 is 1 and slot 8 is 4. With _foes 2, only
                    // slots 5 and 6 pass.
                    if (i - 4 > _foes)
                    {
                        continue;
                    }

                    GameRoleData roleData = null;
                    if (_roleDatas.TryGetValue(i, out roleData))
                    {
                        var table = _tableDict[i];
                        var behaviorControl = CreateCharacter(i, roleData, table, 2);
                        behaviorControlDatas.Add(i, behaviorControl);
                        detailDatas.Add(i, behaviorControl.PlayerData);
                    }
                }

                // Only slots that reach this point wait a frame. The continue statements above
                // skip the yield, so excluded slots cost no frame.
                yield return null;
            }

            // Pool objects not taken by any slot, for example when role data was missing, are
            // destroyed here.
            foreach (var unusedObj in mCachedList)
            {
                GameObject.Destroy(unusedObj);
            }
            mCachedList.Clear();

            if (CreateCompletedCallback != null)
            {
                CreateCompletedCallback(behaviorControlDatas, detailDatas);
            }
        }

        /// <summary>
        /// Builds one object per bot: the first total - 1 are clones of a prepared sample, and the
        /// sample itself is the last. With total 7, indexes 0..5 are clones and index 6 is the
        /// sample.
        /// </summary>
        private static IEnumerator CreateCachedObjs(int _allies, int _foes)
        {
            var total = _allies + _foes;

            var sampleObj = GameObject.Instantiate<GameObject>(Res.Load<GameObject>("Prefabs/PvE_BotPrefab"));
            // The behavior tree is attached to the sample before cloning, so every clone already
            // contains it.
            CreateBehaviorTree(sampleObj.transform);

            var tempList = new List<GameObject>();

            for (int i = 0; i < total; i++)
            {
                GameObject tempObj = (i < total - 1) ? GameObject.Instantiate<GameObject>(sampleObj) : sampleObj;

                // Passing true includes inactive children, so trees on disabled objects are found
                // too.
                var tempTrees = tempObj.GetComponentsInChildren<BehaviorTree>(true);
                yield return null;

                for (int j = 0; j < tempTrees.Length; j++)
                {
                    // Asks the tree's behavior source to check its serialization now, one tree per
                    // frame, so this cost is spread over frames instead of falling on the first
                    // tick.
                    tempTrees[j].GetBehaviorSource().CheckForSerialization(false);
                    yield return null;
                }

                tempList.Add(tempObj);
            }

            // The list is swapped in only after every object has been prepared.
            mCachedList = tempList;
        }

        /// <summary>
        /// Pops the front pool object and names it bot_&lt;rid&gt;. It builds the bot's status,
        /// starts the partner controller's init on GameLogic, then places the object on a grounded
        /// spawn point and initializes its BotMain with the ParamAdapter's behavior source. It
        /// throws if the pool is empty.
        /// </summary>
        private static BotMain CreateCharacter(int _rid
            , GameRoleData _roleData
            , Data_Character_AI _table
            , int _team
            , int _characterLevel = 0
            , int _weaponLevel = 0
        )
        {
            var botObj = mCachedList[0];
            mCachedList.RemoveAt(0);
            botObj.name = string.Format("bot_{0}", _rid);

            var botStatus = CreateCharacterAIData(_rid, _table, _team, _roleData);
            GameLogic.Instance.StartCoroutine(botObj.GetComponent<PartnerController>().Init(botStatus));       //一定要先確保botStatus的ID存在, 因為Init會抓這個部分出來使用

            var playerData = new CharacterAIData(botStatus);

            // Allies in slots 2..4 get spawn indexes 1..3. Foes in slots 5..8 get 5 % 5 = 0
            // through 8 % 5 = 3.
            var spawnIndex = _rid <= 4 ? _rid - 1 : _rid % 5;
            var spawnTrans = SpawnPointManager.Instance.GetUnrepeatableSpawnPoint_Cube(_rid, spawnIndex);

            botObj.transform.position = GetSpawnPosition(spawnTrans);
            botObj.transform.rotation = spawnTrans.rotation;

            // Takes the first ParamAdapter among the children, including inactive ones. The
            // indexer throws if there is none.
            var param = botObj.GetComponentsInChildren<ParamAdapter>(true)[0];
            var source = param.BehaviorSource;

            var col = botObj.GetComponent<CapsuleCollider>();

            playerData.Collider = col;

            var behaviorControl = botObj.GetComponent<BotMain>();
            behaviorControl.Init(playerData, source, param, _table, _characterLevel, _weaponLevel);

            return behaviorControl;
        }

        /// <summary>
        /// Casts a ray 10 units down from the spawn point against the camera obstacle layer. If it
        /// hits, the point is lowered to 0.15 above the hit. For example, a hit at distance 2 moves
        /// y down by 1.85. With no hit, the point is returned unchanged.
        /// </summary>
        private static Vector3 GetSpawnPosition(Transform _spawnTrans)
        {
            var originPos = _spawnTrans.position;

            RaycastHit hit;
            if (Physics.Raycast(originPos, Vector3.down, out hit, 10f, LayerManager.CameraObstacleLayer))
            {   //貼地
                originPos.y -= (hit.distance - 0.15f);
            }

            return originPos;
        }

        /// <summary>
        /// Reads only index 0 of each role-data list. CreateRoleData always builds those lists with
        /// exactly one entry.
        /// </summary>
        private static CharacterStatus.PlayerStatus CreateCharacterAIData(int _rid, Data_Character_AI _table, int _team, GameRoleData _roleData)
        {
            var status = CharacterStatus.CreatePlayerStatus(_roleData.RoleList[0]
                , _roleData.SkinList[0]
                , _roleData.HpNowList[0]
                , _roleData.HpMaxList[0]
                , _roleData.SpMaxList[0]
                , _roleData.GpMaxList[0]
            );

            status.PlayerID = _rid;
            status.SetTeam(_team);
            status.IsClientAI = true;
            status.WeaponID = _table.武器;

            return status;
        }

        /// <summary>
        /// Adds the shared behavior tree prefab as a child named "BehaviorTree", reset to the
        /// parent's local origin at unit scale.
        /// </summary>
        private static void CreateBehaviorTree(Transform _root)
        {
            var main = GameObject.Instantiate<GameObject>(Res.Load<GameObject>("Prefabs/AI/BotBehaviorMain"));
            main.transform.parent = _root;
            main.transform.localPosition = Vector3.zero;
            main.transform.localScale = Vector3.one;
            main.name = "BehaviorTree";
        }

        /// <summary>
        /// Builds single-entry role data from an AI table row. The character and weapon rows are
        /// looked up by the table's ids, and three skills are fetched at the table's skill levels.
        /// A random skin is chosen, and HP is scaled by the table's multiplier. Current and max
        /// values start equal for HP, SP and GP. Weapon extras are derived from the table's weapon
        /// level against the weapon's LevelMax.
        /// </summary>
        public static GameRoleData CreateRoleData(Data_Character_AI _table, int _team, string _playerName, int _level)
        {
            var chtable = Data.Character[_table.角色];
            var weaponTable = Data.Item[_table.武器].IWeapon;

            var skill1Table = SinglePlayTableTools.GetCharacterSkillTable(chtable.技能編號1, _table.技能1等級);
            var skill2Table = SinglePlayTableTools.GetCharacterSkillTable(chtable.技能編號2, _table.技能2等級);
            var skill3Table = SinglePlayTableTools.GetCharacterSkillTable(chtable.技能編號3, _table.技能3等級);

            var skinName = GetRandomSkin(_table.隨機skin最小值, _table.隨機skin最大值);
            // The level-based HP is multiplied by the table's HP rate and rounded to a whole
            // number. It is then used as both current and max HP.
            var hp = Mathf.Round(SinglePlayTableTools.GetFloat(_level, chtable.角色等級上限, chtable.HP值, chtable.HP值上限) * _table.血量倍率);

            GameRoleData data = new GameRoleData
            {
                Team = _team,
                NickName = _playerName,
                Level = _level,
                RoleList = new List<string>() { chtable.名稱 },
                SkinList = new List<string>() { skinName },
                HpNowList = new List<float>() { hp },
                HpMaxList = new List<float>() { hp },
                SpNowList = new List<float>() { chtable.SP值 },
                SpMaxList = new List<float>() { chtable.SP值 },
                GpNowList = new List<float>() { chtable.GP值 },
                GpMaxList = new List<float>() { chtable.GP值 },
                BattleSkillList = new List<List<string>>() { new List<string>() { skill1Table.Id, skill2Table.Id, skill3Table.Id } },
                WeaponList = new List<WeaponExtra>()
                { 
                    new WeaponExtra()
                    {
                        ItemID = _table.武器,
                        ExDamage = SinglePlayTableTools.GetFloatGap(_table.武器等級, weaponTable.LevelMax, weaponTable.Damage, weaponTable.DamageMax),
                        ExPenetrate = SinglePlayTableTools.GetFloatGap(_table.武器等級, weaponTable.LevelMax, weaponTable.Through, weaponTable.ThroughMax),
                        ExCritical = SinglePlayTableTools.GetFloatGap(_table.武器等級, weaponTable.LevelMax, weaponTable.Critical, weaponTable.CriticalMax),
                        ExFireRate = SinglePlayTableTools.GetFloatGap(_table.武器等級, weaponTable.LevelMax, -weaponTable.Interval, -weaponTable.IntervalMax),
                        ExClip = SinglePlayTableTools.GetIntGap(_table.武器等級, weaponTable.LevelMax, weaponTable.Bullet, weaponTable.BulletMax),
                        ExReloadSpeed = SinglePlayTableTools.GetFloatGap(_table.武器等級, weaponTable.LevelMax, weaponTable.Reload, weaponTable.ReloadMax),
                        ExPreheatTime = SinglePlayTableTools.GetFloatGap(_table.武器等級, weaponTable.LevelMax, weaponTable.Warmup, weaponTable.WarmupMax),
                        ExBlastRange = SinglePlayTableTools.GetFloatGap(_table.武器等級, weaponTable.LevelMax, weaponTable.ExplosionRange, weaponTable.ExplosionRangeMax),
                    }
                },
            };

            return data;
        }

        private static string GetRandomSkin(int _min, int _max)
        {
            // Random.Range with ints excludes its upper bound, so 1 + _max makes _max reachable.
            // "D3" zero-pads the result, so min 1 and max 12 give "001" to "012".
            var value = UnityEngine.Random.Range(_min, 1 + _max).ToString("D3");
            return value;
        }
    }
}
