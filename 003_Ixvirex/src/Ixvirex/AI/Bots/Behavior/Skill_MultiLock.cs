/*
 * Runs a charged skill that can lock onto several enemies. OnAwake caches the shot point, the
 * charge time, the target limit and the squared detection radius. SkillTrigger plays the fire
 * action, waits the charge, sends the skill request and then waits a random hold. It then finds
 * the spawned item and passes it either the locked targets or the shot point and forward
 * direction. OnUpdate reports Running until mIsCompleted is set, and OnEnd despawns any stored
 * item.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ixvirex.Role;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskCategory("單人Bot對戰/Horror專用")]
    [TaskDescription("多重鎖定")]
    public class Skill_MultiLock : Action
    {
        public SharedMotionAdapter Motion;
        public SharedInt RID;
        public SharedInt MyTeam;
        public SharedString WeaponID;
        public SharedString SkillID;
        public SharedTransform MyMainTrans;
        public SharedVector3 AimPoint;

        private Transform mShootPointTrans = null;
        private float mChargeDuration = 0.0f;

        private int mLockLimitedCount;
        private float mDetectRadius;
        private bool mIsCompleted = false;
        private SkillItem_MultiLock mSkillItem;

        public Skill_MultiLock()
            : base()
        {
        }

        public override void OnAwake()
        {
            IBotData myData = BotManager.BotDatas[RID.Value];
            this.mShootPointTrans = myData.ShotPoint;

            Data_Item wpnDat = Data.Item[WeaponID.Value];
            // The weapon value is in milliseconds; 1200 becomes a 1.2 second charge wait.
            this.mChargeDuration = wpnDat.多重鎖定蓄氣 * 0.001f;

            Data_CharacterSkill skillDat = Data.CharacterSkill[SkillID.Value];
            this.mLockLimitedCount = skillDat.目標上限;
            // The radius is stored squared so GetLockedList can compare it with sqrMagnitude
            // without a square root; a radius of 10 becomes 100.
            this.mDetectRadius = skillDat.偵測半徑 * skillDat.偵測半徑;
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
            // The random hold, between 0.5 and 1 second, is drawn now but waited on only after the
            // skill request is sent.
            float rndHoldDuration = Random.Range(0.5f, 1f);

            yield return new WaitForSeconds(this.mChargeDuration);

            // The same serial ID must be used for SkItemID and the SkillItemCollect lookup, or the
            // item is not found.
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
                mSkillItem = baseItem as SkillItem_MultiLock;
                List<ILockableTarget> lockedList = GetLockedList();
                // With no valid target, the item is fired straight ahead from the shot point along
                // the bot's forward direction.
                if (lockedList.Count > 0)
                    mSkillItem.OnHoldAttackByAI(lockedList, mShootPointTrans.position);
                else
                    mSkillItem.OnHoldAttackByAI(mShootPointTrans.position, MyMainTrans.Value.forward);
            }

            mIsCompleted = true;
        }

        /// <summary>
        /// Collects up to mLockLimitedCount living enemies whose head is in a forward cone, within
        /// the detection radius and not blocked by SkillObstacleLayer geometry. The cone, distance
        /// and line checks use this task's own transform, not the shot point.
        /// </summary>
        private List<ILockableTarget> GetLockedList()
        {
            var dic = BotManager.BotDatas;
            List<ILockableTarget> lockedList = new List<ILockableTarget>();
            int count = 0;
            // Targets are taken in dictionary enumeration order, not by distance, so when more
            // enemies qualify than the limit, the first ones enumerated win.
            foreach (var pair in dic)
            {
                IBotData targetData = pair.Value;

                if (targetData.Team == MyTeam.Value) continue; //排除相同隊伍
                if (!targetData.IsAlive || targetData.Head == null) continue;

                Vector3 enemyPos = targetData.Head.position;

                Vector3 dir = (enemyPos - transform.position).normalized; // 計算方向

                if (Vector3.Dot(transform.forward, dir) < 0.25f) continue;  // 點積 < 0.25 = > ~75.5 deg(夾角大於75.5度)
                if ((transform.position - enemyPos).sqrMagnitude > mDetectRadius) continue;
                // A hit on the obstacle layer between this transform and the head means the view
                // is blocked, so that enemy is skipped.
                if (Physics.Linecast(transform.position, enemyPos, (int)LayerManager.SkillObstacleLayer)) continue;

                lockedList.Add(targetData.LockableTarget);
                count++;

                // The check runs after an add, so a limit of 0 or less still allows one target
                // before the loop breaks.
                if (count >= mLockLimitedCount) break;
            }

            return lockedList;
        }
    }
}
