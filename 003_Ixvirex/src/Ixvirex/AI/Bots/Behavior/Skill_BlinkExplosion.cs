/*
 * Casts a skill at the bot's main transform pose and then zeroes the HP of the skill item held in
 * SkillItemID, all in one tick. OnAwake caches this bot's IBotData by RID, so BotDatas must
 * already hold that entry when the tree wakes. While the bot has the Invisible buff, the task
 * fails without casting or detonating.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
namespace Ixvirex.AI.Bots.Behavior
{
    [TaskCategory("單人Bot對戰/Shot專用"), TaskDescription("瞬息一擊")]
    public class Skill_BlinkExplosion : Action
    {
        public SharedInt RID;
        public SharedTransform MyMainTrans;
        public SharedString SkillID;
        public SharedInt SkillItemID;

        private IBotData mMyData;

        public override void OnAwake()
        {
            mMyData = BotManager.BotDatas[RID.Value];
        }

        public override TaskStatus OnUpdate()
        {
            if (PlayerModel.HasBuff(mMyData, BuffStatus.Invisible))
            {
                return TaskStatus.Failure;
            }

            // 進行施法
            var mainTrans = MyMainTrans.Value;
            var pos = mainTrans.position;
            var rot = mainTrans.rotation;
            // Each position and rotation component goes through Tools.DoFloatRound with 4 before
            // packing. Quaternion.Set writes the four resulting values as they are.
            pos.Set(Tools.DoFloatRound(pos.x, 4),
                    Tools.DoFloatRound(pos.y, 4),
                    Tools.DoFloatRound(pos.z, 4));
            rot.Set(Tools.DoFloatRound(rot.x, 4),
                    Tools.DoFloatRound(rot.y, 4),
                    Tools.DoFloatRound(rot.z, 4),
                    Tools.DoFloatRound(rot.w, 4));

            var data = new UseSkillData
            {
                User = RID.Value,
                SkItemID = RidManager.GetSerialRID(RID.Value),
                Pos = pos,
                Rot = rot,
                SkillID = SkillID.Value,
                WeaponIndex = 0,
            };
            SkillManager.Instance.UseSkill(data);

            // 引爆
            Explosion();

            return TaskStatus.Success;
        }

        /// <summary>
        /// Does nothing when the ID is not in SkillItemCollect or the item's HP is already 0 or
        /// below. Only a live item is zeroed, and only then is SkillItemID reset to 0.
        /// </summary>
        private void Explosion()
        {
            SkillItemBase skillItem = null;
            var manager = SkillManager.Instance;
            if (manager.SkillItemCollect.TryGetValue(SkillItemID.Value, out skillItem))
            {
                if (skillItem.HP > 0)
                {
                    skillItem.SetHP(0f);
                    SkillItemID.SetValue(0);
                }
            }
        }
    }
}
