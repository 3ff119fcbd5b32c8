/*
 * Action that fires Beast's barrage once in OnStart and then succeeds on its first update, so from
 * the tree's view the whole skill takes a single tick.
 */
using Ixvirex.AI.Bots.Behavior;

namespace Ixvirex.AI.Bots.Behavior
{
    using UnityEngine;
    using BehaviorDesigner.Runtime;
    using BehaviorDesigner.Runtime.Tasks;

    /// <summary>
    /// 彈幕 - Beast 專用
    /// </summary>
    [TaskCategory("單人Bot對戰/Beast專用")]
    [TaskDescription("彈幕")]
    public class Skill_Barrage : Action
    {
        public SharedInt RID;
        public SharedTransform MyMainTrans;
        public SharedTransform MyBodyTrans;
        public SharedMotionAdapter RoleMotion;
        public SharedString SkillID;

        public override void OnStart()
        {
            // The attack type is set to AreaEffect before the Skill action, and both are set
            // before the request goes to SkillManager.
            RoleMotion.Value.SetAttackType(Ixvirex.Role.AttackType.AreaEffect);
            RoleMotion.Value.SetAction(Ixvirex.Role.ActionState.Skill);
            Transform _mainTrans = MyMainTrans.Value;
            Transform _bodyTrans = MyBodyTrans.Value;
            // The spawn point is half a unit ahead of the body along the main transform's facing.
            // The body sets the origin and the main transform sets the direction.
            Vector3 _pos = _bodyTrans.position + _mainTrans.forward * 0.5f;
            UseSkillData _data = new UseSkillData()
            {
                User = RID.Value,
                SkItemID = RidManager.GetSerialRID(RID.Value),
                Pos = _pos,
                Rot = _mainTrans.rotation,
                SkillID = SkillID.Value,
                WeaponIndex = 0,
            };
            MonoSingletonBase<SkillManager>.Instance.UseSkill(_data);
        }

        public override TaskStatus OnUpdate()
        {
            // Returns success at once whatever the skill request did, so the tree moves straight
            // on.
            return TaskStatus.Success;
        }
    }
}
