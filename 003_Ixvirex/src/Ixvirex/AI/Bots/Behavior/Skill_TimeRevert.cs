/*
 * Triggers the rewind skill. OnStart casts it at the main transform, applies the self-buff and
 * asks the shared recorder to revert. OnUpdate then waits until the recorder reports completion
 * through Callback, or until TimeOut seconds pass. On finishing, it shuts down and relaunches the
 * recorder and copies the gun's remaining bullets into RemainBullet. The gun, weapon slot 0 of
 * RID, is looked up once in OnAwake.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
namespace Ixvirex.AI.Bots.Behavior
{
    [TaskCategory("單人Bot對戰/Noise專用")]
    [TaskDescription("時光回朔")]
    public class Skill_TimeRevert : Action
    {
        public SharedInt RID;
        public SharedTransform MyMainTrans;
        public SharedTimeRevertHelper Recorder;
        public SharedString SkillID;
        public SharedFloat TimeOut;
        public SharedInt RemainBullet;

        private IGun mGun;
        private string mBuffID;
        private float mBuffDuration;
        private bool mIsCompleted;
        private float mStartTime;

        public override void OnAwake()
        {
            var table = Data.CharacterSkill[SkillID.Value];
            mBuffID = table.自身buff;
            mBuffDuration = 0.001f * table.自身buff時間;

            var player = AttackManager.Instance.GetPlayerWeapon(RID.Value, 0) as IGun;
            mGun = player;
        }

        public override void OnStart()
        {
            // The flag is cleared on every start; otherwise a completion left from an earlier run
            // would end this run on its first tick.
            mIsCompleted = false;     // 預設未完成
            var skillData = new UseSkillData()
            {
                User = RID.Value,
                SkItemID = RidManager.GetSerialRID(RID.Value),
                Pos = MyMainTrans.Value.position,
                Rot = MyMainTrans.Value.rotation,
                SkillID = SkillID.Value,
                WeaponIndex = 0,
            };
            SkillManager.Instance.UseSkill(skillData);

            BotManager.SetBuff(RID.Value, mBuffID, mBuffDuration);

            // The callback is set before Revert, so a completion reported during Revert still
            // reaches this run.
            Recorder.Value.TimeRevertCallback = new System.Action(Callback);
            Recorder.Value.Revert();

            mStartTime = Time.time;
        }

        public override TaskStatus OnUpdate()
        {
            // With TimeOut 3 and a start at 10, the task ends by 13 even if no callback arrives.
            if (mIsCompleted || ((Time.time - mStartTime) >= TimeOut.Value))
            {
                Recorder.Value.ShutdownAndReset();
                Recorder.Value.Launch();
                RemainBullet.SetValue(mGun.RemainBullet);
                return TaskStatus.Success;
            }

            return TaskStatus.Running;
        }

        private void Callback()
        {
            mIsCompleted = true;
        }
    }
}
