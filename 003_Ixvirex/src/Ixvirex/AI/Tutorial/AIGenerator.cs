/*
 * Builds the tutorial's monster AIs over several frames. Create first runs CreateCachedObjs, which
 * fills mCachedList with copies of a monster prefab that carries a behavior tree child. It then
 * calls CreateAI once per AI; each call pops the head of that list, attaches a model, ragdoll and
 * weapon, and initialises the object's TutorialAIMain. The finished AIs are keyed by negative ids
 * and handed to CreatedCallback. Create must run as a coroutine on a live MonoBehaviour.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;

namespace Ixvirex.AI.Tutorial
{

    public class AIGenerator
    {
        /// <summary>
        /// This list is shared by the loading and creating phases: CreateCachedObjs fills it,
        /// CreateAI consumes it from the front, and Create clears it at the end.
        /// </summary>
        static List<GameObject> mCachedList = new List<GameObject>();

        /// <summary>
        /// Invoked once at the end of Create with all the new AIs. If it is unset, the dictionary
        /// is dropped.
        /// </summary>
        public static System.Action<Dictionary<int, TutorialAIMain>> CreatedCallback;
        public static IEnumerator Create(MonoBehaviour _instance, Dictionary<int, TutorialAIMain> _dict, int _count)
        {
            Dictionary<int, TutorialAIMain> AIDatas = new Dictionary<int, TutorialAIMain>();


            //開始載入
            yield return _instance.StartCoroutine(CreateCachedObjs(_count, PREFAB_NAME));

            //開始產生有效AI
            int startIndex = -1;
            for (int i = 0; i < _count; i++)
            {
                // Ids count down from -1, so a count of 3 gives the keys -1, -2 and -3, and the
                // objects are named AI_-1, AI_-2 and AI_-3.
                AIDatas.Add(startIndex, CreateAI(startIndex));
                startIndex--;
                yield return null;
            }

            // By this point the loop has popped every cached object, so this only resets the
            // shared list for the next call.
            mCachedList.Clear();
            if (CreatedCallback != null)
            {
                CreatedCallback(AIDatas);
            }
        }

        #region 載入快取
        public const string PREFAB_NAME = "Prefabs/AI/Monsters/monster002_Tutorial";

        static IEnumerator CreateCachedObjs(int _count, string _prefabName)
        {
            GameObject sampleObj = Object.Instantiate(Res.Load<GameObject>(_prefabName));
            // The behavior tree is attached to the sample before any cloning, so every copy
            // carries its own tree child.
            CreateBehaviorTree(sampleObj.transform);

            List<GameObject> tempList = new List<GameObject>();

            for (int i = 0; i < _count; i++)
            {
                GameObject tempObj;
                // The sample is cloned count-1 times and the sample itself becomes the last entry.
                // A count of 3 therefore yields two clones plus the sample. With a count of 0, the
                // sample is created but never added to the list.
                if (i < _count - 1)
                {
                    tempObj = Object.Instantiate(sampleObj);
                }
                else
                {
                    tempObj = sampleObj;
                }

                BehaviorTree[] tempTrees = tempObj.GetComponentsInChildren<BehaviorTree>(true);

                // Waits one frame per object, then ten frames after each tree's serialization
                // check, which spreads that work across frames.
                yield return null;

                for (int j = 0; j < tempTrees.Length; j++)
                {
                    tempTrees[j].GetBehaviorSource().CheckForSerialization(false);
                    for (int k = 0; k < 10; k++)
                    {
                        yield return null;
                    }
                }
                tempList.Add(tempObj);
            }
            mCachedList = tempList;
        }

        static void CreateBehaviorTree(Transform _root)
        {

            GameObject tempBehaviorTree = Object.Instantiate(Res.Load<GameObject>("Prefabs/AI/TutorialAIBehaviorMain"));
            tempBehaviorTree.transform.parent = _root;
            tempBehaviorTree.transform.localPosition = Vector3.zero;
            tempBehaviorTree.transform.localScale = Vector3.one;
            tempBehaviorTree.name = "BehaviorTree";
        }
        #endregion



        /// <summary>
        /// Takes the first cached object, so CreateCachedObjs must already have filled mCachedList;
        /// an empty list throws here.
        /// </summary>
        static TutorialAIMain CreateAI(int _rid)
        {
            GameObject tempObj = mCachedList[0];
            mCachedList.RemoveAt(0);
            tempObj.name = string.Format("AI_{0}", _rid);

            MonsterReferencePoints tempMonster = LoadModel(tempObj.transform, "monster_002_01");
            // The ragdoll goes under the shared TutorialAIManager.RagdollRoot rather than under
            // the AI object, and it is handed to the model together with that root.
            MonsterRagdoll tempRagdoll = LoadRagdoll(TutorialAIManager.RagdollRoot, "monster_002_01");
            tempMonster.SetRagdoll(TutorialAIManager.RagdollRoot, tempRagdoll);
            tempMonster.LoadWeapon("monster_w002_01", true);

            TutorialParamAdapter tempAdapter = tempObj.GetComponentsInChildren<TutorialParamAdapter>(true)[0];
            BehaviorTree tempTree = tempAdapter.BehaviorSource;

            TutorialMonsterCore tempCore = new TutorialMonsterCore(_rid);
            tempCore.SetReferencePoints(tempObj.transform, tempMonster);





            TutorialAIMain tempMain = tempObj.GetComponent<TutorialAIMain>();
            tempMain.Init(tempCore, tempTree, tempAdapter);

            return tempMain;
        }



        static MonsterReferencePoints LoadModel(Transform _root, string _modelName)
        {
            // Loads through a ResourceMap that uses GetModelFromBundle as its loader. A null
            // result is logged and returned to the caller unchanged.
            MonsterReferencePoints tempMonster = new ResourceMap<MonsterReferencePoints>(GetModelFromBundle).LoadRes(_modelName);

            if (tempMonster == null)
            {
                DebugHelper.LogErrorFormat("模型載入失敗:{0}", _modelName);
                return null;
            }

            tempMonster.transform.parent = _root;
            tempMonster.transform.localPosition = Vector3.zero;
            tempMonster.transform.localScale = Vector3.one;
            tempMonster.transform.localRotation = Quaternion.identity;

            return tempMonster;
        }
        static MonsterRagdoll LoadRagdoll(Transform _root, string _modelName)
        {
            MonsterRagdoll tempRagdoll = new ResourceMap<MonsterRagdoll>(GetRagdollFromBundle).LoadRes(_modelName);

            if (tempRagdoll == null)
            {
                DebugHelper.LogErrorFormat("Ragdoll載入失敗:{0}", _modelName);
                return null;
            }

            tempRagdoll.transform.parent = _root;
            tempRagdoll.transform.localPosition = Vector3.zero;
            tempRagdoll.transform.localScale = Vector3.one;
            tempRagdoll.transform.localRotation = Quaternion.identity;

            tempRagdoll.gameObject.SetActive(false);
            return tempRagdoll;
        }


        /// <summary>
        /// Looks up the bundle at "monster/" plus the name, loads the GameObject of the same name
        /// and instantiates it. Returns null when that bundle is not available.
        /// </summary>
        static MonsterReferencePoints GetModelFromBundle(string _name)
        {
            AssetBundle tempAssetBundle;

            if (AssetMan.TryGetAsset("monster/" + _name, out tempAssetBundle))
            {
                GameObject tempGO = tempAssetBundle.LoadAsset(_name, typeof(GameObject)) as GameObject;
                GameObject tempGO2 = Object.Instantiate(tempGO);
                return tempGO2.GetComponent<MonsterReferencePoints>();
            }
            return null;
        }

        static MonsterRagdoll GetRagdollFromBundle(string _name)
        {
            AssetBundle tempAssetBundle;

            if (AssetMan.TryGetAsset("monster/" + _name, out tempAssetBundle))
            {
                // The ragdoll comes from the same bundle as the model under a Ragdoll_ prefix, so
                // monster_002_01 becomes Ragdoll_monster_002_01.
                string tempRagdollName = string.Format("Ragdoll_{0}", _name);

                GameObject tempGO = tempAssetBundle.LoadAsset(tempRagdollName, typeof(GameObject)) as GameObject;
                GameObject tempGO2 = Object.Instantiate(tempGO);
                return tempGO2.GetComponent<MonsterRagdoll>();
            }
            return null;
        }
    }

}
