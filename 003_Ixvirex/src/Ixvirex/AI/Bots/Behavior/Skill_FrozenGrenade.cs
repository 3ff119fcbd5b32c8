/*
 * Action that throws Fox's grenade once in OnStart. It forces a standing pose and the throw
 * action, works out a release point and an aim rotation, and sends the request to SkillManager. It
 * then succeeds on the first update.
 */
using Ixvirex.AI.Bots.Behavior;

namespace Ixvirex.AI.Bots.Behavior
{
    using UnityEngine;
    using BehaviorDesigner.Runtime;
    using BehaviorDesigner.Runtime.Tasks;

    /// <summary>
    /// Fox技能
    /// </summary>
    [TaskCategory("單人Bot對戰/Fox專用")]
    [TaskDescription("Fox技能")]
    public class Skill_FrozenGrenade : Action
    {
        public SharedMotionAdapter Motion;
        public SharedInt RID;
        public SharedTransform MyMainTrans;
        public SharedTransform MyHeadTrans;
        public SharedFloat MaxRange;
        public SharedFloat MaxAngle;
        public SharedVector3 AimPoint;
        public SharedString SkillID;

        public override void OnStart()
        {
            // Stand is set before Throw on every use, whatever pose the bot was in.
            Motion.Value.SetPose(Ixvirex.Role.RolePose.Stand);
            Motion.Value.SetAction(Ixvirex.Role.ActionState.Throw);
            Transform _mainTrans = MyMainTrans.Value;
            Transform _headTrans = MyHeadTrans.Value;
            // The release point is half a unit in front of the head along the main transform's
            // facing.
            Vector3 _pos = _headTrans.position + _mainTrans.forward * 0.5f;
            // The rotation comes from AIMath.GetRotation, which is given both transforms, the aim
            // point, MaxRange and MaxAngle.
            Quaternion _rot = AIMath.GetRotation(_mainTrans, _headTrans, AimPoint.Value, MaxRange.Value, MaxAngle.Value);
            UseSkillData _data = new UseSkillData()
            {
                User = RID.Value,
                SkItemID = RidManager.GetSerialRID(RID.Value),
                Pos = _pos,
                Rot = _rot,
                SkillID = SkillID.Value,
                WeaponIndex = 0,
            };
            MonoSingletonBase<SkillManager>.Instance.UseSkill(_data);
        }

        public override TaskStatus OnUpdate()
        {
            // Succeeds on the first tick, so the tree never waits on the thrown grenade.
            return TaskStatus.Success;
        }


    }

}
