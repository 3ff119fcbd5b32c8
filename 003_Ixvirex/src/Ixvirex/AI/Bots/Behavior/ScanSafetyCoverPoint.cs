/*
 * Finds a cover zone to move to against the locked enemy (DetectedID). OnAwake caches the zone
 * list and OnStart clears CoverPointTrans. OnUpdate walks the zones from nearest to farthest.
 * Zones tagged "AgainstZone" are standing cover. Any other zone is crouching cover and needs a
 * CrouchZone with a ClimbOB and positive durability. A zone qualifies when it lies behind the bot
 * relative to the target and its forward faces the target. The first qualifying zone within
 * SafetyDistance is registered with BotManager, and its transform and cover location are written
 * to the shared outputs. Qualifying zones that are too far are only counted.
 */
using System.Collections.Generic;
using Ixvirex.Role;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using PlayerIntComparer = Ixvirex.AI.Bots.PlayerIntComparer;

namespace Ixvirex.AI.Bots.Behavior
{
    /// <summary>
    /// 依照目前鎖定的敵人位置,尋找可能比較安全的掩蔽點
    /// </summary>
    [TaskCategory("單人Bot對戰")]
    [TaskDescription("依照目前鎖定的敵人位置,尋找可能比較安全的掩蔽點")]
    public class ScanSafetyCoverPoint : Conditional
    {
        public SharedInt RID;
        public SharedTransform MyMainTrans;
        public SharedFloat SafetyAngle;
        public SharedFloat DangerousAngle;
        public SharedFloat SafetyDistance;

        public SharedInt DetectedID;
        public SharedTransform CoverPointTrans;
        public SharedVector3 CoverPointLocation;

        public SharedBool ScanStandingPoint;
        public SharedBool ScanCrouchingPoint;

        /// <summary>
        /// Filled once in OnAwake and reused on every update, so zones added later are not seen by
        /// this task.
        /// </summary>
        private List<GameObject> mZoneList = new List<GameObject>();

        public override void OnAwake()
        {
            mZoneList = ZoneModel.GetZones();
        }

        public override void OnStart()
        {
            // Cleared so a failed scan leaves no stale cover transform from an earlier run.
            CoverPointTrans.SetValue(null);
        }

        public override TaskStatus OnUpdate()
        {
            if (DetectedID.Value == 0)
            {
                return TaskStatus.Failure;
            }

            IBotData targetData = null;
            if (BotManager.BotDatas.TryGetValue(DetectedID.Value, out targetData) == false)
            {
                return TaskStatus.Failure;
            }

            GameObject targetObj = targetData.Root;
            // Sorted ascending by distance from the bot, so the nearest qualifying zone within
            // range wins.
            var sortList = ZoneModel.SortZonesByDistance(mZoneList, MyMainTrans.Value, ZoneModel.SortType.Ascending);
            int standingPointCount = 0;
            int crouchingPointCount = 0;

            foreach (var item in sortList)
            {
                GameObject zoneObj = item.Key;
                // Only this tag marks standing cover; every other zone is handled as crouching
                // cover.
                if (zoneObj.tag == "AgainstZone")
                {
                    //站立姿勢
                    if (ScanStandingPoint.Value == false)
                    {
                        //略過不找...
                        continue;
                    }

                    if (IsGoodCoverPoint(targetObj.transform, MyMainTrans.Value, zoneObj.transform) == true
                        && IsGoodCoverDirection(targetObj.transform, zoneObj.transform) == true)
                    {
                        // A good but distant standing zone is counted and skipped.
                        if (IsOutOfRange(MyMainTrans.Value, zoneObj.transform) == true)
                        {
                            standingPointCount++;
                            // The scan gives up with Failure as soon as at least one distant
                            // standing zone and one distant crouching zone have both been counted.
                            // Until then, later zones are still checked.
                            if (standingPointCount > 0 && crouchingPointCount > 0)
                            {
                                //登記了兩個以上暫時不用的掩體...停止登記
                                return TaskStatus.Failure;
                            }
                            continue;
                        }

                        //登記此掩體
                        BotManager.RegisterCoverPoint(RID.Value, zoneObj);

                        //調整離掩體後方一點的位置
                        Vector3 offset = zoneObj.transform.forward * -0.2f;
                        // The cover location is 0.2 units behind the zone along its negative
                        // forward, which is the side away from the target when the zone faces the
                        // target.
                        Vector3 coverPoint = zoneObj.transform.position + offset;

                        //把目標的Transform和位置記錄下來
                        CoverPointTrans.SetValue(zoneObj.transform);
                        CoverPointLocation.SetValue(coverPoint);
                        return TaskStatus.Success;
                    }
                }
                else
                {
                    //蹲下姿勢
                    if (ScanCrouchingPoint.Value == false)
                    {
                        //略過不找...
                        continue;
                    }

                    CrouchZone crouchZone = zoneObj.GetComponent<CrouchZone>();
                    // A crouch zone without a CrouchZone component or a ClimbOB is skipped before
                    // any angle test.
                    if (crouchZone == null || crouchZone.ClimbOB == null)
                    {
                        continue;
                    }

                    if (crouchZone.DurabilityRate <= 0.0f)
                    {
                        //已經破壞了
                        continue;
                    }

                    if (IsGoodCoverPoint(targetObj.transform, MyMainTrans.Value, zoneObj.transform) == true
                        && IsGoodCoverDirection(targetObj.transform, zoneObj.transform) == true)
                    {
                        if (IsOutOfRange(MyMainTrans.Value, zoneObj.transform) == true)
                        {
                            crouchingPointCount++;
                            if (standingPointCount > 0 && crouchingPointCount > 0)
                            {
                                //登記了兩個以上暫時不用的掩體...停止登記
                                return TaskStatus.Failure;
                            }
                            continue;
                        }

                        //登記此掩體
                        BotManager.RegisterCoverPoint(RID.Value, crouchZone.ClimbOB);

                        //調整離掩體後方一點的位置
                        var boxCollider = crouchZone.ClimbOB.GetComponent<BoxCollider>();
                        // Half the collider's world-space depth along z sets how far from the zone
                        // centre the two candidate points lie.
                        float radius = boxCollider.bounds.size.z * 0.5f;
                        Vector3 coverPoint = GetCrouchPoint(targetObj.transform, zoneObj.transform, radius * 1.0f);

                        //把目標的Transform和位置記錄下來
                        CoverPointTrans.SetValue(zoneObj.transform);
                        CoverPointLocation.SetValue(coverPoint);
                        return TaskStatus.Success;
                    }
                }
            }

            return  TaskStatus.Failure;
        }

