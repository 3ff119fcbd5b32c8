/*
 * Beauty's shield task reuses Skill_BuffOrDebuff. In OnAwake it replaces the buff settings with
 * the table's self-target fields, and it builds a request that lists nearby allies as targets.
 */
using Ixvirex.AI.Bots.Behavior;

namespace Ixvirex.AI.Bots.Behavior
{
    using UnityEngine;
    using System.Collections.Generic;
    using BehaviorDesigner.Runtime;
    using BehaviorDesigner.Runtime.Tasks;

    /// <summary>
    /// 聖光守護 - Beauty 專用
    /// </summary>
    [TaskDescription("聖光守護")]
    [TaskCategory("單人Bot對戰/Beauty專用")]
    public class Skill_Shield : Skill_BuffOrDebuff
    {
        public SharedInt Team;
        public SharedTransform MyMainTrans;
        public SharedTransform MyHeadTrans;
        public SharedFloat SkillDistance;
        private Data_CharacterSkill mTable;

        /// <summary>
        /// Overrides OnAwake without calling the base. The inherited mBuffID and mBuffDuration are
        /// set only here, from 選定自己buff and 選定自己buff時間 scaled by 0.001, so 3000 gives 3.
        /// </summary>
        public override void OnAwake()
        {
            mTable = Data.CharacterSkill[SkillID.Value];
            mBuffID = mTable.選定自己buff;
            mBuffDuration = mTable.選定自己buff時間 * 0.001f;
        }

        protected override UseSkillData GetSkillData()
        {
            Transform _mainTrans = MyMainTrans.Value;
            // The shield is placed 1.35 units ahead of the main transform and raised by BotMain's
            // offset for this table row.
            Vector3 _pos = _mainTrans.position + _mainTrans.forward * 1.35f;
            _pos.y += BotMain.GetSkillItemPositionOffset(mTable);

            // Allies are looked up from the RID, team, main and head positions and SkillDistance.
            // The resulting list is passed as TargetRID.
            List<int> _allies = PlayerModel.GetNearbyAllies(RID.Value, Team.Value, MyMainTrans.Value.position, MyHeadTrans.Value.position, SkillDistance.Value);
            UseSkillData _data = new UseSkillData()
            {
                User = RID.Value,
                SkItemID = RidManager.GetSerialRID(RID.Value),
                Pos = _pos,
                Rot = _mainTrans.rotation,
                SkillID = SkillID.Value,
                WeaponIndex = 0,
                IsServerObject = false,
                TargetRID = _allies.ToArray(),
            };
            return _data;
        }
    }
}
