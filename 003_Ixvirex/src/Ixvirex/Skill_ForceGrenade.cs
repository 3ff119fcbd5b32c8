/*
 * Keeps Skill_Grenade's use handling and, when performed, creates the skill item from the sent
 * item ID, pose, skill data and weapon index.
 */
namespace Ixvirex
{
	public class Skill_ForceGrenade : Skill_Grenade
	{
		#region Constructor

		public Skill_ForceGrenade() { }

		public Skill_ForceGrenade(SkillData _data)
				: base(_data) { }

		#endregion

		public override void PerformSkillEffect(UseSkillData _data)
		{
			MonoSingletonBase<SkillManager>.Instance.CreateSkillItem(
					_data.User, _data.SkItemID, _data.Pos, _data.Rot, _data.SkillData, _data.WeaponIndex, _data.IsServerObject, 0f);
		}
	}
}
