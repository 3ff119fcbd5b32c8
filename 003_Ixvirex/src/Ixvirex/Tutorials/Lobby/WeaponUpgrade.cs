/*
 * Plays a scripted weapon-upgrade demo for item "10006" using one material. Start snaps the
 * progress bar to 0 and previews 50, fills the labels, then loads the icon. Request stops the
 * button pulse, plays the level-up animation, disables the button and tweens the bar. When
 * Event_TweenCompleted fires, the callback sets the material count to zero, refreshes the labels
 * and calls StepEnd on LobbyTutorialMain.
 */
using Ixvirex.UI.Components;
using Ixvirex.UI.Lobby;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tutorials.Lobby
{
	public class WeaponUpgrade : MonoBehaviour
	{
		[SerializeField]
		private LobbyTutorialMain m_Main;

		[SerializeField]
		private Text m_PageTitle;
		[SerializeField]
		private Text m_WeaponTitle;
		[SerializeField]
		private Text m_PowerTitle;
		[SerializeField]
		private Text m_UpgradeButtonTitle;
		[SerializeField]
		private Text m_IncreaseExpTitle;
		[SerializeField]
		private Text m_RequireExpTitle;
		[SerializeField]
		private Text m_CostTitle;
		[SerializeField]
		private Text m_NoMaterialTip;

		[SerializeField]
		private Text m_Power;
		[SerializeField]
		private Text m_Level;
		[SerializeField]
		private Text m_MaterialCount;
		[SerializeField]
		private Text m_Cost;

		[SerializeField]
		private ProgressBarTweening m_BarTween;
		
		[SerializeField]
		private UltraAnim m_ButtonTween;

		[SerializeField]
		private RawImage m_PreviewIcon;

		[SerializeField]
		private WeaponStudio m_WeaponStudio;

		[SerializeField]
		private GameObject m_MaterialRoot;

		[SerializeField]
		private Button m_UpgradeButton;

		[SerializeField]
		private UltraAnim m_LevelupAnim;

		/// <summary>
		/// Starts at 1, so the first SetData shows the material and its cost. The tween callback
		/// sets it to 0, after which SetData hides m_MaterialRoot and shows the no-material tip.
		/// </summary>
		private int mMaterialCount = 1;

		private void Awake()
		{
			m_BarTween.Event_TweenCompleted += Event_TweenCallback;
		}

		private void Start()
		{
			m_BarTween.ShowImmediately(0f);
			m_BarTween.Preview(50f);

			SetData();
			StartCoroutine(Load());
		}

		private void OnEnable()
		{
			m_WeaponStudio.Show("10006", WeaponDemoPos.Warehouse);
		}

		private void OnDestroy()
		{
			// Unsubscribes the handler added in Awake, so a destroyed page is no longer called
			// when the tween completes.
			m_BarTween.Event_TweenCompleted -= Event_TweenCallback;
		}

		public void Request()
		{
			m_ButtonTween.Stop();
			m_LevelupAnim.PlaySection("play", 0);
			// Disabling the Button component stops it from triggering Request again while the bar
			// animates.
			m_UpgradeButton.enabled = false;
			m_MaterialCount.text = "0";
			m_BarTween.ShowTween(0f, 50f, 100f);
		}

		private void SetData()
		{
			m_PageTitle.text = Localization.Get("調整武器/介面訊息8");
			m_WeaponTitle.text = Localization.Get("道具名稱/10006");
			m_UpgradeButtonTitle.text = Localization.Get("調整武器/介面訊息8");
			m_PowerTitle.text = Localization.Get("lobby/共用武器/介面訊息02");
			m_IncreaseExpTitle.text = Localization.Get("調整武器/介面訊息20");
			m_RequireExpTitle.text = Localization.Get("調整武器/介面訊息21");
			m_CostTitle.text = Localization.Get("調整武器/介面訊息22");
			m_NoMaterialTip.text = Localization.Get("調整武器/29");

			Data_Item info = Data.Item["10006"];
			Data_Item materialInfo = Data.Item["80001"];

			m_Power.text = info.基礎火力.ToString();
			m_Level.text = "1";
			// The cost is the 升級價格 of material 80001 while a material remains, otherwise "0".
			m_Cost.text = mMaterialCount > 0 ? materialInfo.升級價格.ToString() : "0";
			m_MaterialCount.text = mMaterialCount.ToString();
			m_MaterialRoot.SetActive(mMaterialCount > 0);
			m_NoMaterialTip.enabled = mMaterialCount == 0;

			// The IsPlaying check keeps a repeated SetData call from restarting the button pulse
			// while it is already looping.
			if (!m_ButtonTween.IsPlaying)
			{
				m_ButtonTween.PlaySection("play", -1);
			}
		}

		private IEnumerator Load()
		{
			yield return AssetManUtility.SetIconFromBundle(m_PreviewIcon, "pic/item/item_010").Wait();
		}

		private void Event_TweenCallback()
		{
			mMaterialCount = 0;
			SetData();
			m_Main.StepEnd();
		}
	}
}