        /// <summary>
        /// 是否已超出距離
        /// </summary>
        /// <param name="_targetTrans"></param>
        /// <param name="_zoneTrans"></param>
        /// <returns></returns>
        private bool IsOutOfRange(Transform _targetTrans, Transform _zoneTrans)
        {
            // The parameter receives the bot's own transform, so this compares the zone-to-bot
            // distance with SafetyDistance.
            bool isOutOfRange = (Vector3.Distance(_zoneTrans.position, _targetTrans.position) > SafetyDistance.Value);
            if (isOutOfRange == true)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 是否為良好的掩蔽點角度
        /// </summary>
        /// <param name="_targetTrans"></param>
        /// <param name="_zoneTrans"></param>
        /// <returns></returns>
        private bool IsGoodCoverPoint(Transform _targetTrans, Transform _myTrans, Transform _zoneTrans)
        {
            Vector3 toTarget = _targetTrans.position - _myTrans.position;
            Vector3 coverPos = _myTrans.position - _zoneTrans.position;

            // The angle is taken between bot→target and zone→bot. For example, zone at x=0, bot at
            // x=1 and target at x=2 gives 0°. A small angle therefore means the zone lies behind
            // the bot, on the side away from the target.
            float angle = Vector3.Angle(toTarget, coverPos);
            if (angle <= DangerousAngle.Value)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 是面對掩蔽點的方向
        /// </summary>
        /// <param name="_targetTrans"></param>
        /// <param name="_zoneTrans"></param>
        /// <returns></returns>
        private bool IsGoodCoverDirection(Transform _targetTrans, Transform _zoneTrans)
        {
            Vector3 coverDirection = _zoneTrans.position - _targetTrans.position;

            // The angle is taken between the zone's forward and target→zone. A forward pointing
            // straight at the target gives 180°, so larger angles mean the zone faces the enemy
            // more directly.
            float angle = Vector3.Angle(_zoneTrans.forward, coverDirection);
            if (angle >= SafetyAngle.Value)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 依照位置與方向,找出蹲下掩蔽點位
        /// </summary>
        /// <param name="_targetTrans"></param>
        /// <param name="_zoneTrans"></param>
        /// <returns></returns>
        private Vector3 GetCrouchPoint(Transform _targetTrans, Transform _zoneTrans, float _radius)
        {
            //計算兩端點
            Vector3 pt = _zoneTrans.position - _zoneTrans.forward * _radius;
            Vector3 pt2 = _zoneTrans.position + _zoneTrans.forward * _radius;

            //計算距離 (sqrMagnitude)
            float sqrt = (pt - _targetTrans.position).sqrMagnitude;
            float sqrt2 = (pt2 - _targetTrans.position).sqrMagnitude;

            //找出較遠的
            Vector3 result = (sqrt > sqrt2) ? pt : pt2;

            return result;
        }
    }
}
