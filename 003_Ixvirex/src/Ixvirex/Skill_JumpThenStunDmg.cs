/*
 * A skill that blocks other actions while its animation plays and can be used only while the local
 * player stands and is not in the ClimbF state. UseSkill broadcasts a named effect and adjusts the
 * camera. RolePlaySkillAction sends the use request from the character's effect root and shakes
 * the camera. PerformSkillEffect spawns the skill item described by the UseSkillData it receives.
 */
using UnityEngine;

namespace Ixvirex
{
	public class Skill_JumpThenStunDmg : Skillbase
	{
		public Skill_JumpThenStunDmg() { }
		public Skill_JumpThenStunDmg(SkillData _data) : base(_data)
		{
			mIsOtherActionBlockUse = true;
			// The block time grows with AliveTime: an AliveTime of 2000 gives 2000 * 0.001 + 1 =
			// 3.
			mAniBlockTime = SData.AliveTime * 0.001f + 1;
		}
		
		protected override void UseSkill()
		{
			base.UseSkill();
			
			string effectName = "EF_SHGather001";
			
			CharacterOperator chOperator = CharacterStatus.Instance.GetPlayerOperator(CharacterStatus.Instance.MinePlayerID);
			Quaternion shockRotation = Quaternion.LookRotation(chOperator.transform.forward);
			// The effect is sent with a zero position and faces the local player's forward
			// direction.
			GameNetwork.RPC("RPC_CreateEff", GSRPCMode.All, mUser, effectName, Vector3.zero, shockRotation, 0.32f);
			
			// The lock is lifted for Length / Speed, so a Length of 10 at Speed 5 gives 2.
			CameraControlManager.Instance.TempCloseLock(SData.Length / SData.Speed);
			CameraControlManager.Instance.SpecialSkillCam(1.5f, -20f, 0.15f);
		}
		
		public override bool CanUseSkill()
		{
			if(base.CanUseSkill() == false)
				return false;
			
			if(CharacterStatus.Instance.GetLocalPlayerRolePose() != Ixvirex.Role.RolePose.Stand)
				return false;
			
			// 不能在爬牆時使用這個技能
			if(CharacterStatus.Instance.GetLocalPlayerActionState() == Ixvirex.Role.ActionState.ClimbF)
				return false;
			
			return true;
		}

		protected override void RolePlaySkillAction()
		{
			base.RolePlaySkillAction();
			
			CharacterOperator chOperator = CharacterStatus.Instance.GetPlayerOperator(CharacterStatus.Instance.MinePlayerID);
			SendUseSkill(
				chOperator.EffectPt.Root.position,
				chOperator.EffectPt.Root.rotation,
				null
			);
			
			CameraControlManager.Instance.ShakeCamera(0.75f, 0.1f, 1.5f, 1.5f);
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
