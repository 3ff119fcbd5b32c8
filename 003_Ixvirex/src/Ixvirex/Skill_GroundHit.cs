/*
 * A skill that strikes a ground point just ahead of the user. CanUseSkill refuses when anything in
 * the hit, player or skill-item layers lies within 0.75 units ahead. It then casts 2 units down
 * from that point onto obstacles and stores where it lands. RolePlaySkillAction sends the
 * explosion shot at that stored point, then the skill use 0.1 seconds later, so it depends on
 * CanUseSkill having run first.
 */
using UnityEngine;
using System.Collections;

namespace Ixvirex
{
	// 威力掌(年糕召回)
	public class Skill_GroundHit : Skillbase
	{
		private RaycastHit mSkillHitInfo;
		private Vector3 mSkillHitPos;

		private int mDetectLayer;

		private float mDetectDisForward = 0.75f;
		private float mDetectDisDown = 2.0f;

		public Skill_GroundHit( SkillData _data )
			: base( _data )
		{
            mIsOtherActionBlockUse = true;
			mDetectLayer = (int) ( LayerManager.AttackHitLayer | LayerManager.PlayerLayer | LayerManager.PlayerSkillItemLayer );
		}

		public override void PerformSkillEffect(UseSkillData _data)
		{
			SkillManager.Instance.CreateSkillItem(_data.User, _data.SkItemID, _data.Pos, _data.Rot, _data.SkillData, _data.WeaponIndex, _data.IsServerObject, 0);
		}

		public override bool CanUseSkill()
		{
			if ( !base.CanUseSkill() )
			{
				return false;
			}

			// The ray starts 0.8 units above the user so low ground bumps don't block the forward
			// check.
			Ray ray = new Ray( mUseTrans.position + new Vector3( 0.0f, 0.8f, 0.0f ), mUseTrans.forward );

			if ( Physics.Raycast( ray, mDetectDisForward, mDetectLayer ) )
			{
				return false;
			}

			if ( Physics.Raycast( ray.GetPoint( mDetectDisForward ), Vector3.down, out mSkillHitInfo, mDetectDisDown, (int) LayerManager.ObstacleLayer ) ) 
			{
				// Lifts the point 0.1 units plus the skill's Y offset above the ground that was
				// hit.
				mSkillHitPos = mSkillHitInfo.point + new Vector3( 0.0f, 0.1f + SData.OffsetY, 0.0f );
				return true;
			}

			return false;
		}

		protected override void RolePlaySkillAction()
		{
            base.RolePlaySkillAction();

			// 只有自己需要生成
            SkillManager.Instance.SendSkillShoot( CharacterStatus.Instance.MinePlayerID, 0, mSkillHitPos, Vector3.forward, SData.SkillID, ShootType.Explosion_Sphere, mWeaponIndex );

            Undead.StartCo( DelayUseSkill_co() );
		}

		private IEnumerator DelayUseSkill_co()
		{
			yield return new WaitForSeconds( 0.1f );

			// The rotation is read when the delay ends, not when the skill began.
			SendUseSkill( mSkillHitPos, mUseTrans.rotation );
		}
	}
}
