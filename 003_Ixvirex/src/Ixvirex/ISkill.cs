/*
 * Declares a skill's lifecycle: data and user id, availability check, press, trigger, cooldown,
 * reset, update and release.
 */
using UnityEngine;

namespace Ixvirex{
	public interface ISkill{

		SkillData SData{get;}
		int User{get;}
		bool CanUseSkill();
		void PressSkill();
		void TriggerSkill();
		void SetSkillCD(float _cdTime);
		void ResetSkill();
		void UpdateSkill();
		void ReleaseSkill();
	}
}
