/*
 * Action for Bang's heavy punch, run as a coroutine. OnStart resets the completion flag and starts
 * SkillTrigger, OnUpdate reports Running until the coroutine sets mIsCompleted, and OnEnd restores
 * the NormalShoot attack type and Idle action if the task ends first. The coroutine applies a self
 * buff, sends the skill request, waits out the charge, then spawns a hit effect and sends a sphere
 * explosion ahead of the bot.
 */
using Ixvirex.AI.Bots.Behavior;

namespace Ixvirex.AI.Bots.Behavior
{
    using UnityEngine;
    using System.Collections;
    using System.Collections.Generic;
    using BehaviorDesigner.Runtime;
    using BehaviorDesigner.Runtime.Tasks;

    /// <summary>
    /// 極限重擊 - Bang (貞子) Skill
    /// </summary>
    [TaskCategory("單人Bot對戰/Bang專用")]
    [TaskDescription("極限重擊")]
    public class Skill_ChargePunch : Action
    {
        public SharedInt RID;
        public SharedTransform MyMainTrans;
        public SharedMotionAdapter Motion;
        public SharedString SkillID;
        Data_CharacterSkill mTable;
        float mChargeDuration;
        /// <summary>
        /// Set only by the coroutine's last step. OnUpdate and OnEnd both read it to tell a
        /// finished punch from an interrupted one.
        /// </summary>
        bool mIsCompleted;

        public override void OnAwake()
        {
            mTable = Data.CharacterSkill[SkillID.Value];
            // The charge wait is a fixed 1 second, independent of any table value.
            mChargeDuration = 1f;
        }

        public override void OnStart()
        {
            // Reset on every start so a flag left true by a previous run cannot end this run on
            // its first update.
            mIsCompleted = false;
            StartCoroutine(SkillTrigger());
        }

        public override TaskStatus OnUpdate()
        {
            if (mIsCompleted == true)
                return TaskStatus.Success;

            return TaskStatus.Running;
        }

        /// <summary>
        /// If the task stops before the coroutine finishes, this resets the motion. A completed run
        /// has already reset it inside the coroutine.
        /// </summary>
        public override void OnEnd()
        {
            if (mIsCompleted == false)
            {
                Motion.Value.SetAttackType(Ixvirex.Role.AttackType.NormalShoot);
                Motion.Value.SetAction(Ixvirex.Role.ActionState.Idle);
            }
        }

        IEnumerator SkillTrigger()
        {
            // CantMove is set for the whole charge and stays until the coroutine's last steps put
            // NormalShoot and Idle back.
            Motion.Value.SetAttackType(Ixvirex.Role.AttackType.CantMove);
            Motion.Value.SetAction(Ixvirex.Role.ActionState.Skill);
            UseSkillData _data = new UseSkillData()
            {
                User = RID.Value,
                SkItemID = RidManager.GetSerialRID(RID.Value),
                Pos = MyMainTrans.Value.position,
                Rot = MyMainTrans.Value.rotation,
                SkillID = SkillID.Value,
                WeaponIndex = 0,
            };

            // The table's buff time is scaled by 0.001, so a value of 1500 becomes 1.5. The bot's
            // RID is passed as both source and target.
            MonoSingletonBase<BuffManager>.Instance.SetPlayerBuff(RID.Value, RID.Value, mTable.自身buff, mTable.自身buff時間 * 0.001f);
            MonoSingletonBase<SkillManager>.Instance.UseSkill(_data);

            yield return new WaitForSeconds(mChargeDuration);

            SpawnManager.Instance.SpawnUnit("effect/hit_effect", mTable.擊中效果, MyMainTrans.Value.position, MyMainTrans.Value.rotation, null, 30f);
            // The explosion center is placed ahead along the facing by the table's 影響半徑; a value
            // of 2 puts it 2 units in front. It is computed after the wait, so it follows where
            // the bot is facing by then.
            var _pos = MyMainTrans.Value.position + MyMainTrans.Value.forward * mTable.影響半徑;
            MonoSingletonBase<SkillManager>.Instance.SendSkillShoot(RID.Value, 0, _pos, MyMainTrans.Value.forward, SkillID.Value, ShootType.Explosion_Sphere, 0);
            Motion.Value.SetAttackType(Ixvirex.Role.AttackType.NormalShoot);
            Motion.Value.SetAction(Ixvirex.Role.ActionState.Idle);
            mIsCompleted = true;
        }
    }
}
