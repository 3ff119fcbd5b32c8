/*
 * Kinds of lockable target, from Player at 0 to TutorialAI at 4.
 */
using UnityEngine;

namespace Ixvirex{
	public enum LockTargetType{
		Player,
		MimicPlayer,
		MonsterAI,
		SkillItem,
		TutorialAI
	}
}
