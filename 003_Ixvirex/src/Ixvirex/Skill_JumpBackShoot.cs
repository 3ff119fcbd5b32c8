/*
 * A linear-shoot drag skill with a fixed initial speed of 100 and a lifetime of 10 that blocks
 * other actions. It refuses use while the local player's frame reports IsAgainst, sends its use at
 * mUseAngle, and on perform fires an immediate ray attack from the gun_effect bundle.
 */
using UnityEngine;

namespace Ixvirex
{
	public class Skill_JumpBackShoot : Skill_LinearShoot
	{
		#region Override Property

		protected override float mInitSpeed
		{
			get { return 100; }
		}

		protected override float mLifeTime
		{
			get { return 10f; }
		}

		#endregion

		#region Constructor

		public Skill_JumpBackShoot() { }

		public Skill_JumpBackShoot(SkillData _data)
				: base(_data)
		{
			mTriggerType = SkillData.TriggerType.DragButton;
			mIsOtherActionBlockUse = true;
		}

		#endregion

		#region IUseSkill Implementation

		public override bool CanUseSkill()
		{
			if (MonoSingletonBase<CharacterStatus>.Instance.Table[MonoSingletonBase<CharacterStatus>.
					Instance.MinePlayerID].Frame.IsAgainst)
				return false;
			return base.CanUseSkill();
		}

		protected override void UseSkill()
		{
			base.UseSkill();
			SendUseSkill(mUseTrans.position, mUseAngle, null);
		}

		public override void PerformSkillEffect(UseSkillData _data)
		{
			SpawnUnit item = MonoSingletonBase<SkillManager>.Instance.ImmediateAttack(
					_data.User, _data.SkItemID, _data.SkillData.Id, _data.Pos, _data.Rot,
					_data.SkillData, ShootType.Ray, _data.WeaponIndex, "effect/gun_effect");

			if (item != null)
			{
				RayBulletUnit rayBullet = item as RayBulletUnit;
				if (rayBullet != null)
				{
					// For a RayBulletUnit, a ray from the sent position along the sent rotation's
					// forward is cast against the user's skill hit layer, with int.MaxValue as the
					// distance. The resulting hit data is passed to SetDestination.
					int checkLayer = MonoSingletonBase<AttackManager>.Instance.GetSkillHitLayer(_data.User, _data.SkillID);
					Ray ray = new Ray(_data.Pos, _data.Rot * Vector3.forward);
					RaycastHit rayHit;
					Physics.Raycast(ray, out rayHit, int.MaxValue, checkLayer);
					rayBullet.SetDestination(rayHit);
				}
			}
		}

		#endregion
	}
}
