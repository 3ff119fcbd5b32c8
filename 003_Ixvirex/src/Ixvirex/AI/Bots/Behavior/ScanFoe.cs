/*
 * Chooses which enemy bot to lock on. Each update walks every entry in BotManager.BotDatas, skips
 * teammates, and gives each enemy a priority index and a distance. The index depends on
 * line-of-sight linecasts, range bands, and whether the enemy is RID 1, the hate target or the
 * latest attacker. Results go into two dictionaries keyed by RID that persist across updates;
 * entries are overwritten, never removed. PlayerIntComparer then orders mPriorityDatas, and the
 * first RID is written to DetectedID with its distance to TargetDistance. An infinite distance for
 * that RID counts as no target.
 */
using System.Collections.Generic;
using Ixvirex.AI.Bots.Behavior;
using Ixvirex.Role;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using PlayerIntComparer = Ixvirex.AI.Bots.PlayerIntComparer;

namespace Ixvirex.AI.Bots.Behavior
{
    /// <summary>
    /// 掃描360度全方位
    /// </summary>
    [TaskCategory("單人Bot對戰")]
    public class ScanFoe : Conditional
    {
        /// <summary>
        /// Marks enemies that are dead, invincible, stealthed, faked or not visible this scan. Such
        /// enemies also keep an infinite distance.
        /// </summary>
        private const int LOW_PRIORITY_INDEX = 999;

        public SharedTransform MyHeadTrans;
        public SharedInt MyTeam;

        [Tooltip("仇恨目標")]
        public SharedInt HateID;
        [Tooltip("攻擊自己的對像")]
        public SharedInt LatestAttackerID;
        [Tooltip("鎖定目標和仇恨目標之間的距離")]
        public SharedFloat LimitedRange;
        [Tooltip("近身距離")]
        public SharedFloat ClosestRange;

        [Tooltip("鎖定的目標")]
        public SharedInt DetectedID;
        [Tooltip("鎖定目標的距離")]
        public SharedFloat TargetDistance;
        [Tooltip("頭部的第1個偏移位置")]
        public SharedVector3 HeadOffset;
        [Tooltip("頭部的第2個偏移位置")]
        public SharedVector3 HeadOffset2;

        private LayerMask mSearchLayer;
        private Dictionary<int, float> mDistanceDatas = new Dictionary<int, float>();
        private Dictionary<int, int> mPriorityDatas = new Dictionary<int, int>();
        private PlayerIntComparer mComparer = new PlayerIntComparer();

        public override void OnAwake()
        {
            // A team value of 1 selects the team-1 search layer; any other value selects the
            // team-2 layer.
            mSearchLayer = (MyTeam.Value == 1) ? LayerManager.BotSearchLayerForTeam1 : LayerManager.BotSearchLayerForTeam2;
        }

