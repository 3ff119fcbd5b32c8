/*
 * Opens and closes the in-game system settings panel through static calls. Open finds the scene's
 * component on first use and caches it. Awake builds the settings UI under the UI manager's
 * canvas. OnDestroy clears the cache so that a later Open searches the scene again.
 */
using Ixvirex.UI;

using Ixvirex.UI.Game;



using UnityEngine;



namespace Ixvirex.Game

{
	/// <summary>

	/// 遊戲中影片設定介面系統

	/// </summary>

	public class InGameSystemSettings : MonoBehaviour

	{


		private Ixvirex.UI.SystemSettingsUI mSettingsUI;



		private static InGameSystemSettings mInstance = null;



		public static void Open()

		{

			mInstance = mInstance ?? GameObject.FindObjectOfType<InGameSystemSettings>();



			mInstance.Show();

		}



		public static void Close()

		{

			if(mInstance == null) { return; }



			mInstance.Hide();

		}



		private void Awake()

		{

			mSettingsUI = Ixvirex.UI.SystemSettingsUI.CreateInstance(MonoSingletonBase<UIManager>.Instance.CanvasUI.transform);

		}



		private void OnDestroy()

		{

			mInstance = null;

		}







		public void Show()

		{

			mSettingsUI.Show(false);

		}



		public void Hide()

		{

			mSettingsUI.Hide();

		}
	}
}
