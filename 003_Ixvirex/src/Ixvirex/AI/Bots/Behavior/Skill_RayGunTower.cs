/*
 * Action that places Duc's gun tower and caps how many of this bot's towers exist at once. A
 * static SkillManager event feeds Event_UsedSkill, which records the item ID of each RayGunTower
 * skill this bot uses. Before each new placement, CheckSkillItems drops IDs no longer in
 * SkillManager's item collection. When the list has reached the table's 數量上限, it also sets the
 * oldest tower's HP to 0. The subscription is added in OnAwake and removed in OnBehaviorComplete.
 */
using Ixvirex.AI.Bots.Behavior;

namespace Ixvirex.AI.Bots.Behavior
{
    using UnityEngine;
    using System.Collections.Generic;
    using BehaviorDesigner.Runtime;
    using BehaviorDesigner.Runtime.Tasks;

    /// <summary>
    /// 槍塔 - Duc專用
    /// </summary>
    [TaskCategory("單人Bot對戰/Duc專用")]
    [TaskDescription("槍塔")]
    public class Skill_RayGunTower : Action
    {
        public SharedInt RID;
        public SharedTransform MyMainTrans;
        public SharedString SkillID;
        Data_CharacterSkill mTable;
        /// <summary>
        /// Tower item IDs in the order the event reported them, so index 0 is the oldest.
        /// </summary>
        List<int> mSkillItems = new List<int>();

        public override void OnAwake()
        {
            mTable = Data.CharacterSkill[SkillID.Value];
            SkillManager.Event_SomebodyUseSkill += Event_UsedSkill;
        }

        public override void OnBehaviorComplete()
        {
            SkillManager.Event_SomebodyUseSkill -= Event_UsedSkill;
        }

        public override TaskStatus OnUpdate()
        {
            // Cleanup runs before the request so that a full list frees a slot ahead of the new
            // tower.
            CheckSkillItems();
            Transform _mainTrans = MyMainTrans.Value;
            Vector3 _pos = _mainTrans.position + _mainTrans.forward * 1f;
            // The tower is placed one unit ahead of the main transform and raised by the offset
            // BotMain gives for this table row.
            _pos.y += BotMain.GetSkillItemPositionOffset(mTable);
            Quaternion _rot = _mainTrans.rotation;
            UseSkillData _data = new UseSkillData()
            {
                User = RID.Value,
                SkItemID = RidManager.GetSerialRID(RID.Value),
                Pos = _pos,
                Rot = _rot,
                SkillID = SkillID.Value,
                WeaponIndex = 0,
            };
            MonoSingletonBase<SkillManager>.Instance.UseSkill(_data);
            return TaskStatus.Success;
        }

        void CheckSkillItems()
        {
            var _removedItems = new List<int>();
            for (int i = 0; i < mSkillItems.Count; i++)
            {
                int _skillItemID = mSkillItems[i];
                SkillItemBase _skillItem = null;
                var _success = MonoSingletonBase<SkillManager>.Instance.SkillItemCollect.TryGetValue(_skillItemID, out _skillItem);

                if (_success == false)
                {
                    _removedItems.Add(_skillItemID);
                }
            }

            // Removal is done in a second pass so the first loop never changes the list it is
            // indexing.
            for (int i = 0; i < _removedItems.Count; i++)
            {
                mSkillItems.Remove(_removedItems[i]);
            }

            int _count = mSkillItems.Count;
            // At most one tower is removed per call. With 數量上限 3 and three live towers, the oldest
            // gets HP 0 and the list drops to two. The _count > 0 test stops a limit of 0 or less
            // from indexing an empty list.
            if (_count > 0 && _count >= mTable.數量上限)
            {
                SkillItemBase _skillItem = null;
                var _success = MonoSingletonBase<SkillManager>.Instance.SkillItemCollect.TryGetValue(mSkillItems[0], out _skillItem);

                if (_success == true)
                {
                    _skillItem.SetHP(0);
                }
                mSkillItems.RemoveAt(0);
            }
        }

        /// <summary>
        /// Ignores events from other bots and other skill types, so the list holds only this bot's
        /// towers.
        /// </summary>
        void Event_UsedSkill(int _rid, string _skillID, SkillType _type, int _skillItemID)
        {
            if (_rid != RID.Value)
                return;
            if (_type != SkillType.RayGunTower)
                return;
            mSkillItems.Add(_skillItemID);
        }
    }
}
