/*
 * Drag-triggered area-hint skill. After the role action plays, it sends the area position kept by
 * the base, and the received request spawns a skill item there.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>血蛰虫</summary>
    public class Skill_BloodDrain : Skill_AreaHint
    {
        public Skill_BloodDrain() { }
        public Skill_BloodDrain(SkillData _data) : base(_data)
        {
            mTriggerType = SkillData.TriggerType.DragButton;
        }

        protected override void RolePlaySkillAction()
        {
            base.RolePlaySkillAction();

            // Identity rotation, so the spawned item is placed unrotated no matter which way the
            // player faces.
            SendUseSkill(mUsePos, Quaternion.identity);
        }

        public override void PerformSkillEffect(UseSkillData _data)
        {
            SkillManager.Instance.CreateSkillItem(_data.User, _data.SkItemID,
                _data.Pos, _data.Rot,
                _data.SkillData, _data.WeaponIndex, _data.IsServerObject);
        }
    }
}
