/*
 * A standing-only skill that sends its use from the use transform and pauses the camera lock for
 * SData.AliveTime. On perform, it creates the skill item, plus a special camera move for the owner
 * only.
 */
using UnityEngine;

namespace Ixvirex
{
	public class Skill_HumanTorch : Skillbase
	{
		#region Constructor

		public Skill_HumanTorch() { }

		public Skill_HumanTorch(SkillData _data)
				: base(_data)
		{
			// AliveTime is scaled by 0.001 for the block time, so a value of 3000 gives 3 + 1 = 4.
			mAniBlockTime = SData.AliveTime * 0.001f + 1f;
		}

		#endregion

		protected override void UseSkill()
		{
			base.UseSkill();
			SendUseSkill(mUseTrans.position, mUseTrans.rotation, null);
			MonoSingletonBase<CameraControlManager>.Instance.TempCloseLock(SData.AliveTime);
		}

		public override bool CanUseSkill()
		{
			if (!base.CanUseSkill())
				return false;
			if (MonoSingletonBase<CharacterStatus>.Instance.GetLocalPlayerRolePose() != Role.RolePose.Stand)
				return false;
			return true;
		}

		public override void PerformSkillEffect(UseSkillData _data)
		{
			MonoSingletonBase<SkillManager>.Instance.CreateSkillItem(
					_data.User, _data.SkItemID, _data.Pos, _data.Rot, _data.SkillData, _data.WeaponIndex, _data.IsServerObject, 0f);

			if (GameLogic.IsMaintainByMine(_data.User))
				MonoSingletonBase<CameraControlManager>.Instance.SpecialSkillCam(0.5f, 0.15f, 0.15f);
		}
	}
}
