/*
 * Places a skill item on the ground just ahead of the user. CanUseSkill checks that the space in
 * front is clear and finds the ground there, storing the spot that UseSkill then sends, so a
 * successful CanUseSkill call must come before UseSkill.
 */
using UnityEngine;

namespace Ixvirex
{
	public class Skill_RayGunTower : Skillbase
	{
		private RaycastHit mSkillHitInfo;
		private Vector3 mSkillHitPos;
		
		int mDetectLayer;
		float mDetectDisForward = 1.5f;
		float mDetectDisDown = 2.0f;
		float mItemRadius = 0.5f;
		
		public Skill_RayGunTower() { }
		public Skill_RayGunTower(SkillData _data) : base(_data)
		{
			mDetectLayer = LayerManager.AttackHitLayer | LayerManager.PlayerLayer | LayerManager.PlayerSkillItemLayer;
			mUseTrans = CharacterStatus.Instance.GetPlayerObj(mUser).transform;
		}
		
		protected override void UseSkill()
		{
			base.UseSkill();
			
			SendUseSkill(
				mSkillHitPos,
				mUseTrans.rotation,
				null
			);
		}
		
		public override bool CanUseSkill()
		{
			if(base.CanUseSkill() == false)
				return false;
			
			Ray checkRay = new Ray(mUseTrans.position + new Vector3(0, 0.8f, 0), mUseTrans.forward);
			
			// Anything on the attack-hit, player or player skill item layers within 1.5 units
			// ahead blocks placement.
			if(Physics.Raycast(checkRay, mDetectDisForward, mDetectLayer))
				return false;
			
			// The ground probe starts 1.0 along the ray (1.5 minus the 0.5 radius) and looks up to
			// 2 units down for obstacle-layer ground.
			if(Physics.Raycast(
				checkRay.GetPoint(mDetectDisForward - mItemRadius), Vector3.down,
				out mSkillHitInfo, mDetectDisDown, LayerManager.ObstacleLayer))
			{
				// For example, an OffsetY of 0.2 places the item 0.3 above the hit point.
				mSkillHitPos = mSkillHitInfo.point + new Vector3(0, 0.1f + SData.OffsetY, 0);
				return true;
			}
			
			return false;
		}

		public override void PerformSkillEffect(UseSkillData _data)
		{
			SkillManager.Instance.CreateSkillItem(
				_data.User,
				_data.SkItemID,
				_data.Pos, _data.Rot,
				_data.SkillData,
				_data.WeaponIndex,
				_data.IsServerObject,
				0
			);
		}
	}
}
