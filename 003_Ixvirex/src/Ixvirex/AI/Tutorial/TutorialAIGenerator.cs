/*
 * Builds a given number of tutorial monster AIs over several frames and passes them to a callback
 * as a dictionary keyed by negative ids. Create first runs CreateCachedObjs, which instantiates
 * one prefab with a behavior tree child, clones it and primes every tree. The objects then wait in
 * the shared static cache. CreateAI takes them from the front of that cache, one per frame, and
 * attaches a model, ragdoll, weapon and data before initialising TutorialAIMain. The callback
 * receives the finished dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Ixvirex.AI.Tutorial
{
	/// <summary>
	/// 天書之森-訓練 仿殭屍 分屍AI
	/// </summary>
	public class TutorialAIGenerator
	{
		public const string PREFAB_NAME = "Prefabs/AI/Monsters/monster002_Tutorial";

		/// <summary>
		/// Dictionary<RID, AIMain>
		/// </summary>
		public static System.Action<Dictionary<int, TutorialAIMain>> CreatedCallback;


		/// <summary>
		/// CreateCachedObjs fills this list and CreateAI drains it from index 0. Both share it, so
		/// Create must wait for the caching coroutine to finish before creating any AI.
		/// </summary>
		static List<GameObject> mCachedList = new List<GameObject>();


		public static IEnumerator Create(MonoBehaviour _instance, int _count)
		{
			Dictionary<int, TutorialAIMain> AIDatas = new Dictionary<int, TutorialAIMain>();


			yield return _instance.StartCoroutine(CreateCachedObjs(_count, PREFAB_NAME));

			yield return null;

			// Ids count down from -1, so with _count 3 the keys are -1, -2 and -3.
			// TutorialAIManager.Launch walks the same sequence.
			int startIndex = -1;

			for (int i = 0; i < _count; i++)
			{
				AIDatas.Add(startIndex, CreateAI(startIndex));

				startIndex--;

				yield return null;
			}

			mCachedList.Clear();

			// The callback fires only after every AI is built, and is skipped when no handler is
			// set.
			if (CreatedCallback != null)
			{
				CreatedCallback.Invoke(AIDatas);
			}

		}


		static IEnumerator CreateCachedObjs(int _count, string _prefabName)
		{
			GameObject sampleObj = (GameObject)GameObject.Instantiate( Res.Load<GameObject>(_prefabName));


			// The behavior tree is attached before cloning, so every copy inherits it as a child
			// named BehaviorTree.
			CreateBehaviorTree(sampleObj.transform);


			List<GameObject> tempList = new List<GameObject>();


			for (int i = 0; i < _count; i++)
			{
				// The last slot reuses the sample itself instead of cloning it, so _count objects
				// exist in total. With _count 3 that is two clones plus the sample.
				GameObject tempObj = (i < _count - 1) ? (GameObject)GameObject.Instantiate(sampleObj) : sampleObj;


				BehaviorTree[] tempTrees = tempObj.GetComponentsInChildren<BehaviorTree>(true);

				yield return null;

				for (int j = 0; j < tempTrees.Length; j++)
				{
					// Each tree is followed by a ten-frame wait. Priming therefore costs ten
					// frames per tree on every object, plus one frame per object.
					tempTrees[j].GetBehaviorSource().CheckForSerialization(false);


					//在同個 frame 初始化行為樹會造成0.01秒的 update 誤差，使序列化失敗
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
			//load behavior tree
			GameObject tempBTree = (GameObject)GameObject.Instantiate(Res.Load<GameObject>("Prefabs/AI/TutorialAIBehaviorMain"));

			tempBTree.transform.parent = _root;
			tempBTree.transform.localPosition = Vector3.zero;
			tempBTree.transform.localScale = Vector3.one;

			tempBTree.name = "BehaviorTree";


		}



		static TutorialAIMain CreateAI(int _rid)
		{
			// Takes the front cached object, so ids pair with cached objects in creation order. An
			// empty list makes this indexer throw.
			GameObject tempAIObj = mCachedList[0];

			mCachedList.RemoveAt(0);

			tempAIObj.name = string.Format("AI_{0}",_rid);


			//load body part
			MonsterReferencePoints tempReference = LoadModel(tempAIObj.transform, "monster_002_01");


			// Every ragdoll is parented under the shared TutorialAIManager root rather than under
			// the AI object, and LoadRagdoll leaves it inactive.
			MonsterRagdoll tempRagdoll = LoadRagdoll(TutorialAIManager.RagdollRoot, "monster_002_01");
			tempReference.SetRagdoll(TutorialAIManager.RagdollRoot, tempRagdoll);


			//weapon
			tempReference.LoadWeapon("monster_w002_01", true);

			
			//行為樹設定
			TutorialParamAdapter tempBParam = tempAIObj.GetComponentsInChildren<TutorialParamAdapter>(true)[0];
			BehaviorTree tempBTree = tempBParam.BehaviorSource;


			//data
			TutorialMonsterCore data = new TutorialMonsterCore(_rid);

			data.SetReferencePoints(tempAIObj.transform, tempReference);


			//main
			TutorialAIMain aiMain = tempAIObj.GetComponent<TutorialAIMain>();

			aiMain.Init(data, tempBTree, tempBParam);

			return aiMain;
		}

		static MonsterReferencePoints LoadModel(Transform _root, string _modelName)
		{

			// ResourceMap uses GetModelFromBundle as its loader. A failed lookup is logged, and
			// LoadModel returns null.
			ResourceMap<MonsterReferencePoints> res = new ResourceMap<MonsterReferencePoints>(GetModelFromBundle);


			MonsterReferencePoints point = res.LoadRes(_modelName);

			if (point == null)
			{
				DebugHelper.LogErrorFormat("模型載入失敗:{0}", _modelName);
				return null;
			}


			point.transform.parent = _root.transform;
			point.transform.localPosition = Vector3.zero;
			point.transform.localScale = Vector3.one;
			point.transform.localRotation = Quaternion.identity;

			return point;
		}

		static MonsterRagdoll LoadRagdoll(Transform _root, string _modelName)
		{
			ResourceMap<MonsterRagdoll> res = new ResourceMap<MonsterRagdoll>(GetRagdollFromBundle);

			MonsterRagdoll body = res.LoadRes(_modelName);

			if( body == null)
			{
				DebugHelper.LogErrorFormat("Ragdoll載入失敗:{0}",_modelName);
				return null;
			}

			body.transform.parent = _root.transform;
			body.transform.localPosition = Vector3.zero;
			body.transform.localScale = Vector3.one;
			body.transform.localRotation = Quaternion.identity;

			body.gameObject.SetActive(false);

			return body;
		}

		/// <summary>
		/// Finds the bundle under "monster/" plus the model name and loads the asset of that same
		/// name. This means the model and ragdoll for monster_002_01 come from one bundle.
		/// </summary>
		static MonsterReferencePoints GetModelFromBundle(string _name)
		{
			AssetBundle tempBundle;
			if( AssetMan.TryGetAsset("monster/" + _name,out tempBundle) == true)
			{
				GameObject tempAsset = tempBundle.LoadAsset(_name, typeof(GameObject)) as GameObject;

				GameObject tempObj = GameObject.Instantiate(tempAsset);

				return tempObj.GetComponent<MonsterReferencePoints>();
			}

			return null;
		}

		static MonsterRagdoll GetRagdollFromBundle(string _name)
		{
			AssetBundle tempBundle;
			if (AssetMan.TryGetAsset("monster/" + _name, out tempBundle) == true)
			{
				// The ragdoll is a second asset in that bundle with a Ragdoll_ prefix, for example
				// Ragdoll_monster_002_01.
				string ragdollName = string.Format("Ragdoll_{0}", _name);
				GameObject tempAsset = tempBundle.LoadAsset(ragdollName, typeof(GameObject)) as GameObject;

				GameObject tempObj = GameObject.Instantiate(tempAsset);

				return tempObj.GetComponent<MonsterRagdoll>();
			}

			return null;
		}

	}// class
}
