/*
 * Spawns a ray-shot skill item that stays pinned to the master's effect point each frame. For
 * controllers other than MePlayer, it answers each of the master's shots with a symmetric fan of
 * ray shots sent through SkillManager. Shot draws the tracer toward the first hit and bullet holes
 * on each non-player hit.
 */
using UnityEngine;

namespace Ixvirex
{
	/// <summary>
	/// 技能物件:分身射擊
	/// </summary>
	public class SkillItem_CloneShot : SkillItemBase
	{
		private string               mBulletEffect       = string.Empty;

		/// <summary>
		/// 瞄準點
		/// </summary>
		private Vector3 mAimPoint
		{
			get
			{
				// MePlayer aims at the AttackManager hit point; every other controller aims at
				// Vector3.one.
				switch (mController)
				{
					case emControlMaster.MePlayer:
						return MonoSingletonBase<AttackManager>.Instance.AimHitPoint;
					case emControlMaster.SingleAI:
						return Vector3.one;
				}

				return Vector3.one;
			}
		}

		public override void SetData(int _userID, int _skItemID, string _skillID, float _lifeTime, Skillbase _linkSkill, int _weaponIndex, bool _isServerObject)
		{
			base.SetData(_userID, _skItemID, _skillID, _lifeTime, _linkSkill, _weaponIndex, _isServerObject);

			mBulletEffect = MonoSingletonBase<AttackManager>.Instance.GetPlayerWeapon(UserID, 0).WData.BulletEffectName;

			// The shoot subscription exists only for non-MePlayer controllers, and Despawn removes
			// it under the same condition.
			if (mController != emControlMaster.MePlayer)
			{
				AttackManager.Event_SomebodyShoot += OnMasterShoot;
			}

			mDespawnDelayTime                     = 0.5f;
		}

		protected override void Update()
		{
			base.Update();

			if (MonoSingletonBase<CharacterStatus>.IsExists)
			{
				// The item only moves while CharacterStatus exists and the master's operator is
				// found. Otherwise it keeps its last pose.
				var plyOper = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerOperator(UserID);
				if (plyOper != null)
				{
					var eftPt         = plyOper.EffectPt.Root;
					transform.position      = eftPt.position;
					transform.rotation      = eftPt.rotation;
				}
			}
		}

		public override void Despawn()
		{
			base.Despawn();

			if (mController != emControlMaster.MePlayer)
			{
				AttackManager.Event_SomebodyShoot -= OnMasterShoot;
			}
		}

		public override void Shot(SkillShotDetail _shotDetail, Ray _shotRay, csRayHitResult[] _results)
		{
			if (!SpawnManager.IsExists) return;

			var bullet = SpawnManager.Instance.SpawnUnit("effect/gun_effect", mBulletEffect, _shotDetail.Pos, Quaternion.LookRotation(_shotDetail.Dir), null, 30) as RayBulletUnit;
			if (bullet == null) return;
			bullet.SetDestination(_results[0].HitInfo);
			
			for (int i = 0; i < _results.Length; i ++)
			{
				var result = _results[i];
				if (result.HitInfo.collider == null) continue;

				if (!result.IsHitPlayer)
				{
					var hitUnit = SpawnManager.Instance.SpawnUnit("effect/gun_effect", "EF_Hit_BulletHoles01", result.HitInfo.point, Quaternion.LookRotation(result.HitInfo.normal), result.HitInfo.collider.transform, 30);
					hitUnit.transform.localScale = Vector3.one;
				}
			}
		}

		private void OnMasterShoot(int _rid)
		{
			if (_rid != UserID) return;

			// Shots start one unit above the item's position.
			Vector3  firePos = transform.position + Vector3.up * 1f;

			int          doubleCounter = 1;
			// Directions alternate left and right with a widening angle. For example, with 目標上限 4
			// and 初始角度 10, the angles are -10, +10, -20, +20.
			for (int i = 1; i <= RawData.目標上限; i ++)
			{
				int     r             = i % 2;
				float   rY            = RawData.初始角度 * doubleCounter * (r == 0 ? 1f : -1f);
				Vector3 fireDir       = mAimPoint - firePos;
				fireDir               = Quaternion.Euler(new Vector3(0f, rY, 0f)) * fireDir;
				MonoSingletonBase<SkillManager>.Instance.SendSkillShoot(UserID, SkillItemRID, firePos, fireDir, SkillID, ShootType.Ray, WeaponIndex);

				// The step grows after each even shot, so each pair shares one magnitude.
				if (r == 0) doubleCounter ++;
			}
		}
	}
}
