/*
 * Runs an area-effect skill on a coroutine. OnStart sets the motion to an AreaEffect attack in the
 * Skill action and starts SkillTrigger. SkillTrigger waits one second, then sends the skill
 * request from the cached shot point. It aims the item along the bot's forward direction at the
 * distance of AimPoint. OnUpdate returns Running until mDone is set, and OnEnd despawns any stored
 * item, including when the task is interrupted.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using System.Collections;
using UnityEngine;
using Ixvirex.Role;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskDescription("箭雨")]
    [TaskCategory("單人Bot對戰/Horror專用")]
    public class Skill_HatredBlood : Action
    {
        public SharedMotionAdapter Motion;
        public SharedInt RID;
        public SharedString SkillID;
        public SharedTransform MyMainTrans;
        public SharedVector3 AimPoint;

        private Transform mShootPointTrans = null;

        private SkillItem_HatredBlood mSkillItem;

        private bool mDone;

        public Skill_HatredBlood()
            : base()
        {
        }

        public override void OnAwake()
        {
            IBotData myData = BotManager.BotDatas[RID.Value];
            // Caching the shot point needs this bot's entry in BotDatas at wake time; indexing
            // throws if it is missing.
            this.mShootPointTrans = myData.ShotPoint;
        }

        public override void OnStart()
        {
            Motion.Value.SetAttackType(AttackType.AreaEffect);
            Motion.Value.SetAction(ActionState.Skill);
            mSkillItem = null;
            // mDone is cleared on every start, so a repeated run waits for its own coroutine and
            // not the earlier one.
            mDone = false;

            StartCoroutine(SkillTrigger());
        }

        public override TaskStatus OnUpdate()
        {
            return mDone ? TaskStatus.Success : TaskStatus.Running;
        }

        public override void OnEnd()
        {
            if (mSkillItem != null) mSkillItem.Despawn();
            mSkillItem = null;
        }

        private IEnumerator SkillTrigger()
        {
            yield return new WaitForSeconds(1);

            var manager = MonoSingletonBase<SkillManager>.Instance;
            // This serial ID is both the request's SkItemID and the SkillItemCollect key used to
            // find the spawned item.
            int itemSN = RidManager.GetSerialRID(RID.Value);

            // Without a SkillManager the request and the lookup are both skipped, yet mDone is
            // still set, so the task succeeds.
            if (manager != null)
            {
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
            }

            Transform mainTrans = MyMainTrans.Value;
            var dis = Vector3.Distance(mainTrans.position, AimPoint.Value);

            // Only the distance to AimPoint is used; the direction is the bot's forward. For a bot
            // at the origin facing +z and AimPoint at (0,0,8), the result is (0,0.05,8).
            var aimPos = mainTrans.position + (mainTrans.forward * dis);
            aimPos.y += 0.05f;

            SkillItemBase baseItem;

            if (manager != null && manager.SkillItemCollect.TryGetValue(itemSN, out baseItem))
            {
                mSkillItem = baseItem as SkillItem_HatredBlood; 
                // The cast guards against an item of a different type under the same ID, which
                // would leave mSkillItem null.
                if (mSkillItem != null)
                {
                    mSkillItem.OnAttack(aimPos);
                }
            }

            mDone = true;
        }
    }
}
