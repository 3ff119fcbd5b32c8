/*
 * Beauty's drain task reuses Skill_BuffOrDebuff and overrides only the skill request, which it
 * places at the main transform's position.
 */
using Ixvirex.AI.Bots.Behavior;

namespace Ixvirex.AI.Bots.Behavior
{
    using UnityEngine;
    using BehaviorDesigner.Runtime;
    using BehaviorDesigner.Runtime.Tasks;

    /// <summary>
    /// 血之淬煉 - Beauty 專用
    /// </summary>
    [TaskCategory("單人Bot對戰/Beauty專用")]
    [TaskDescription("血之淬煉")]
    public class Skill_DrainBlood : Skill_BuffOrDebuff
    {
        public SharedTransform MyMainTrans;

        /// <summary>
        /// The rotation is Quaternion.identity, so this request carries no facing, unlike the area
        /// heal, which passes the main rotation.
        /// </summary>
        protected override UseSkillData GetSkillData()
        {
            Transform _mainTrans = MyMainTrans.Value;
            UseSkillData _data = new UseSkillData()
            {
                User = RID.Value,
                SkItemID = RidManager.GetSerialRID(RID.Value),
                Pos = _mainTrans.position,
                Rot = Quaternion.identity,
                SkillID = SkillID.Value,
                WeaponIndex = 0,
            };
            return _data;
        }
    }
}
