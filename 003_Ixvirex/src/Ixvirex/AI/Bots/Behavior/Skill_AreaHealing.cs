/*
 * Beauty's area-heal task reuses Skill_BuffOrDebuff and overrides only the skill request it
 * builds, anchoring that request at the main transform's position and rotation.
 */
using Ixvirex.AI.Bots.Behavior;

namespace Ixvirex.AI.Bots.Behavior
{
    using UnityEngine;
    using BehaviorDesigner.Runtime;
    using BehaviorDesigner.Runtime.Tasks;

    /// <summary>
    /// 光耀祝福 - Beauty 專用
    /// </summary>
    [TaskCategory("單人Bot對戰/Beauty專用")]
    [TaskDescription("光耀祝福")]
    public class Skill_AreaHealing: Skill_BuffOrDebuff
    {
        public SharedTransform MyMainTrans;

        /// <summary>
        /// Builds the request with weapon index 0 and a serial ID from RidManager for the bot's
        /// RID.
        /// </summary>
        protected override UseSkillData GetSkillData()
        {
            Transform _mainTrans = MyMainTrans.Value;
            UseSkillData _data = new UseSkillData()
            {
                User = RID.Value,
                SkItemID = RidManager.GetSerialRID(RID.Value),
                Pos = _mainTrans.position,
                Rot = _mainTrans.rotation,
                SkillID = SkillID.Value,
                WeaponIndex = 0,
            };
            return _data;
        }
    }
}