        public override TaskStatus OnUpdate()
        {
            if (IsDetected() == true)
            {
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }

        private bool IsDetected()
        {
            Vector3 start = MyHeadTrans.Value.position;

            var datas = BotManager.BotDatas;
            foreach (var item in datas)
            {
                var otherData = item.Value;

                //是否敵方
                if (otherData.Team == MyTeam.Value)
                {
                    //同隊友
                    continue;
                }

                // Stays Infinity unless a linecast's first hit is this enemy's Root object.
                float dis = Mathf.Infinity;

                //是否死亡
                if (otherData.IsAlive == false)
                {
                    UpdateData(otherData, LOW_PRIORITY_INDEX, dis);
                    continue;
                }

                if (PlayerModel.IsInvincible(otherData) == true
                    || PlayerModel.HasBuff(otherData, BuffStatus.Stealth) == true
                    || PlayerModel.HasBuff(otherData, BuffStatus.Fake) == true)
                {
                    //可能是無敵狀態/隱身狀態/狀態取消
                    UpdateData(otherData, LOW_PRIORITY_INDEX, dis);
                    continue;
                }

                //頭部兩個位置
                Vector3 end = otherData.Head.position - HeadOffset.Value;
                Vector3 end2 = otherData.Head.position - HeadOffset2.Value;
                RaycastHit hit;

                //能夠看見頭,則代表能看見此人
                int hitCount = 0;
                // Linecast reports only the first collider on the layer. A wall or another bot in
                // the way therefore makes the collider differ from otherData.Root, and the enemy
                // is not counted as seen.
                if (Physics.Linecast(start, end, out hit, mSearchLayer))
                {
                    if (hit.collider.gameObject == otherData.Root)
                    {
                        dis = hit.distance;
                        hitCount++;
                    }
                }

                //能看見身體中心線
                if (hitCount == 0 && Physics.Linecast(start, end2, out hit, mSearchLayer))
                {
                    // The second point is tried only when the first point was not seen, and
                    // hit.distance from whichever linecast succeeded becomes dis.
                    if (hit.collider.gameObject == otherData.Root)
                    {
                        dis = hit.distance;
                        hitCount++;
                    }
                }

                //計算優先度
                int priorityIndex = LOW_PRIORITY_INDEX;
                // Lower index means higher priority. Within ClosestRange, RID 1 ranks first (0),
                // then the hate target (1), the latest attacker (2) and anyone else (3). Within
                // LimitedRange, the hate target ranks above RID 1 (4, 5), then the attacker (6)
                // and others (7). Beyond that, a visible enemy gets 8. For example, the hate
                // target seen at 3 with ClosestRange 5 gets 1.
                if (hitCount > 0)
                {
                    if (dis <= ClosestRange.Value)
                    {
                        //近距離
                        if (otherData.RID == 1)
                        {
                            priorityIndex = 0;
                        }
                        else if (otherData.RID == HateID.Value)
                        {
                            priorityIndex = 1;
                        }
                        else if (otherData.RID == LatestAttackerID.Value)
                        {
                            priorityIndex = 2;
                        }
                        else
                        {
                            priorityIndex = 3;
                        }
                    }
                    else if (dis <= LimitedRange.Value)
                    {
                        if (otherData.RID == HateID.Value)
                        {
                            priorityIndex = 4;
                        }
                        else if (otherData.RID == 1)
                        {
                            priorityIndex = 5;
                        }
                        else if (otherData.RID == LatestAttackerID.Value)
                        {
                            priorityIndex = 6;
                        }
                        else
                        {
                            priorityIndex = 7;
                        }
                    }
                    else
                    {
                        priorityIndex = 8;
                    }
                }

                UpdateData(otherData, priorityIndex, dis);
            }

            // The dictionaries are non-empty once any enemy has been recorded in this or an
            // earlier scan.
            if (mDistanceDatas.Count > 0)
            {
                //判斷誰是最優先目標
                mComparer.OrderByValues(mPriorityDatas);

                //有找到敵人...
                int[] rids = mComparer.Keys;
                // The first key produced by OrderByValues is taken as the chosen target.
                int rid = rids[0];
                float distance = mDistanceDatas[rid];

                // An infinite distance means the chosen entry was not seen this scan. DetectedID
                // is then cleared to 0 and TargetDistance to Infinity, and the task fails.
                if (float.IsPositiveInfinity(distance))
                {
                    //排除無敵...
                    DetectedID.SetValue(0);
                    TargetDistance.SetValue(Mathf.Infinity);
                    return false;
                }

                DetectedID.SetValue(rid);
                TargetDistance.SetValue(distance);
                return true;
            }

            return false;
        }

        /// <summary>
        /// 登記鎖定目標
        /// </summary>
        /// <param name="_player"></param>
        /// <param name="_priority"></param>
        /// <param name="_dis"></param>
        private void UpdateData(IBotData _player, int _priority, float _dis)
        {
            // Adds or overwrites the RID's priority and distance, so each enemy keeps exactly one
            // entry in each dictionary.
            int p = 0;
            if (mPriorityDatas.TryGetValue(_player.RID, out p))
            {
                mPriorityDatas[_player.RID] = _priority;
            }
            else
            {
                mPriorityDatas.Add(_player.RID, _priority);
            }

            float dis = 0.0f;
            if (mDistanceDatas.TryGetValue(_player.RID, out dis))
            {
                mDistanceDatas[_player.RID] = _dis;
            }
            else
            {
                mDistanceDatas.Add(_player.RID, _dis);
            }
        }
    }
}
