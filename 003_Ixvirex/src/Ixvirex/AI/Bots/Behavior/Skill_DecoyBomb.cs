/*
 * Spawns a decoy skill item at the bot's main transform, raised by half the table's 召喚物1高度, and
 * stores the new item's ID in SkillItemID. While the bot has the Invisible buff, it fails without
 * casting.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
namespace Ixvirex.AI.Bots.Behavior
{
    [TaskCategory("單人Bot對戰/Shot專用"), TaskDescription("分身炸彈")]
    public class Skill_DecoyBomb : Action
    {
        public SharedInt RID;
        public SharedTransform MyMainTrans;
        public SharedString SkillID;
        public SharedInt SkillItemID;

        private IBotData mMyData;
        private Vector3 mCenterOffset;

        public override void OnAwake()
        {
            mMyData = BotManager.BotDatas[RID.Value];

            var id = SkillID.Value;
            var table = Data.CharacterSkill[id];

            // 分身炸彈放置的高度須調整，以技能表配置為準
            var height = float.IsNaN(table.召喚物1高度) ? 0 : table.召喚物1高度 * 0.5f;
            mCenterOffset = new Vector3(0, height, 0);
        }

        public override TaskStatus OnUpdate()
        {
            if (PlayerModel.HasBuff(mMyData, BuffStatus.Invisible))
            {
                return TaskStatus.Failure;
            }

            // One ID is drawn and used for both the shared variable and the packet, so the stored
            // ID matches the spawned item.
            var skItemID = RidManager.GetSerialRID(RID.Value);
            SkillItemID.SetValue(skItemID);

            var skillData = new UseSkillData()
            {
                User = RID.Value,
                SkItemID = skItemID,
                Pos = MyMainTrans.Value.position + mCenterOffset,
                Rot = MyMainTrans.Value.rotation,
                SkillID = SkillID.Value,
                WeaponIndex = 0,
            };
            SkillManager.Instance.UseSkill(skillData);

            return TaskStatus.Success;
        }
    }
}
