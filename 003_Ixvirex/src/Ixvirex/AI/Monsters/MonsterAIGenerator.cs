/*
 * Builds monster bots from a dictionary of monster data keyed by RID, spreading the work over many
 * frames as coroutines. Create first runs CreateCachedObjs, which instantiates one sample object
 * per distinct prefab name with a behavior tree child attached and clones a main object per RID
 * from it. Create then, for each RID, loads the model and ragdoll from asset bundles, builds a
 * MonsterCore wrapped in MonsterAIData and initialises the object's MonsterMain. The results are
 * handed to CreatedCallback keyed by RID, and the shared temporary object list is cleared.
 */
using Ixvirex.AI.Bots;
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using Random = UnityEngine.Random;

namespace Ixvirex.AI.Monsters
{
    public class MonsterAIGenerator
    {
        /// <summary>
        /// {0} is filled with the table's 連結物件 value to form a Resources path.
        /// </summary>
        public const string PREFAB_PATH_FORMAT = "Prefabs/AI/Monsters/{0}";

        /// <summary>
        /// Receives the MonsterMain and IBotData for each RID once every monster is built; being
        /// static, one assignment applies to every Create run.
        /// </summary>
        public static Action<Dictionary<int, MonsterMain>, Dictionary<int, IBotData>> CreatedCallback;
        /// <summary>
        /// Hand-off between the two coroutines: CreateCachedObjs fills it, and Create reads one
        /// entry per RID and then clears it.
        /// </summary>
        private static Dictionary<int, GameObject> mTempMainObjList = new Dictionary<int, GameObject>();

        public static IEnumerator Create(Dictionary<int, MonsterManager.GameMonsterData> _datas, int _allies, int _foes)
        {
            // Waits until a main object exists for every RID before building any AI.
            yield return Undead.StartCo(CreateCachedObjs(_allies, _foes, _datas));

            Dictionary<int, MonsterMain> AIDatas = new Dictionary<int, MonsterMain>();
            Dictionary<int, IBotData> detailDatas = new Dictionary<int, IBotData>();
            foreach(var item in _datas)
            {
                int rid = item.Key;
                MonsterManager.GameMonsterData tempData = item.Value;
                // Every key of _datas has an entry here, because CreateCachedObjs added one per
                // key.
                var mainObj = mTempMainObjList[rid];
                MonsterMain behaviorControl = CreateAI(rid, tempData, mainObj);
                AIDatas.Add(rid, behaviorControl);
                detailDatas.Add(rid, behaviorControl.PlayerData);
                // Only one monster is built per frame.
                yield return null;
            }

            mTempMainObjList.Clear();
            if(CreatedCallback != null)
            {
                CreatedCallback(AIDatas, detailDatas);
            }
        }

        private static IEnumerator CreateCachedObjs(int _allies, int _foes, Dictionary<int, MonsterManager.GameMonsterData> _datas)
        {
            Dictionary<string, GameObject> sampleList = new Dictionary<string, GameObject>();
            foreach(var item in _datas)
            {
                // Monsters sharing a 連結物件 share one sample; three entries with two distinct names
                // instantiate two samples.
                Data_Monster table = item.Value.Table;
                if(sampleList.ContainsKey(table.連結物件))
                {
                    continue;
                }
                string path = string.Format(PREFAB_PATH_FORMAT, table.連結物件);
                GameObject tempObj = GameObject.Instantiate(Res.Load<GameObject>(path));
                // The sample gets its behavior tree child before cloning, so each clone inherits
                // it.
                CreateBehaviorTree(tempObj.transform);
                sampleList.Add(table.連結物件, tempObj);
            }

            Dictionary<int, GameObject> mainObjList = new Dictionary<int, GameObject>();
            foreach(var item in _datas)
            {
                GameObject sampleObj = sampleList[item.Value.Table.連結物件];
                GameObject mainObj = GameObject.Instantiate(sampleObj);
                mainObj.name = string.Format("AI_{0}", item.Key);
                // Team 1 goes on the player layer; every other team value goes on the enemy layer.
                mainObj.layer = item.Value.Team == 1 ? LayerManager.PlayerLayerValue : LayerManager.EnemyLayerValue;
                BehaviorTree[] trees = mainObj.GetComponentsInChildren<BehaviorTree>(true);
                yield return null;
                for(int i=0; i<trees.Length; ++i)
                {
                    // Each tree's behavior source is checked for serialization, then ten frames
                    // pass before the next tree. A monster with two trees therefore takes at least
                    // 21 frames, counting the yield above.
                    trees[i].GetBehaviorSource().CheckForSerialization(false, null);
                    for(int j=0; j<10; ++j)
                    {
                        yield return null;
                    }
                }
                mainObjList.Add(item.Key, mainObj);
            }
            // The dictionary is swapped in only after it is complete, so Create never reads a
            // partial one.
            mTempMainObjList = mainObjList;
        }

