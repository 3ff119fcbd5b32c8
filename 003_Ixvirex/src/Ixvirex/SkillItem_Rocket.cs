/*
 * An entity bullet that flies without gravity and, on despawn, spawns a hit effect at its final
 * position and rotation. mEffectType and mEffect are protected, so subclasses can change the
 * effect category and read the spawned unit.
 */
using UnityEngine;

namespace Ixvirex{
	public class SkillItem_Rocket : SkillItem_EntityBullet
	{

		[SerializeField] private string m_HitEffectName;
		protected AutoDestroyUnit mEffect = null;
		protected string mEffectType = "effect/hit_effect";

		#region override function

		public override void SetData(int _userID, int _skItemID, string _skillID, float _lifeTime, Skillbase _linkSkill, int _weaponIndex, bool _isServerObject)
		{
			mIsUseGravity = false;

			base.SetData(_userID, _skItemID, _skillID, _lifeTime, _linkSkill, _weaponIndex, _isServerObject);

			mEffect = null;
		}

		public override void Despawn()
		{
			mEffect = SpawnManager.Instance.SpawnUnit(mEffectType, m_HitEffectName, transform.position, transform.rotation, null, 30) as AutoDestroyUnit;
			base.Despawn();
		}

		#endregion
	}
}
