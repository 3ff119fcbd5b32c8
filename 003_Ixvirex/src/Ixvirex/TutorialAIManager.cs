/*
 * Owns the tutorial AIs as a static id-to-AI map and starts or stops them by group. Create_Co
 * creates a host object if none exists, registers Callback_Created, and runs the generator for
 * three AIs. When the generator finishes, its dictionary replaces the map. Launch maps a group to
 * respawn points and restarts that group's AIs, while Shutdown and ShutdownAll stop them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex
{
	/// <summary>
	/// 天書之森-訓練 仿殭屍 分屍AI
	/// </summary>
	public class TutorialAIManager : MonoBehaviour {

		static TutorialAIManager mInstance;
		static Transform mRagdollRoot;

		static void CheckInstance()
		{
			if (mInstance == null)
			{
				GameObject holder = new GameObject("TutorialAIManager");

				mInstance = holder.AddComponent<TutorialAIManager>();
			}
		}

		static Dictionary<int, AI.Tutorial.TutorialAIMain> mAIDataDict = new Dictionary<int, AI.Tutorial.TutorialAIMain>();


		public static Transform RagdollRoot
		{
			get
			{
				if( mRagdollRoot == null)
				{
					// Created lazily at the origin with no parent. It is cleared in OnDestroy, so
					// a new root is built after the manager is destroyed.
					mRagdollRoot =
					new GameObject("Ragdoll_Root")
					{
						transform =
						{
							localPosition = Vector3.zero,
							localRotation = Quaternion.identity,
							localScale = Vector3.one

						}
					}.transform;
				}

				return mRagdollRoot;
			}
		}

		public static bool IsAI(int _playerID)
		{
			AI.Tutorial.TutorialAIMain data;
			return mAIDataDict.TryGetValue(_playerID, out data);
		}



		/// <summary>
		/// 建立所有已知AI資料
		/// </summary>
		public static System.Collections.IEnumerator Create_Co()
		{
			CheckInstance();

			mAIDataDict.Clear();


			AI.Tutorial.TutorialAIGenerator.CreatedCallback = Callback_Created;

			yield return mInstance.StartCoroutine(AI.Tutorial.TutorialAIGenerator.Create(mInstance, 3));
		}


		public static void Launch(int _groupIndex)
		{
			// Group indices are 1-based: group 1 reads AIGroupMembersCount[0].
			int memberCount = TutorialData.AIGroupMembersCount[_groupIndex - 1];

			// Every group starts at id -1, so a group of two always restarts ids -1 and -2; only
			// the respawn points differ between groups.
			int currentRid = -1;
			int startIndex = GetRespawnStartIndex(_groupIndex);

			for (int i = 0; i < memberCount; i++)
			{
				AI.Tutorial.TutorialAIMain aiMain = null;

				if (mAIDataDict.TryGetValue(currentRid, out aiMain) == true)
				{
					// The respawn point index is the group's start index plus i.
					Transform futureTrans = TutorialStageManager.Instance.GetAIRespawnPoint(startIndex + i);

					aiMain.Shutdown();

					aiMain.ChangeBehavior(_groupIndex);
					aiMain.SetLocation(futureTrans.position, futureTrans.rotation);

					aiMain.Launch();
				}

				currentRid--;
			}
		}

		public static void Shutdown(int _rid)
		{
			AI.Tutorial.TutorialAIMain aiMain = null;

			if (mAIDataDict.TryGetValue(_rid, out aiMain) == true)
			{
				aiMain.Shutdown();
			}
		}

		public static void ShutdownAll()
		{
			

			foreach (KeyValuePair<int, AI.Tutorial.TutorialAIMain> item in mAIDataDict)
			{
				item.Value.Shutdown();
			}
		}

		
		/// <summary>
		/// Returns one plus the member counts of all earlier groups. With counts {2, 3, 1} and
		/// group 3, the sum is 2 + 3, so the result is 6; group 1 always starts at 1.
		/// </summary>
		static int GetRespawnStartIndex(int _groupIndex)
		{
			int[] memberCounts = TutorialData.AIGroupMembersCount;

			int desIndex = 0;

			for (int i = 1; i <= memberCounts.Length; i++)
			{
				if( i == _groupIndex)
				{
					break;
				}

				desIndex += memberCounts[i -1];
			}


			return desIndex + 1;
		}



		static void Callback_Created(Dictionary<int, AI.Tutorial.TutorialAIMain> _dict)
		{
			mAIDataDict = _dict;
		}


		/// <summary>
		/// Resetting the statics lets CheckInstance and RagdollRoot build fresh objects next time.
		/// </summary>
		private void OnDestroy()
		{
			mInstance = null;
			mRagdollRoot = null;
		}
	}
}
