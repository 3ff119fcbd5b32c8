/*
 * Plays the ground-hit skill in a single tick. OnStart sets the standing pose and skill action,
 * then sends a shockwave explosion at a ground point just ahead of the body. It then fires the
 * skill item 1.35 units in front of the bot, raised by the table's height offset. OnUpdate returns
 * Success at once, so all the work happens in OnStart. mTable is loaded in OnAwake and is needed
 * for that height offset.
 */
using Ixvirex.Role;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskDescription("掩體衝擊波")]
    [TaskCategory("單人Bot對戰/Ace專用")]
    public class Skill_GroundHit : Action
    {
        public SharedMotionAdapter Motion;
        public SharedInt RID;
        public SharedTransform MyMainTrans;
        public SharedTransform MyBodyTrans;
        public SharedString SkillID;

        private Data_CharacterSkill mTable;

        public override void OnAwake()
        {
            mTable = Data.CharacterSkill[SkillID.Value];
        }

        public override void OnStart()
        {
            Motion.Value.SetPose(RolePose.Stand);
            Motion.Value.SetAction(ActionState.Skill);
            
            //產生震波1
            this.Shockwave();

            Transform tr = MyMainTrans.Value;

            //大概要放在腳前方一點點
            Vector3 pt = tr.position + tr.forward * 1.35f;
            pt.y += BotMain.GetSkillItemPositionOffset(mTable);

            //用來發射用的道具資料
            UseSkillData data = new UseSkillData()
            {
                User = this.RID.Value,
                SkItemID = RidManager.GetSerialRID(this.RID.Value),
                Pos = pt,
                Rot = tr.rotation,
                SkillID = this.SkillID.Value,
                WeaponIndex = 0,
            };

            SkillManager.Instance.UseSkill(data);
        }

        public override TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }

        private void Shockwave()
        {
            Transform bodyTr = this.MyBodyTrans.Value;
            // The ray starts 0.25 units below the body and points along the body's forward.
            Ray ray = new Ray(bodyTr.position + new Vector3(0, -0.25f, 0), bodyTr.forward);

            RaycastHit hit;
            Vector3 clickPt = Vector3.zero;

            //計算射出長度...
            if (Physics.Raycast(ray.GetPoint(0.5f), Vector3.down, out hit, 2.0f, LayerManager.SkillObstacleLayer) == false)
            {
                // When no SkillObstacleLayer surface lies within 2 units below the point 0.5
                // ahead, no shockwave is sent. OnStart still fires the skill item afterwards.
                return;
            }
            // The hit point is raised 0.1 units so the explosion centre sits just above the
            // ground.
            clickPt = hit.point + new Vector3(0, 0.1f, 0);

            SkillManager.Instance.SendSkillShoot(this.RID.Value, 0, clickPt, Vector3.forward, this.SkillID.Value, ShootType.Explosion_Sphere, 0);
        }
    }
}
