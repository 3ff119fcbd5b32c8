/*
 * Tracks hate per attacker for one bot and publishes the highest-hate ID and the latest attacker
 * into shared variables. OnAwake caches the bot data and subscribes to the under-attack and
 * role-killed events, and OnBehaviorComplete unsubscribes. The event handlers do all the work;
 * OnUpdate only reports Success.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;
using System.Collections.Generic;
using Ixvirex.AI;
using Ixvirex.AI.Bots;
using Ixvirex.AI.Bots.Behavior;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskCategory("單人Bot對戰")]
    [TaskDescription("仇恨值監控")]
    public class HateCounter : Action
    {
        public SharedInt RID;
        [BehaviorDesigner.Runtime.Tasks.Tooltip("目前累積仇恨值最高的角色")]
        public SharedInt HateID;
        [BehaviorDesigner.Runtime.Tasks.Tooltip("最後攻擊自己的角色")]
        public SharedInt LatestAttackerID;
        
        /// <summary>
        /// Maps attacker RID to accumulated hate; when this bot kills that attacker, the entry is
        /// set to zero rather than removed.
        /// </summary>
        Dictionary<int ,float> mHateList = new Dictionary<int ,float>();
        IBotData mPlayerData;
        PlayerFloatComparer mHateComparer = new PlayerFloatComparer();


        public override void OnAwake()
        {
            mPlayerData = BotManager.BotDatas[RID.Value];

            BotManager.Event_UnderAttack += Event_UnderAttack;
            CharacterStatus.Event_RoleKilled += Event_Killed;
        }

        public override void OnBehaviorComplete()
        {
            BotManager.Event_UnderAttack -= Event_UnderAttack;
            CharacterStatus.Event_RoleKilled -= Event_Killed;
        }

        public override TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }

        /// <summary>
        /// Sorts by hate in descending order and returns the top key only if its hate is above
        /// zero; an empty list or a zeroed top entry returns 0, meaning no target.
        /// </summary>
        int SortAndGetHateTarget()
        {
            if(mHateList.Count > 0)
            {
                mHateComparer.DescendingByValues(mHateList);
                int _key = mHateComparer.Keys[0];
                float _value = mHateList[_key];

                if(_value > 0)
                    return _key;
            }

            return 0;
        }

        void Event_UnderAttack(int _fromRID, int _toRID, float _damage)
        {
            // Only events aimed at this bot from a nonzero attacker other than itself are counted.
            if(mPlayerData == null || mPlayerData.RID != _toRID || _fromRID == 0 || _fromRID == _toRID) return;

            if(PlayerModel.IsInvincible(mPlayerData)) return;

            // Damage counts as its absolute value while alive; once dead, every hit adds a flat
            // 1000 hate.
            _damage = mPlayerData.IsAlive ? Mathf.Abs(_damage) : 1000;

            float _againstHate = 0;
            IBotData _otherData = null;

            // Known attackers accumulate hate; e.g. hits of 30 then 20 damage give 50.
            if(mHateList.TryGetValue(_fromRID, out _againstHate))    // 是已知的敵人
            {
                _againstHate += _damage;
                mHateList[_fromRID] = _againstHate;
            }
            else if(BotManager.BotDatas.TryGetValue(_fromRID, out _otherData))
            {
                // A new attacker must be a known bot on another team; attacker IDs with no bot
                // data are ignored.
                if(_otherData.Team == mPlayerData.Team) return;    // 是自己同隊的不加入仇恨列表
                mHateList.Add(_fromRID, _damage);
            }
            else     // 傷害來自不存在的萬惡武器，在位面的狹縫間
            {
                return;
            }

            LatestAttackerID.SetValue(_fromRID);
            HateID.SetValue(SortAndGetHateTarget());
        }

        void Event_Killed(int _targetID , int _fromID)
        {
            // 被影響的玩家是否存在 & 擊殺者為我 & 不是自殺
            if(mPlayerData == null || _fromID != mPlayerData.RID || _targetID == mPlayerData.RID) return;

            float _againstHate = 0;

            if(mHateList.TryGetValue(_targetID, out _againstHate))    // 有在紀錄內才做
            {
                // Killing a tracked enemy resets its hate to 0, so the next highest entry becomes
                // HateID.
                mHateList[_targetID] = 0;
                HateID.SetValue(SortAndGetHateTarget());
            }

            if(_targetID == LatestAttackerID.Value)
                LatestAttackerID.SetValue(0);
        }

    }
}
