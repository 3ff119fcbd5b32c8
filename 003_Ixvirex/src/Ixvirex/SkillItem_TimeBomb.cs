/*
 * A bomb that explodes when it despawns. SetData assigns its layers from AttackManager. Despawn
 * plays the hit sound, spawns m_ExplosionEffectName, and calls SkillShoot with an explosion sphere
 * at its position before the base despawn.
 */
using UnityEngine;
namespace Ixvirex
{
	/// <summary>
	/// 定時炸彈
	/// </summary>
	public class SkillItem_TimeBomb : SkillItemBase
	{
		[SerializeField]
		private string m_ExplosionEffectName = string.Empty;
		protected int mDetectLayer;

		public override void SetData(int _userID, int _skItemID, string _skillID, float _lifeTime,
			Skillbase _linkSkill, int _weaponIndex, bool _isServerObject)
		{
			base.SetData(_userID, _skItemID, _skillID, _lifeTime, _linkSkill, _weaponIndex, _isServerObject);
			gameObject.layer = MonoSingletonBase<AttackManager>.Instance.GetEntityBulletLayer(UserID, SkillID, DamageSource.Skill);
			mDetectLayer = MonoSingletonBase<AttackManager>.Instance.GetSkillHitLayer(UserID, SkillID);
		}

		public override void Despawn()
		{
			AudioMixerManager.Instance.PlaySound(transform.position, null, RawData.擊中音效,"sound/skill_sound","sound", true,
				false);
			SpawnManager.Instance.SpawnUnit("effect/hit_effect", m_ExplosionEffectName, transform.position,
				transform.rotation, null,30);
			SendAttack();
			base.Despawn();
		}

		protected virtual void SendAttack()
		{
			// This calls SkillShoot directly and does not check mController, so every instance
			// that despawns issues the shot.
			MonoSingletonBase<SkillManager>.Instance.SkillShoot(UserID, SkillItemRID, SkillID, transform.position,
				transform.forward, ShootType.Explosion_Sphere, WeaponIndex);
		}
	}
}
