/*
 * Plays a chest-opening animation above the lobby. Show turns on the canvas, raises it to sorting
 * order 3 and unpacks the end callback and chest type from args. On first use it creates a
 * ChestStudio, then plays the chest and hands the studio an action that calls Hide. Hide runs the
 * stored end callback and returns the canvas to overlay mode with input blocking off.
 */
using UnityEngine;
using UnityEngine.UI;

using Localization = Ixvirex.Localization;

namespace Ixvirex.UI.Lobby
{
	public class ChestAnimModal : PanelEx
	{
		[SerializeField]
		private  Image			m_Background;
		[SerializeField]
		private	CanvasGroup		m_CanvasGroup;

		public  ChestStudio		m_ChestStudio{ get; private set;}
		private const string	OPEN_CHEST_PREFAB = "Prefabs/ChestStudio";
		private System.Action	mEndCallBack = () => { };

		public override void Show(params object[] args)
		{
			m_Canvas.enabled = true;
			m_CanvasGroup.blocksRaycasts  = true;
			m_Background.enabled = true;
			m_Canvas.overrideSorting = true;
			m_Canvas.renderMode = RenderMode.ScreenSpaceCamera;
			m_Canvas.sortingOrder = 3;
			// args must hold the end callback at index 0 and the chest type string at index 1, or
			// these casts throw.
			mEndCallBack = (System.Action)args[0];

			string chestType = (string)args[1];

			if(m_ChestStudio == null)
			{
				// The studio is created only once and is reused by later Show calls.
				m_ChestStudio = Res.InstantiateComponent<ChestStudio>(OPEN_CHEST_PREFAB);
				m_ChestStudio.transform.position = new Vector3(0F,-100F,0F);
			}

			try 
			{
				System.Action action = delegate { Hide(); };
				m_ChestStudio.Show(chestType, 2F, action);	
			} 
			catch
			{
				mEndCallBack();
				Hide();
			}
		}

		public override void Hide()
		{
			mEndCallBack();
			m_Background.enabled = false;
			m_Canvas.overrideSorting = false;
			m_Canvas.renderMode = RenderMode.ScreenSpaceOverlay;
			m_CanvasGroup.blocksRaycasts  = false;
			m_Canvas.enabled = false;
		}

	}
}