        //生成Task樹，要先掛這個才會去載入Tree的tasks
        private static void CreateBehaviorTree(Transform _root)
        {
            GameObject behavior = GameObject.Instantiate(Res.Load<GameObject>("Prefabs/AI/MonsterBehaviorMain"));
            behavior.transform.parent = _root;
            behavior.transform.localPosition = Vector3.zero;
            behavior.transform.localScale = Vector3.one;
            behavior.name = "BehaviorTree";
        }

        private static MonsterMain CreateAI(int _rid, MonsterManager.GameMonsterData _tempData, GameObject _mainObj)
        {
            int team = _tempData.Team;
            int idx = _tempData.DefaultRespwanIndex;
            string modelName = _tempData.ModelName;
            Data_Monster monsterTable = _tempData.Table;
            Data_Monster_Skill skillTable = Data.Monster_Skill[monsterTable.技能1編號];
            // Team 1 passes the respawn index unchanged; other teams pass it minus 4, so index 6
            // becomes 2.
            Transform spawnPt = SpawnPointManager.Instance.GetUnrepeatableSpawnPoint_Cube(_rid, team, team == 1 ? idx : (idx -= 4));

            //模型
            MonsterReferencePoints modelPoints = LoadModel(_mainObj.transform, modelName);
            MonsterRagdoll modelRagdoll = LoadRagdoll(TutorialAIManager.RagdollRoot, modelName);
            modelPoints.SetRagdoll(MonsterManager.RagdollRoot, modelRagdoll);
            modelPoints.LoadWeapon(monsterTable.武器材質, true);

            //資料
            MonsterAIData playerData = CreateMonsterAIData(_rid, team, _mainObj.transform, _tempData, skillTable, modelPoints, spawnPt);
            // Takes the first MonsterParamAdapter among the children, including inactive ones; the
            // behavior tree comes from that adapter, and MonsterMain must sit on the main object
            // itself.
            MonsterParamAdapter paramAdapter = _mainObj.GetComponentsInChildren<MonsterParamAdapter>(true)[0];
            BehaviorTree behaviorTree = paramAdapter.BehaviorSource;
            MonsterMain behaviorControl = _mainObj.GetComponent<MonsterMain>();
            behaviorControl.Init(playerData, behaviorTree, paramAdapter, monsterTable);
            return behaviorControl;
        }

        private static MonsterAIData CreateMonsterAIData(
            int _rid, int _team, Transform _root,
            MonsterManager.GameMonsterData _tempData,
            Data_Monster_Skill _skillTable,
            MonsterReferencePoints _refData, Transform _spawnPt)
        {
            // Max HP is the table's 血量 times the AI table's 血量倍率, so 200 × 1.5 gives 300.
            MonsterCore monster = new MonsterCore(_rid, _tempData.Table.Id, _team);
            monster.SetTables(_tempData.Table, _skillTable);
            monster.SetReferencePoints(_root, _refData);
            monster.SetRespawnPosition(GetSpawnPosition(_spawnPt), _spawnPt.localEulerAngles);
            monster.SetMaxHP(_tempData.Table.血量 * _tempData.AITable.血量倍率);

            MonsterAIData aiData = new MonsterAIData(monster);
            return aiData;
        }

