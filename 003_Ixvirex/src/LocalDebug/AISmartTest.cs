/*
 * A debug panel, created at most once under UIManager's Canvas3, that sends its two slider values
 * to BotManager.TestChangeSmart.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LocalDebug
{
	/// <summary>
	/// Local端測試用 : 改變機器人難度
	/// </summary>
	public class AISmartTest : MonoBehaviour
	{
		private static AISmartTest mInstance = null;
		public Slider Team1;
		public Slider Team2;

		public static void Create()
		{
			// Only one panel exists at a time. OnDestroy clears mInstance so Create can build it
			// again.
			if(mInstance != null) {
				return;
			}

			if(Ixvirex.MonoSingletonBase<Ixvirex.UIManager>.Instance == null) {
				return;
			}

			var _obj = Ixvirex.Res.InstantiatePrefab("Prefabs/Debug/SinglePlay_AISmartTest", Ixvirex.MonoSingletonBase<Ixvirex.UIManager>.Instance.Canvas3.transform);
			mInstance = _obj.GetComponent<AISmartTest>();
		}

		private Ixvirex.BotManager mManager;
		private Ixvirex.BotManager Manager {
			// The search is repeated on every access while no BotManager has been found.
			get {
				if(mManager == null) {
					mManager = FindObjectOfType<Ixvirex.BotManager>();
				}
				return mManager;
			}
		}

		private void OnDestroy()
		{
			mInstance = null;
		}

		public void Change()
		{
			if(Manager == null) {
				return;
			}
			Manager.TestChangeSmart(Team1.value, Team2.value);
		}
	}
}
