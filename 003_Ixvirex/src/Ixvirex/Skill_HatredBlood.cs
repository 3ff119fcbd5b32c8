/*
 * An area-hint drag skill that blocks other actions for 1.5. It sends its use from
 * RolePlaySkillAction at the chosen area point mUsePos with identity rotation, and creates the
 * skill item when performed.
 */
using UnityEngine;
using Pathfinding;

namespace Ixvirex
{
	public class Skill_HatredBlood : Skill_AreaHint
	{
		#region Constructor

		public Skill_HatredBlood() { }

		public Skill_HatredBlood(SkillData _data)
				: base(_data)
		{
			mTriggerType = SkillData.TriggerType.DragButton;
			mIsOtherActionBlockUse = true;
			mAniBlockTime = 1.5f;
		}

		#endregion

		public override bool CanUseSkill()
		{
			// The skill cannot be used while the local player's frame reports IsAgainst.
			if (MonoSingletonBase<CharacterStatus>.Instance.Table[MonoSingletonBase<CharacterStatus>.Instance.MinePlayerID].Frame.IsAgainst)
				return false;
			return base.CanUseSkill();
		}

		protected override void RolePlaySkillAction()
		{
			base.RolePlaySkillAction();
			SendUseSkill(mUsePos, Quaternion.identity, null);
		}

		public override void PerformSkillEffect(UseSkillData _data)
		{
			MonoSingletonBase<SkillManager>.Instance.CreateSkillItem(
					_data.User, _data.SkItemID, _data.Pos, _data.Rot, _data.SkillData, _data.WeaponIndex, _data.IsServerObject, 0f);
		}
	}
}
