/*
 * Action for Fox's beam. It sends the skill request in OnStart, then pushes the bot backward each
 * update until the distance covered reaches the table's 影響長度. OnAwake caches the table row, the
 * bot's IBotData and its shot point. OnStart resets the distance counter, and OnEnd sets the
 * attack type back to NormalShoot.
 */
using Ixvirex.AI.Bots.Behavior;

namespace Ixvirex.AI.Bots.Behavior
{
    using UnityEngine;
    using BehaviorDesigner.Runtime;
    using BehaviorDesigner.Runtime.Tasks;

    /// <summary>
    /// 冰霜射線
    /// </summary>
    [TaskCategory("單人Bot對戰/Fox專用")]
    [TaskDescription("冰霜射線")]
    public class Skill_FrozenShot : Action
    {
        public SharedInt RID;
        public SharedTransform MyMainTrans;
        public SharedTransform MyBodyTrans;
        public SharedMotionAdapter RoleMotion;
        public SharedString SkillID;
        public SharedVector3 AimPoint;
        Data_CharacterSkill mTable;
        IBotData mPlayerData;
        Transform mShootPointTrans;
        /// <summary>
        /// Backward distance counted this run. OnStart resets it, and OnUpdate compares it with
        /// 影響長度 to end the task.
        /// </summary>
        float mMovedDis;

        public override void OnAwake()
        {
            mTable = Data.CharacterSkill[SkillID.Value];
            mPlayerData = BotManager.BotDatas[RID.Value];
            mShootPointTrans = mPlayerData.ShotPoint;
        }

        public override void OnStart()
        {
            RoleMotion.Value.SetAttackType(Ixvirex.Role.AttackType.Charge);
            RoleMotion.Value.SetAction(Ixvirex.Role.ActionState.Skill);
            mMovedDis = 0;

            Transform _bodyTrans = MyBodyTrans.Value;
            Vector3 _pos = _bodyTrans.position + _bodyTrans.forward * 0.2f;

            // The beam is aimed from the shot point toward the aim point, while the request's
            // position is 0.2 units in front of the body.
            Quaternion _rot = Quaternion.LookRotation((AimPoint.Value - mShootPointTrans.position).normalized);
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

        public override void OnEnd()
        {
            RoleMotion.Value.SetAttackType(Ixvirex.Role.AttackType.NormalShoot);
        }

        public override TaskStatus OnUpdate()
        {
            // The speed multiplier is 1 plus MagSpeed, clamped at 0. MagSpeed -0.3 gives 0.7, and
            // -1.5 gives 0.
            float _magSpeed = Mathf.Max(1 + mPlayerData.MagSpeed, 0);
            float _distance = mTable.移動速度 * Time.deltaTime * _magSpeed;

            // Movement is opposite the main transform's facing, in world space.
            Vector3 _distanceV3 = -MyMainTrans.Value.forward * _distance;
            RaycastHit _rayhit;
            // Probes behind the body on the obstacle layer for the step length plus 0.4. A hit
            // skips this tick's move.
            if (Physics.Raycast(MyBodyTrans.Value.position, -MyBodyTrans.Value.forward, out _rayhit, _distance + 0.4f, LayerManager.ObstacleLayer) == false)
            {
                mPlayerData.MoveControl.FixedUpdateMove(_distanceV3, Space.World);
            }
            // The counter grows whether or not the move happened, so the task ends once the
            // would-be distance is covered either way.
            mMovedDis += _distance;

            // With 移動速度 5, a deltaTime of 0.02 and a multiplier of 1, each tick adds 0.1, so an
            // 影響長度 of 3 finishes after 30 ticks.
            if (mMovedDis >= mTable.影響長度)
                return TaskStatus.Success;
            else
                return TaskStatus.Running;
        }
    }
}
