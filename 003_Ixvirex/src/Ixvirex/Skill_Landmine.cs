/*
 * Puts the skill's effect on the ground beneath the user. CanUseSkill finds the ground and stores
 * the point there, and UseSkill sends that stored point, so UseSkill depends on a successful
 * CanUseSkill call having run before it.
 */
using UnityEngine;

namespace Ixvirex
{
	public class Skill_Landmine : Skillbase
	{
		private RaycastHit mSkillHitInfo;
		private Vector3 mSkillHitPos;
		
		public Skill_Landmine() { }
		public Skill_Landmine(SkillData _data) : base(_data)
		{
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
			
			// Only obstacle-layer ground within 2 units straight below counts; when nothing is
			// hit, the skill can't be used.
			if(Physics.Raycast(
				mUseTrans.position, Vector3.down,
				out mSkillHitInfo, 2f, LayerManager.ObstacleLayer))
			{
				// The point is lifted 0.1 above the hit surface.
				mSkillHitPos = mSkillHitInfo.point + new Vector3(0, 0.1f, 0);
				
				return true;
			}
			else
				return false;
		}
		
		public override void PerformSkillEffect(UseSkillData _data)
		{
			CharacterOperator chOperator = CharacterStatus.Instance.GetPlayerOperator(_data.User);
			Transform optionPt = (chOperator == null) ? null : chOperator.EffectPt.EffectLight01;
			
			SkillManager.Instance.CreateSimpleEffect(
				_data.User,
				_data.Pos, _data.Rot,
				_data.SkillData,
				optionPt,
				SkillEffectType.Use,
				"effect/skill_effect"
			);
		}
		
		
	}
}
