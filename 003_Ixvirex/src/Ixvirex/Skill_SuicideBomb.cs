/*
 * Spawns the received skill item and, for a user this client maintains, holds a special camera for
 * the skill's 效果時間 plus 0.5.
 */
using UnityEngine;

namespace Ixvirex
{
	public class Skill_SuicideBomb : Skill_SimpleUse
	{
		public Skill_SuicideBomb() { }
		public Skill_SuicideBomb(SkillData _data) : base(_data)
		{
		}

		public override void PerformSkillEffect(UseSkillData _data)
		{
			// 產生技能物件
			SkillManager.Instance.CreateSkillItem(
				_data.User,
				_data.SkItemID,
				_data.Pos, _data.Rot,
				_data.SkillData,
				_data.WeaponIndex,
				_data.IsServerObject,
				0
			);
			
			// 鏡頭
			if(GameLogic.IsMaintainByMine(_data.User))
			{
				// For example, a 效果時間 of 3000 gives 3000 * 0.001 + 0.5 = 3.5.
				CameraControlManager.Instance.SpecialSkillCam((_data.SkillData.效果時間 * 0.001f) + 0.5f, 0.15f, 0.15f);
			}
		}

	}
}
