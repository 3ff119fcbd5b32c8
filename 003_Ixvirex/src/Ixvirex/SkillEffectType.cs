/*
 * Skill effect phases: Use, Hit or Special, numbered 0 to 2.
 */
namespace Ixvirex{
	public enum SkillEffectType{
		Use,
		Hit,
		Special
	}
}