        #region 怪物和其他物件都還沒有自己的AI資料
        /// <summary>
        /// Integer Random.Range excludes its upper bound, hence max + 1 so both bounds can be
        /// picked. The number is padded to two digits; for example, 連結物件 "monster3" with skin 7
        /// gives "monster_3_07".
        /// </summary>
        public static string GetRandomSkinMondelName(Data_Character_AI _table, Data_Monster _monsterTable)
        {
            int min = _table.隨機skin最小值;
            int max = _table.隨機skin最大值;
            string skinID = (UnityEngine.Random.Range(min, max + 1)).ToString("D2");
            string modelNameHead = string.Format("{0}_", _monsterTable.連結物件.Replace("monster", "monster_"));
            return string.Format("{0}{1}", modelNameHead, skinID);
        }

        /// <summary>
        /// Casts down up to 10 units against CameraObstacleLayer and lowers the point to 0.15 above
        /// the hit. A hit 3 units down lowers y by 2.85; without a hit the point is returned
        /// unchanged.
        /// </summary>
        private static Vector3 GetSpawnPosition(Transform _spawnTrans)
        {
            Vector3 pos = _spawnTrans.position;
            RaycastHit hit;
            if(Physics.Raycast(pos, Vector3.down, out hit, 10f, LayerManager.CameraObstacleLayer))
            {
                pos.y -= hit.distance - 0.15f;
            }
            return pos;
        }

        private static MonsterReferencePoints LoadModel(Transform _root, string _modelName)
        {
            // A null load result is logged and passed back to the caller unchanged.
            MonsterReferencePoints model = new ResourceMap<MonsterReferencePoints>(GetModelFromBundle).LoadRes(_modelName);
            if(model == null)
            {
                DebugHelper.LogErrorFormat("模型載入失敗:{0}", _modelName);
                return null;
            }
            // The instance is parented to the root and reset to the local origin, unit scale and
            // no rotation.
            model.transform.parent = _root.transform;
            model.transform.localPosition = Vector3.zero;
            model.transform.localScale = Vector3.one;
            model.transform.localRotation = Quaternion.identity;
            
            return model;
        }

        private static MonsterRagdoll LoadRagdoll(Transform _root, string _modelName)
        {
            MonsterRagdoll ragdoll = new ResourceMap<MonsterRagdoll>(GetRagdollFromBundle).LoadRes(_modelName);
            if(ragdoll == null)
            {
                DebugHelper.LogErrorFormat("Ragdoll載入失敗:{0}", _modelName);
                return null;
            }
            ragdoll.transform.parent = _root.transform;
            ragdoll.transform.localPosition = Vector3.zero;
            ragdoll.transform.localScale = Vector3.one;
            ragdoll.transform.localRotation = Quaternion.identity;
            // The ragdoll starts inactive.
            ragdoll.gameObject.SetActive(false);
            return ragdoll;
        }

        private static MonsterReferencePoints GetModelFromBundle(string _name)
        {
            AssetBundle tempBundle;
            // The bundle key is "monster/" plus the model name, and the prefab inside it has the
            // same name; this returns null when no bundle is found.
            if(AssetMan.TryGetAsset("monster/"+ _name, out tempBundle))
            {
                var orgModel = tempBundle.LoadAsset(_name, typeof(GameObject)) as GameObject;
                var model = GameObject.Instantiate(orgModel);
                return model.GetComponent<MonsterReferencePoints>();
            }
            return null;
        }

        private static MonsterRagdoll GetRagdollFromBundle(string _name)
        {
            AssetBundle tempBundle;
            if(AssetMan.TryGetAsset("monster/"+_name, out tempBundle))
            {
                // Same bundle as the model, with the prefab name prefixed by "Ragdoll_".
                string ragdollPrefabName = string.Format("Ragdoll_{0}", _name);
                var orgModel = tempBundle.LoadAsset(ragdollPrefabName, typeof(GameObject)) as GameObject;
                var model = GameObject.Instantiate(orgModel);
                return model.GetComponent<MonsterRagdoll>();
            }
            return null;
        }

        #endregion


    }
}
