/*
 * Runs a charged hold-attack skill on a coroutine. OnAwake caches the shot point and the charge
 * time from the weapon row. SkillTrigger plays the fire action, waits the charge, sends the skill
 * request, then waits a random hold of 0.5 to 1 second. After that it finds the spawned item by
 * its serial ID and fires it from the shot point at AimPoint. OnUpdate waits for mIsCompleted, and
 * OnEnd despawns any item the coroutine stored.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using System.Collections;
using UnityEngine;
using Ixvirex.Role;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskCategory("單人Bot對戰/Horror專用")]
    [TaskDescription("蓄氣擊")]
    public class Skill_PowerfulChargeAttack : Action
    {
        public SharedMotionAdapter Motion;
        public SharedInt RID;
        public SharedString WeaponID;
        public SharedString SkillID;
        public SharedVector3 AimPoint;

        private Transform mShootPointTrans = null;

        private float mChargeDuration = 0.0f;

        private bool mIsCompleted = false;
        private SkillItem_HoldAttack mSkillItem;

        public Skill_PowerfulChargeAttack()
            : base()
        {
        }

        public override void OnAwake()
        {
            IBotData myData = BotManager.BotDatas[RID.Value];
            this.mShootPointTrans = myData.ShotPoint;

            Data_Item wpnDat = Data.Item[WeaponID.Value];
            // Charge time is read in milliseconds and turned into seconds; 800 becomes 0.8
            // seconds.
            this.mChargeDuration = wpnDat.蓄氣擊蓄氣 * 0.001f;
        }

        public override void OnStart()
        {
            mIsCompleted = false;
            // Resetting both fields on start keeps a repeated run from reporting the earlier run's
            // completion or despawning its item.
            mSkillItem = null;

            StartCoroutine(SkillTrigger());
        }

        public override TaskStatus OnUpdate()
        {
            if (mIsCompleted) return TaskStatus.Success;
            else return TaskStatus.Running;
        }

        public override void OnEnd()
        {
            if (mSkillItem != null) mSkillItem.Despawn();
            mSkillItem = null;
        }

        private IEnumerator SkillTrigger()
        {
            Motion.Value.SetAction(ActionState.Fire);

            var manager = MonoSingletonBase<SkillManager>.Instance;
            float rndHoldDuration = Random.Range(0.5f, 1f);

            yield return new WaitForSeconds(this.mChargeDuration);

            // The serial ID is the link between this request and the SkillItemCollect lookup after
            // the hold.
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

            yield return new WaitForSeconds(rndHoldDuration);

            SkillItemBase baseItem;

            if (manager.SkillItemCollect.TryGetValue(itemSN, out baseItem))
            {
                mSkillItem = baseItem as SkillItem_HoldAttack;
                // The item fires from the shot point's current position, read after both waits,
                // toward AimPoint's value at that moment.
                mSkillItem.OnAttack(mShootPointTrans.position, AimPoint.Value);
            }

            mIsCompleted = true;
        }
    }
}
