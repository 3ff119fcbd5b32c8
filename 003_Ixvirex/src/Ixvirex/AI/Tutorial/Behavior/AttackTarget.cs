/*
 * Behavior tree action that waits TimeOutDuration seconds after starting and then fires one shot
 * from the monster's shoot point toward the CurrentAimPoint set by an earlier aiming task. The
 * shot spawns a bullet effect and a sound, raycasts up to 40 units on the bot hit layer, spawns a
 * hit effect on contact and hands the hit to the bullet.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.AI.Tutorial.Behavior
{
    [TaskCategory("新手教學/教學關卡")]
    public class AttackTarget : Action
    {
        public SharedInt RID;
        public SharedVector3 CurrentAimPoint;
        public SharedFloat TimeOutDuration;

        private TutorialMonsterCore mData;
        private Data_Monster_Skill mTable;
       
        private float mStartTime;
        public override void OnAwake()
        {
            // Cached once; the effect names used by both spawns in Shot come from this table.
            mTable = Data.Monster_Skill["2"];//教學關用固定的
            mData = TutorialMonsterCore.GetDataByRID(RID.Value);
        }

        public override void OnStart()
        {
            mStartTime = Time.time;
        }

        public override TaskStatus OnUpdate()
        {
            if (Time.time - mStartTime >= TimeOutDuration.Value)
            {
                Shot();
                return TaskStatus.Success;
            }
            return TaskStatus.Running;
        }

        private void Shot()
        {
            Vector3 dr = GetDir();
            Quaternion rotation = Quaternion.LookRotation(dr);
            // Multiplying a rotation by Vector3.zero always gives zero, so the muzzle point is
            // exactly ShootPoint.position.
            Vector3 point = mData.ShootPoint.position + (rotation * Vector3.zero);
            Quaternion hitEffRotation = Quaternion.LookRotation(dr);
            RayBulletUnit unit = SpawnManager.Instance.SpawnUnit("effect/gun_effect", mTable.實彈特效, point, hitEffRotation, null, 60f) as RayBulletUnit;
            //Sound
            AudioMixerManager.Instance.PlaySound(point, null, "Hitme", "sound/game_sound", "sound", true, false);
            RaycastHit hit;
            if (Physics.Raycast(point, dr, out hit, 40, (int)LayerManager.BotAttackHitLayer))
            {
                SpawnManager.Instance.SpawnUnit("effect/hit_effect", mTable.擊中特效, hit.point, hitEffRotation, null, 60f);
            }
            unit.SetDestination(hit);
        }

        private Vector3 GetDir()
        {
            Vector3 pt = CurrentAimPoint.Value - mData.LookPoint.position;
            Vector3 offset = Vector3.zero;
            // Each axis gets a positive offset of 0 to 0.5, so the spread only ever leans toward
            // +x and +y.
            offset.x = Random.Range(0, 0.5f);
            offset.y = Random.Range(0, 0.5f);
            return pt + offset;
        }
    }
}
