/*
 * Carries one skill-use request; SkillData looks up the skill's row by SkillID and returns null
 * when SkillID is null or empty.
 */
using UnityEngine;

namespace Ixvirex
{
	public struct UseSkillData
	{
		public int User { get; set; }
		public int SkItemID { get; set; }
		public Vector3 Pos { get; set; }
		public Quaternion Rot { get; set; }
		public string SkillID { get; set; }
		public int WeaponIndex { get; set; }
		public bool IsServerObject { get; set; }
		public int[] TargetRID { get; set;}
        public Data_CharacterSkill SkillData { get { return string.IsNullOrEmpty(SkillID) ? null : Data.CharacterSkill[SkillID]; }}
	}
}
