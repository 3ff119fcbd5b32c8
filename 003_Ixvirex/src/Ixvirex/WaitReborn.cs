/*
 * Shows a death panel with killer info, a countdown and a quick-respawn button for the own player.
 * GameLogic step events subscribe the kill and alive-state handlers at GameBegin and remove them
 * at GameOver, except in DeathMatch. A kill of the own player restarts HandleRoleKilled_co, which
 * sets the timer, waits, fills in the killer's name, level, headshot, weapon and rank, then fades
 * the panel in. FixedUpdate counts the timer down and hides the panel at zero. A QuickRespawn
 * state change hides it early and adds the elapsed time to the dead-time total.
 */
using System;
using System.Collections;
using DG.Tweening;
using Ixvirex.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
	internal class WaitReborn : MonoBehaviour
	{
		/// <summary>
		/// Added to the countdown start. In single mode, 10.1 shows "10" for 0.1 s, then "09" down
		/// to "01", and the panel hides once under 1 s, about 9.1 s after the kill.
		/// </summary>
		private const float TIME_OFFSET = 0.1f;

		[SerializeField]
		CanvasGroup m_RootGroup;
		[SerializeField]
		RawImage m_PlayerHeadshot;
		[SerializeField]
		RawImage m_WeaponPic;
		[SerializeField]
		Image m_WeaponRankBg;
		[SerializeField]
		Image m_WeaponRankPic;
		[SerializeField]
		Image[] m_WeaponStarLevels = new Image[0];
		[SerializeField]
		Button m_ImmediatelyRebornBtn;
		[SerializeField]
		Text m_ButtonTitle;

		readonly Color mButtonTitleUnavailableColor = new Color(0f, 0f, 0f, 0.5f);
		readonly Color mRespawnIconUnavailableColor = new Color(1f, 1f, 1f, 0.5f);
		readonly Color mDiamondNotEnoughColor = new Color(1f, 0f, 0f, 0.5f);

		[SerializeField]
		Texts m_Texts;
		[SerializeField]
		Image m_ItemIcon;
		[SerializeField]
		Text m_Cost;
		[SerializeField]
		MiniSpriteSheet m_SpriteSheet;

		float mTimeRemain;
		/// <summary>
		/// Starts at -1 so the first FixedUpdate always writes the text. With the timer still at 0,
		/// that first tick shows "00" and calls Hide.
		/// </summary>
		int mLastTime = -1;           // 已上次時間作為判斷有沒有更新的標準
		GameMode mCurrentMode;
		Coroutine mShowCo;
		Tweener mTweener;

		QuickRespawn mQuickRespawnHandler;

		private void Awake()
		{
			// 初始化
			mCurrentMode = ClientData.Instance.GameRoom.GameMode;
			mQuickRespawnHandler = GameLogic.Instance.RespawnHandler;
			m_ButtonTitle.text = Localization.Get("介面文字/立即復活");

			// Single mode wires OnReborn_SinglePlay. Other modes bind OnImmediatelyRebornBtn_Click
			// and hide the button.
			if (mCurrentMode == GameMode.Single)
			{
				m_ImmediatelyRebornBtn.onClick.AddListener(OnReborn_SinglePlay);
			}
			else
			{
				m_ImmediatelyRebornBtn.onClick.AddListener(OnImmediatelyRebornBtn_Click);
				m_ImmediatelyRebornBtn.gameObject.SetActive(false);
			}

			// 武器階級
			m_WeaponRankBg.gameObject.SetActive(false);

			// 開啟事件
			GameLogic.Instance.Event_OnStep += Instance_Event_OnStep;
		}

		private void Instance_Event_OnStep(GameLogic _g)
		{
			if (ClientData.Instance.GameRoom.GameMode == GameMode.DeathMatch)
			{
				return;
			}

			if (_g.CurrentStep == GameLogic.Step.GameOver)
			{
				CharacterStatus.Event_RoleKilled -= CharacterStatus_Event_RoleKilled;
				CharacterStatus.Event_RoleAliveChanged -= CharacterStatus_Event_RoleAliveChanged;
				Hide();
			}
			else if (_g.CurrentStep == GameLogic.Step.GameBegin)
			{
				// Removing before adding keeps exactly one subscription even if GameBegin arrives
				// more than once.
				CharacterStatus.Event_RoleKilled -= CharacterStatus_Event_RoleKilled;
				CharacterStatus.Event_RoleAliveChanged -= CharacterStatus_Event_RoleAliveChanged;
				CharacterStatus.Event_RoleKilled += CharacterStatus_Event_RoleKilled;
				CharacterStatus.Event_RoleAliveChanged += CharacterStatus_Event_RoleAliveChanged;
			}
		}

		private void OnDestroy()
		{
			if (mCurrentMode == GameMode.Single)
			{
				m_ImmediatelyRebornBtn.onClick.RemoveListener(OnReborn_SinglePlay);
			}
			else
			{
				m_ImmediatelyRebornBtn.onClick.RemoveListener(OnImmediatelyRebornBtn_Click);
			}

			CharacterStatus.Event_RoleKilled -= CharacterStatus_Event_RoleKilled;
			CharacterStatus.Event_RoleAliveChanged -= CharacterStatus_Event_RoleAliveChanged;
			if (GameLogic.Instance != null)
				GameLogic.Instance.Event_OnStep -= Instance_Event_OnStep;
        }

        // 計數
        void FixedUpdate()
		{
			// Clamped at 0, so the timer rests at zero between deaths.
			mTimeRemain = Mathf.Max(0f, mTimeRemain - Time.fixedDeltaTime);
			int cuTime = (int)mTimeRemain;

			// 文字數值更新
			if (cuTime != mLastTime)
			{
				mLastTime = cuTime;
				// D2 pads to two digits, so 7 becomes "07".
				m_Texts.TimeRemain.text = cuTime.ToString("D2");

				if (cuTime <= 0) Hide();
			}
		}

		/// <summary>
		/// 復活直接Hide, 自己變動就要計算到自己身上[Q4043]
		/// 計算花費時間.
		/// </summary>
		private void CharacterStatus_Event_RoleAliveChanged(int _playerID, CharacterStatus.PlayerStatus.AliveState _aliveState)
		{
			if (!CharacterStatus.IsMe(_playerID))
			{
				return;
			}

			// Only a QuickRespawn change of the own player counts. For example, respawning with
			// 6.1 s left adds 10 - 6.1 - 0.1 = 3.8 to total_dead_time before hiding.
			if (_aliveState != CharacterStatus.PlayerStatus.AliveState.QuickRespawn)
			{
				return;
			}

			// 計算時間
			ClientData.Instance.GameStatus.total_dead_time += 10 - mTimeRemain - TIME_OFFSET;
			Hide();
		}

		private void CharacterStatus_Event_RoleKilled(int _victimID, int _murdererID)
		{
			if (CharacterStatus.IsMe(_victimID))
			{
				if (mShowCo != null)
				{
					StopCoroutine(mShowCo);
				}

				// A new death stops the previous pending show, so the panel shows the latest
				// kill's info.
				mShowCo = StartCoroutine(HandleRoleKilled_co(_murdererID));
			}
		}

		private IEnumerator HandleRoleKilled_co(int _murdererID)
		{
			// Button state is computed at death time, and only in single mode. The timer starts
			// before the 2 s wait, so the countdown is already running while the panel is still
			// hidden.
			if (mCurrentMode == GameMode.Single)
				SetQuickRespawn();

			// 總時間10秒
			if (GameLogic.IsSingleMode)
			{
				mTimeRemain = 10f + TIME_OFFSET;
			}
			else
			{
				mTimeRemain = CharacterStatus.Instance.DieStayTime + TIME_OFFSET;
			}

			yield return new WaitForSeconds(2f);

			// 死亡訊息
			string murdererName = ClientData.Instance.GameRoom.GetPlayerName(_murdererID);
			string weaponName = CharacterStatus.Instance.GetPlayerWeapon(_murdererID);
			Data_Item weaponItemData = null;

			// The weapon name falls back to empty when the killer has no weapon name or it is
			// missing from the item table. weaponItemData then stays null, which skips the rank
			// sprites and icon below.
			if (!string.IsNullOrEmpty(weaponName) && Data.Item.rawData.TryGetValue(weaponName, out weaponItemData))
			{
				weaponName = weaponItemData.IWeapon.Name;
			}
			else
			{
				weaponName = string.Empty;
			}

			yield return null;

			GameRoleData roleData;
			ClientData.Instance.GameRoom.RoleInfo.TryGetValue(_murdererID, out roleData);

			yield return null;

			m_Texts.KilledMessage.text = Localization.GetMappingFormat("介面文字/死亡訊息", murdererName);
			// The level is padded, so 5 gives "Lv.05". A killer missing from RoleInfo shows
			// "Lv.00".
			m_Texts.PlayerInfo.text = string.Format("Lv.{0:D2}", roleData == null ? 0 : roleData.Level);
			m_Texts.WeaponInfo.text = weaponName;

			// 玩家圖像
			if (roleData != null)
			{
				string role = CharacterStatus.Instance.GetPlayerModelName(_murdererID);
				string skin = CharacterStatus.Instance.GetPlayerModelSkin(_murdererID);
				string iconPath = AssetManUtility.GetRoleHeadIconSmallPath(role, skin);

				AssetManUtility.SetIconFromBundle(m_PlayerHeadshot, iconPath);
			}

			// 武器顯示
			if (AttackManager.Instance.GetPlayerWeapon(_murdererID) != null)
			{
				int murdererWeaponLevel = AttackManager.Instance.GetPlayerWeapon(_murdererID).WData.Level;
				Lobby.SetStarSpritesByWeaponLevel(murdererWeaponLevel, m_WeaponStarLevels);
			}

			// 武器
			if (weaponItemData != null)
			{
				m_WeaponRankBg.sprite = Lobby.GetBGRankSprite(weaponItemData.品級);
				m_WeaponRankPic.sprite = Lobby.GetWeaponRankSprite(weaponItemData.品級);
			}

			// Started separately and not waited on, so Show runs right away.
			StartCoroutine(LoacIcon_co(weaponItemData));
			Show();
		}

		/// <summary>
		/// 讀取武器圖檔
		/// </summary>
		private IEnumerator LoacIcon_co(Data_Item _data)
		{
			if (_data == null)
			{
				yield break;
			}

			// 由data內的icon圖號存放至正確位置再讀取
			string path = string.Format("pic/item/{0}", _data.ICON圖號);

			// 讀取
			SetIconFromBoundleUnit setUnit = AssetManUtility.SetIconFromBundle(m_WeaponPic, path);

			yield return setUnit.Wait();
		}

		/// <summary>
		/// 設置立即復活按鈕
		/// </summary>
		private void SetQuickRespawn()
		{
			int remainItemCount = mQuickRespawnHandler.RemainItemCount;

			// Respawn items take precedence over diamonds. With no items left, the diamond price
			// is shown, and when diamonds are short the title, icon and price are dimmed and the
			// button is disabled.
			if (remainItemCount > 0)
			{
				m_ButtonTitle.color = Color.black;
				m_ItemIcon.sprite = m_SpriteSheet.GetSprite("pic_relive");
				m_ItemIcon.color = Color.white;
				m_Cost.text = remainItemCount.ToString();
				m_Cost.color = Color.black;

				m_ImmediatelyRebornBtn.interactable = true;
			}
			else
			{
				m_ButtonTitle.color = mQuickRespawnHandler.HasEnoughDiamonds ? Color.black : mButtonTitleUnavailableColor;
				m_ItemIcon.sprite = m_SpriteSheet.GetSprite("pic_coin_GS_Game");
				m_ItemIcon.color = mQuickRespawnHandler.HasEnoughDiamonds ? Color.white : mRespawnIconUnavailableColor;
				m_Cost.text = mQuickRespawnHandler.DiamondEachCost.ToString();
				m_Cost.color = mQuickRespawnHandler.HasEnoughDiamonds ? Color.black : mDiamondNotEnoughColor;

				m_ImmediatelyRebornBtn.interactable = mQuickRespawnHandler.HasEnoughDiamonds;
			}
		}

		private void OnReborn_SinglePlay()
		{
			// Sets the QuickRespawn state that CharacterStatus_Event_RoleAliveChanged checks for
			// the own player.
			if (mQuickRespawnHandler.HasItem || mQuickRespawnHandler.HasEnoughDiamonds)
			{
				mQuickRespawnHandler.Use();
				CharacterStatus.Instance.SetAliveState(CharacterStatus.Instance.MinePlayerID, CharacterStatus.PlayerStatus.AliveState.QuickRespawn);
			}
		}

		private void OnImmediatelyRebornBtn_Click()
		{
		}

		#region 顯示/隱藏狀態
		/// <summary>
		/// 顯示
		/// </summary>
		private void Show()
		{
			if (mTweener != null) mTweener.Kill(false);

			// t is declared before assignment so the completion callback can compare mTweener with
			// its own tween. It clears mTweener only if no newer tween has replaced it.
			Tweener t = null; t = m_RootGroup.DOFade(1f, 0.5f).OnComplete(() =>
			{
				// Input is enabled only after the fade-in finishes, while Hide disables it
				// immediately.
				m_RootGroup.interactable = m_RootGroup.blocksRaycasts = true;

				if (mTweener.Equals(t))
				{
					mTweener = null;
				}

				Ixvirex.Game.GameEventDispatcher.OnWaitingForReborn();
			});

			mTweener = t;
		}

		/// <summary>
		/// 隱藏
		/// </summary>
		private void Hide()
		{
			// Also stops a pending HandleRoleKilled_co, so hiding during its 2 s wait keeps the
			// panel from appearing.
			if (mShowCo != null) StopCoroutine(mShowCo);
			if (mTweener != null) mTweener.Kill(false);

			Tweener t = null; t = m_RootGroup.DOFade(0f, 0.25f).OnComplete(() =>
			{
				if (mTweener.Equals(t)) mTweener = null;
			});

			mTweener = t;

			m_RootGroup.interactable = m_RootGroup.blocksRaycasts = false;
		}
		#endregion

		[Serializable]
		class Texts
		{
			public Text KilledMessage;
			public Text PlayerInfo;
			public Text WeaponInfo;
			public Text TimeRemain;
		}
	}
}
