/*
 * A turret that turns its gun base toward its current target and fires ray shots on a fixed
 * interval, alternating between fire points. SetData picks the item's layer and its renderer
 * materials from whether the owner is a teammate, and enemy turrets get an extra red outline
 * material. Each Update turns the base, then, when a controller exists, searches for a target,
 * counts down mAttackGapNow and sends a shot when the countdown reaches zero. Shot only spawns the
 * bullet and muzzle effects.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Ixvirex {
	public class SkillItem_RayGunTower : SkillItem_SearchTarget {

		[SerializeField] private List<Transform> m_FirePoint = null;
		[SerializeField] private Transform m_TowerGunBase = null;
		[SerializeField] private string m_DestroyEffectName;
		[SerializeField] private string m_BulletEffectName;
		[SerializeField] private string m_FireEffectName;
        
		/// <summary>
		/// Seconds until the next shot. Respawn sets it to 1, which delays the first shot by one
		/// second.
		/// </summary>
		private float mAttackGapNow = 0;
		/// <summary>
		/// Toggles between 0 and 1, so only the first two entries of m_FirePoint ever fire.
		/// </summary>
		private int mFireCount = 0;
		private MeshRenderer[] mCachedRenderers;
		private Material[] mOriMaterials;

		#region override function
		public override void SetData(int _userID, int _skItemID, string _skillID, float _lifeTime, Skillbase _linkSkill, int _weaponIndex, bool _isServerObject)
		{
			mIsNeedBloodUI = true;
			base.SetData(_userID, _skItemID, _skillID, _lifeTime, _linkSkill, _weaponIndex, _isServerObject);

			mFireCount = 0;

			this.gameObject.layer = CharacterStatus.Instance.IsTeammate(UserID) ? LayerManager.PlayerSkillItemLayerValue : LayerManager.EnemySkillItemLayerValue;

			if (null == mCachedRenderers) {
				mCachedRenderers = this.transform.GetComponentsInChildren<MeshRenderer>();
			}

			if (null == mOriMaterials) {
				// Captured once from the first renderer and reused for every renderer on every
				// spawn.
				mOriMaterials = mCachedRenderers[0].materials;
			}

			if (CharacterStatus.Instance.IsTeammate(UserID)) {
				foreach (var _renderer in mCachedRenderers) {
					// ToArray gives each renderer its own copy of the original set, which also
					// replaces any outline added on an earlier enemy spawn.
					_renderer.materials = mOriMaterials.ToArray();
				}
			} else {
				foreach (var _renderer in mCachedRenderers) {
					var target_meterial = mOriMaterials.ToList();
					// The outline material is a copy of the first original material, switched to
					// the outline shader, tinted dark red and given width 0.03.
					var mat = new Material(mOriMaterials[0]);
					mat.shader = Shader.Find("Ixvirex/Tank/Outline");
					mat.SetColor("_OutlineColor", new Color(0.63f, 0, 0));
					mat.SetFloat("_Outline", 0.03f);
					target_meterial.Add(mat);

					_renderer.materials = target_meterial.ToArray();
				}
			}
		}

		protected override void Update()
		{
			base.Update();

			UpdateRotate();
			UpdateAttack();
		}

		public override void Shot(SkillShotDetail _shotDetail, Ray _shotRay, csRayHitResult[] _results) {
			var effect = SpawnManager.Instance.SpawnUnit("effect/gun_effect", m_BulletEffectName, _shotDetail.Pos, Quaternion.LookRotation(_shotDetail.Dir), null, 30) as RayBulletUnit;
			effect.SetDestination(_results[0].HitInfo);

            SpawnManager.Instance.SpawnUnit("effect/gun_effect", m_FireEffectName, _shotDetail.Pos, Quaternion.LookRotation(_shotDetail.Dir), null, 30);
        }

		public override void Respawn() {
			base.Respawn();

			mAttackGapNow = 1;
		}

		public override void Despawn()
		{
            SpawnManager.Instance.SpawnUnit("effect/hit_effect", m_DestroyEffectName, transform.position, transform.rotation, null, 30);

			base.Despawn();
		}
		#endregion

		private void UpdateRotate()
		{

			if (AttackTarget != null && AttackTarget.TargetBody() != null)
			{
				var rotate_target = AttackTarget.TargetBody().position - m_TowerGunBase.position;
				// Zeroing y keeps the target direction horizontal, so the gun base only turns left
				// and right.
				rotate_target.y = 0;
				// RotateTowards limits the turn to 轉速 degrees per second: at 90 and a 0.02 second
				// frame the base turns at most 1.8 degrees.
				m_TowerGunBase.rotation = Quaternion.RotateTowards(m_TowerGunBase.rotation, Quaternion.LookRotation(rotate_target), RawData.轉速 * Time.deltaTime);
			}
		}

		private void UpdateAttack()
		{
			if (mController == emControlMaster.None)
				return;

			SearchTarget();

			mAttackGapNow = Mathf.Max(0, mAttackGapNow - Time.deltaTime);

			if (mAttackGapNow <= 0 && AttackTarget != null)
			{
				Vector3 start = m_FirePoint[mFireCount].position;
				Vector3 dir = m_FirePoint[mFireCount].forward;

                MonoSingletonBase<SkillManager>.Instance.SendSkillShoot(UserID, SkillItemRID, start, dir, SkillID, ShootType.Ray, WeaponIndex);

				// 作用間隔 is scaled by 0.001, so 500 gives a 0.5 second gap.
				mAttackGapNow = RawData.作用間隔 * 0.001f;

				if (mFireCount == 0)
				{
					mFireCount = 1;
				}
				else
				{
					mFireCount = 0;
				}
			}
		}
	}
}
