/*
 * Runs a charged skill as a timed sequence on a coroutine. OnAwake caches the bot's shot point and
 * the charge time from the weapon row. OnStart clears the per-run state and starts SkillTrigger.
 * SkillTrigger plays the fire action, waits out the charge, asks SkillManager to use the skill and
 * waits a random hold. It then finds the spawned item by its serial ID and aims it along the bot's
 * facing. OnUpdate reports Running until the coroutine sets mIsCompleted, and OnEnd despawns any
 * item the coroutine found, including when the task is interrupted.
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
    public class Skill_ArrowRain : Action
    {
        public SharedMotionAdapter Motion;
        public SharedInt RID;
        public SharedString WeaponID;
        public SharedString SkillID;
        public SharedTransform MyMainTrans;
        public SharedVector3 AimPoint;

        private Transform mShootPointTrans = null;

        private float mChargeDuration = 0.0f;

        private bool mIsCompleted = false;
        private SkillItem_ArrowRain mSkillItem;

        public Skill_ArrowRain()
            : base()
        {
        }

        public override void OnAwake()
        {
            IBotData myData = BotManager.BotDatas[RID.Value];
            this.mShootPointTrans = myData.ShotPoint;

            Data_Item wpnDat = Data.Item[WeaponID.Value];
            // The weapon data value is in milliseconds, so 1500 becomes a 1.5 second charge wait.
            this.mChargeDuration = wpnDat.箭雨蓄氣 * 0.001f;
        }

        public override void OnStart()
        {
            mIsCompleted = false;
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
            // The hold time is drawn before the charge wait and used only after the skill is sent.
            float rndHoldDuration = Random.Range(0.5f, 1f);

            yield return new WaitForSeconds(this.mChargeDuration);

            // The same serial ID is used as the request's SkItemID and later as the key into
            // SkillItemCollect; a fresh ID at either step would lose the item.
            int itemSN = RidManager.GetSerialRID(RID.Value);
            // If there is no SkillManager, the skill is not sent, no item is found, and the task
            // still completes.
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

            yield return new WaitForSeconds(rndHoldDuration);

            Transform mainTrans = MyMainTrans.Value;
            var dis = Vector3.Distance(mainTrans.position, AimPoint.Value);

            // The aim keeps the distance to AimPoint but uses the bot's forward direction rather
            // than AimPoint's direction. With the bot at the origin facing +z and AimPoint at
            // (3,0,4), dis is 5, which gives (0,0.05,5) after the lift below.
            var aimPos = mainTrans.position + (mainTrans.forward * dis);
            aimPos.y += 0.05f;

            SkillItemBase baseItem;

            if (manager != null && manager.SkillItemCollect.TryGetValue(itemSN, out baseItem))
            {
                mSkillItem = baseItem as SkillItem_ArrowRain;
                if (mSkillItem != null)
                {
                    mSkillItem.OnAttack(aimPos);
                }
            }

            mIsCompleted = true;
        }
    }
}
