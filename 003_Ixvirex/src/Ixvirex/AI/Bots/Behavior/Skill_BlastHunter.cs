/*
 * Drives a charge-type skill. OnStart switches the motion to a Charge attack in the Skill action
 * and starts SkillTrigger. OnUpdate reports Success on the first tick without waiting for the
 * coroutine. After a fixed 0.9 second delay, SkillTrigger sends the skill request from the cached
 * shot point. It then looks up the spawned item by the same serial ID and fires it from the shot
 * point toward AimPoint. OnEnd despawns the item only if the coroutine has already stored it.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using System.Collections;
using UnityEngine;
using Ixvirex.Role;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskDescription("蓄氣擊")]
    [TaskCategory("單人Bot對戰/Horror專用")]
    public class Skill_BlastHunter : Action
    {
        public SharedMotionAdapter Motion;
        public SharedInt RID;
        public SharedString SkillID;
        public SharedVector3 AimPoint;

        private Transform mShootPointTrans = null;

        private SkillItem_BlastHunter mSkillItem;

        public Skill_BlastHunter()
            : base()
        {
        }

        public override void OnAwake()
        {
            IBotData myData = BotManager.BotDatas[RID.Value];
            // Indexing BotDatas throws if this bot's RID is not registered yet, so the tree must
            // wake after the bot is added.
            this.mShootPointTrans = myData.ShotPoint;
        }

        public override void OnStart()
        {
            // The attack type is set before the action, in the same order as the other skill tasks
            // that use ActionState.Skill.
            Motion.Value.SetAttackType(AttackType.Charge);
            Motion.Value.SetAction(ActionState.Skill);
            mSkillItem = null;

            StartCoroutine(SkillTrigger());
        }

        public override TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }

        public override void OnEnd()
        {
            if (mSkillItem != null) mSkillItem.Despawn();
            mSkillItem = null;
        }

        private IEnumerator SkillTrigger()
        {
            yield return new WaitForSeconds(0.9f);

            var manager = MonoSingletonBase<SkillManager>.Instance;
            // This serial ID ties the UseSkill request to the SkillItemCollect lookup that
            // follows.
            int itemSN = RidManager.GetSerialRID(RID.Value);

            var charSkillDat = new UseSkillData
            {
                User = RID.Value,
                SkItemID = itemSN,
                Pos = mShootPointTrans.position,
                Rot = mShootPointTrans.rotation,
                SkillID = SkillID.Value,
                WeaponIndex = 0
            };

            manager.UseSkill(charSkillDat);

            SkillItemBase baseItem;

            if (manager.SkillItemCollect.TryGetValue(itemSN, out baseItem))
            {
                mSkillItem = baseItem as SkillItem_BlastHunter;
                mSkillItem.OnAttack(mShootPointTrans.position, AimPoint.Value);
            }
        }
    }
}
