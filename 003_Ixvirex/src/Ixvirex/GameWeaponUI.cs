/*
 * Drives the in-match weapon HUD for the current weapon: bullet counters, reload bar, out-of-range
 * hint, sight widget and a can't-shoot icon. AttackManager and BuffManager events are registered
 * in Awake and removed in OnDestroy; they handle discrete changes such as weapon swaps, shots,
 * reload start and end, scope toggles and buff changes. Update polls the current gun each frame
 * for reload progress, range and sight state. The out-of-range flag is shared state: Update clears
 * it, UpdateOutOfRange recomputes it, and IsShowOutRange and GetSightColor read it later in the
 * same frame.
 */
using Ixvirex;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
	public class GameWeaponUI : MonoBehaviour
	{
		[SerializeField]
		private Text m_MaxBulletCount;                      // 武器子彈最大數
		[SerializeField]
		private Text m_NowBulletCount;                      // 武器子彈剩餘數
		[SerializeField]
		private Text m_OutOfRange;                          // 超出射程提示
		[SerializeField]
		private Image m_ReloadBar;                          // 武器換彈圖層
		[SerializeField]
		private Text m_ReloadText;
		/// <summary>
		/// Candidate sight widgets. OnWeaponChange activates the one whose SightType equals the
		/// weapon's sight and stores it in Sight.
		/// </summary>
		[SerializeField]
		private Image m_CantShootIcon;
		[SerializeField]
		private List<UISightBase> m_Sight = new List<UISightBase>();

		private bool mIsReloading = false;      // 換彈中
		private bool mIsOutOfRange = false;

		/// <summary>
		/// Sight tints that GetSightColor returns for the two scope sight types.
		/// </summary>
		public static Color DUC_COLOR = new Color(0.08f, 0.86f, 1f);
		public static Color FOX_COLOR = new Color(0f, 0.78f, 0f);

		public UISightBase Sight { get; private set; }
		private CameraControlManager mCameraControl { get { return CameraControlManager.Instance; } }
		private AttackManager mAttackMan { get { return AttackManager.Instance; } }

		#region
		/// <summary>
		/// Awake
		/// </summary>
		private void Awake()
		{
			AttackManager.Event_WeaponChanged += OnWeaponChange;
			AttackManager.Event_SomebodyShoot += OnPlayerFire;
			AttackManager.Event_WeaponReload += OnReloading;
			AttackManager.Event_ScopeOn += OnScopeChange;
			BuffManager.Event_MineBuffChanged += OnMineBuffChanged;

			if (m_ReloadText != null)
			{
				m_ReloadText.gameObject.SetActive(false);
			}

			if (m_OutOfRange != null)
			{
				m_OutOfRange.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Update
		/// </summary>
		private void Update()
		{
			if (mAttackMan == null)
			{
				return;
			}

			IWeapon weapon = mAttackMan.Weapon;
			// Cleared every frame so a missing or melee weapon never leaves a stale out-of-range
			// result behind.
			mIsOutOfRange = false;

			if (weapon == null)
			{
				return;
			}

			if (weapon.WeaponType != WeaponType.Meele)
			{
				IGun gun = weapon as IGun;

				// UpdateOutOfRange must run before UpdateSight, because GetSightColor reads the
				// flag it sets.
				UpdateReloading(gun);
				UpdateOutOfRange(gun);
				UpdateSight(gun);
			}
			else if (m_OutOfRange != null)
			{
				m_OutOfRange.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// this.Destroy觸發
		/// </summary>
		private void OnDestroy()
		{
			AttackManager.Event_WeaponChanged -= OnWeaponChange;
			AttackManager.Event_SomebodyShoot -= OnPlayerFire;
			AttackManager.Event_WeaponReload -= OnReloading;
			AttackManager.Event_ScopeOn -= OnScopeChange;
			BuffManager.Event_MineBuffChanged -= OnMineBuffChanged;
		}
		#endregion

		/// <summary>
		/// 更新子彈資訊
		/// 每次開槍/重新填彈/換武器都會呼叫
		/// </summary>
		public void RefreshBulletInfo()
		{
			IWeapon weapon = mAttackMan.Weapon;
			if (weapon == null)
			{
				return;
			}

			switch (weapon.WeaponType)
			{
				case WeaponType.Meele:
					break;
				case WeaponType.Gun:
					IGun gun = weapon as IGun;

					m_NowBulletCount.text = gun.RemainBullet.ToString();
					m_MaxBulletCount.text = string.Format("/{0}", gun.WData.BulletCount.ToString());

					// Turns red at 20% of capacity or less. With 30 rounds the threshold is 6, so
					// 7 shows white and 6 shows red.
					m_NowBulletCount.color = gun.RemainBullet > gun.WData.BulletCount * 0.2f ? Color.white : Color.red;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// 武器換彈 - 圖層顯示與經過時間同步
		/// </summary>
		private void UpdateReloading(IGun _gun)
		{
			if (mIsReloading)
			{
				// Fill grows from 0 to 1 as the remaining time drops. With a 2 s reload and 0.5 s
				// left, fill is 1 - 0.25 = 0.75.
				float nowFill = 1 - (_gun.ReloadRemainTime / _gun.WData.ReloadTime);

				if (m_ReloadBar.fillAmount != nowFill)
				{
					m_ReloadBar.fillAmount = nowFill;
				}
			}
		}

		/// <summary>
		/// UI顯示武器射程
		/// </summary>
		private void UpdateOutOfRange(IGun _gun)
		{
			Vector3 hitPos;

			// Distance target priority is the locked target first, then whatever the camera aim
			// ray hit. Otherwise it falls back to the fire point itself, which gives a distance of
			// 0.
			if (mCameraControl.LockTarget != null)
			{
				// 鎖定模式到敵人距離
				hitPos = mCameraControl.LockTarget.LockTrans.position;
			}
			else if (mAttackMan.CamAimHitInfo.collider != null)
			{
				// 攝像機有hit到物件
				hitPos = mAttackMan.CamAimHitInfo.collider.transform.position;
			}
			else
			{
				hitPos = mAttackMan.PlayerFirePoint;
			}

			mIsOutOfRange = Vector3.Distance(hitPos, mAttackMan.PlayerFirePoint) > _gun.WData.BaseRange;
			m_OutOfRange.gameObject.SetActive(IsShowOutRange());
		}

		/// <summary>
		/// 瞄準圖案更新
		/// </summary>
		private void UpdateSight(IGun _gun)
		{
			Sight.SetTrajectory(_gun.TrajectoryAngle);
			Sight.SetRecoil(_gun.RecoilNow);
			Sight.SetColor(GetSightColor());
		}

		/// <summary>
		/// 判斷顯示'超出射程'圖片
		/// </summary>
		private bool IsShowOutRange()
		{
			if (mAttackMan.Weapon.WeaponType == WeaponType.Meele)
			{
				return false;
			}
			// A sniper weapon without its scope raised does not show the hint.
			if (mAttackMan.IsUseSniper && !mAttackMan.IsSniperScopeOn)
			{
				return false;
			}

			// The hint needs both an enemy under the aim and a distance beyond BaseRange. The two
			// held skills below suppress it even then.
			if (mAttackMan.IsAimEnemy && mIsOutOfRange)
			{
				// 箭雨
				if (SkillItem_HoldAttack.HoldingSkill == SkillType.ArrowRain)
					return false;

				// 鎖定多人
				if (SkillItem_HoldAttack.HoldingSkill == SkillType.MultiLock)
					return false;

				return true;
			}

			return false;
		}

		/// <summary>
		/// 沒按住瞄準前, UI圖顏色只有紅色or白色
		/// </summary>
		private Color GetSightColor()
		{
			// 死亡不顯示
			if (CharacterStatus.Instance.Table[CharacterStatus.Instance.MinePlayerID].Alive == CharacterStatus.PlayerStatus.AliveState.DIED)
			{
				// Fully transparent, which hides the sight while the player is dead.
				return new Color(0f, 0f, 0f, 0f);
			}

			// 普通狀態
			if (mIsOutOfRange == false)
			{
				// Red is used only while in range. When out of range, an aimed or locked enemy
				// falls through to the scope color or white.
				if (mCameraControl.LockTarget != null || mAttackMan.IsAimEnemy)
				{
					return Color.red;
				}
			}

			// 狙擊狀態
			switch (mAttackMan.Weapon.WData.Sight)
			{
				case SightType.DucScope:
					return DUC_COLOR;
				case SightType.FoxScope:
					return FOX_COLOR;
			}

			return Color.white;
		}

		/// <summary>
		/// 更換武器
		/// </summary>
		private void OnWeaponChange(IWeapon _weapon)
		{
			bool showBullet = true, showReload = true;

			// Both are shown by default. Only the gun case can hide them: infinite ammo hides
			// both, and the reload button also needs a magazine larger than one round.
			switch (_weapon.WeaponType)
			{
				case WeaponType.Meele:
					showBullet = false;
					showReload = false;
					break;
				case WeaponType.Gun:
					IGun gun = _weapon as IGun;
					showBullet = !gun.InfinityBullets;
					showReload = gun.WData.BulletCount > 1 && !gun.InfinityBullets;
					break;
			}

			m_NowBulletCount.gameObject.SetActive(showBullet);
			m_MaxBulletCount.gameObject.SetActive(showBullet);

			// Syncs the reload bar and text with the new weapon's reload state. When the weapon is
			// not reloading, this also refreshes the bullet text.
			OnReloading(_weapon.IsReloading);

			MonoSingletonBase<UIManager>.Instance.ReloadButton.gameObject.SetActive(showReload);

			// 瞄準圖片
			for (int i = 0; i < m_Sight.Count; i++)
			{
				bool isActive = _weapon.WData.Sight == m_Sight[i].SightType;
				m_Sight[i].gameObject.SetActive(isActive);

				// If no widget matches, Sight keeps referring to the previously stored widget.
				if (isActive)
				{
					Sight = m_Sight[i];
				}
			}

			// 作用的武器是狙擊關閉狙擊望遠鏡
			if (_weapon.WData.Sight == SightType.DucScope || _weapon.WData.Sight == SightType.FoxScope)
			{
				// Scoped weapons start with the sight widget hidden until the scope-on event shows
				// it.
				OnScopeChange(false);
			}
		}

		/// <summary>
		/// 狙擊鏡
		/// </summary>
		private void OnScopeChange(bool _isOn)
		{
			Sight.gameObject.SetActive(_isOn);
		}

		/// <summary>
		/// 有人開槍
		/// </summary>
		private void OnPlayerFire(int _rid)
		{
			if (!GameLogic.IsMaintainByMine(_rid))
			{
				return;
			}

			RefreshBulletInfo();
		}

		/// <summary>
		/// 重新裝填
		/// </summary>
		private void OnReloading(bool _isReloading)
		{
			mIsReloading = _isReloading;

			if (_isReloading)
			{
				// At reload start the bar is empty and opaque. At reload end the bar is set to
				// full but transparent, so it stays hidden.
				m_ReloadBar.fillAmount = 0;
				m_ReloadBar.color = new Color(1, 1, 1, 1);
				m_ReloadText.gameObject.SetActive(true);
			}
			else
			{
				m_ReloadBar.fillAmount = 1f;
				m_ReloadBar.color = new Color(1, 1, 1, 0f);
				m_ReloadText.gameObject.SetActive(false);

				RefreshBulletInfo();
			}
		}

		private void OnMineBuffChanged(string _buffID, int _senderRID, bool _isON)
		{
			if (m_CantShootIcon != null)
			{
				// The event arguments are ignored; the icon is recomputed from whether the own
				// player currently has the ProhibitShoot buff.
				m_CantShootIcon.gameObject.SetActive(CharacterStatus.Instance.HasBuff(CharacterStatus.Instance.MinePlayerID, BuffStatus.ProhibitShoot));
			}
		}
	}
}
