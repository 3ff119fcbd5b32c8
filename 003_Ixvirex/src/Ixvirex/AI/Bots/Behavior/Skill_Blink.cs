/*
 * Teleports the bot behind a target as part of a skill cast. OnAwake reads the self-buff ID and
 * duration and subscribes to SkillManager's static use-skill event. OnBehaviorComplete removes
 * that subscription. OnStart casts the skill and applies the buff only if the target RID resolves
 * to a bot. When the event reports this bot's cast, a path is requested to a point behind the
 * target. The path callback moves and turns the bot and records the outcome, which OnUpdate turns
 * into Success, Failure or Running.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskCategory("單人Bot對戰/Joker專用")]
    [TaskDescription("瞬息閃現")]
    public class Skill_Blink : Action
    {
        public SharedInt RID;
        public SharedTransform MyMainTrans;
        public SharedBotPathFinding Path;
        public SharedString SkillID;
        public SharedInt TargetRID;

        private string mBuffID = string.Empty;
        private float mBuffDuration = 0.0f;

        /// <summary>
        /// None means no path result yet; OnUpdate keeps returning Running while the result stays
        /// None.
        /// </summary>
        private enum CallbackType
        {
            None,
            Succeed,
            Failed,
        }

        private IBotData mTarget;
        /// <summary>
        /// Set by Event_UsedSkill just before the path request and read in the callback to judge
        /// how far the path's end strayed.
        /// </summary>
        private Vector3 mEndPos = Vector3.zero;
        private CallbackType mResult = CallbackType.None;

        public Skill_Blink()
            : base()
        {
        }

        public override void OnAwake()
        {
            var skillDat = Data.CharacterSkill[SkillID.Value];
            mBuffID = skillDat.自身buff;
            // The skill table gives the buff time in milliseconds, so 2000 becomes 2 seconds for
            // BotManager.SetBuff.
            mBuffDuration = skillDat.自身buff時間 * 0.001f;

            // The handler is on a static event, so it stays attached until OnBehaviorComplete
            // removes it, and it runs for every skill cast by any bot.
            SkillManager.Event_SomebodyUseSkill += Event_UsedSkill;
        }

        public override void OnBehaviorComplete()
        {
            SkillManager.Event_SomebodyUseSkill -= Event_UsedSkill;
        }

        public override void OnStart()
        {
            mResult = CallbackType.None;
            mTarget = null;

            // TryGetValue leaves mTarget null for an unknown RID; the skill is then not cast, and
            // OnUpdate fails.
            BotManager.BotDatas.TryGetValue(TargetRID.Value, out mTarget);

            if (mTarget != null)
            {
                var charSkillDat = new UseSkillData
                {
                    User = RID.Value,
                    SkItemID = RidManager.GetSerialRID(RID.Value),
                    Pos = MyMainTrans.Value.position,
                    Rot = MyMainTrans.Value.rotation,
                    SkillID = SkillID.Value,
                    WeaponIndex = 0
                };

                MonoSingletonBase<SkillManager>.Instance.UseSkill(charSkillDat);

                BotManager.SetBuff(RID.Value, this.mBuffID, this.mBuffDuration);
            }
        }

        public override TaskStatus OnUpdate()
        {
            if (mTarget == null) return TaskStatus.Failure;
            if (mResult == CallbackType.Failed) return TaskStatus.Failure;
            if (mResult == CallbackType.Succeed) return TaskStatus.Success;

            return TaskStatus.Running;
        }

        private void OnSeekPathCallback(Pathfinding.Path _path)
        {

            // A path error fails the task without moving the bot.
            if (_path.error) // 尋路失敗
            {
                DebugHelper.Log("閃現技能尋路異常!!!");
                mResult = CallbackType.Failed;
            }
            else // 尋路成功
            {
                // The target can die or be cleared while the path is being computed, so it is
                // checked again here.
                if (mTarget == null || !mTarget.IsAlive)
                {
                    mResult = CallbackType.Failed;
                    return;
                }

                var targetMainTrans = mTarget.Root.transform;
                // The last point of the path is where the bot will be placed.
                var viaPos = _path.vectorPath[_path.vectorPath.Count - 1];

                // Example: the target stands at the origin facing +z, so mEndPos is (0,0,-1.5). A
                // path ending at (0,0,-5) is 3.5 away, so the fallback point is used instead.
                if (Vector3.Distance(viaPos, mEndPos) > 3.0f)
                {
                    // 路徑轉折點超出太多，忽略。
                    var targetPos = targetMainTrans.position;
                    // The second argument is used as the ray's direction, so the point is 0.5
                    // units from the target along the normalised vector from the target to the bot.
                    Ray ray = new Ray(targetPos, MyMainTrans.Value.position - targetPos);
                    viaPos = ray.GetPoint(0.5f);
                }

                MyMainTrans.Value.position = viaPos;

                Vector3 towardVec = targetMainTrans.position - viaPos;
                // Flattening y keeps the bot upright when it faces the target from a different
                // height.
                towardVec.y = 0;

                MyMainTrans.Value.rotation = Quaternion.LookRotation(towardVec);
                mResult = CallbackType.Succeed;
            }
        }

        private void Event_UsedSkill(int _rid, string _skillID, SkillType _type, int _skillItemID)
        {
            // Filters the shared event down to this bot's own cast of this skill; casts by other
            // bots and other skills are ignored.
            if (mTarget == null) return;
            if (_rid != RID.Value) return;
            if (_skillID != SkillID.Value) return;

            var targetMainTrans = mTarget.Root.transform;
            // Rotating (0,0,-1.5) by the target's rotation puts the goal 1.5 units behind the
            // target along its own back direction.
            mEndPos = targetMainTrans.position + (targetMainTrans.rotation * new Vector3(0, 0, -1.5f));
            Path.Value.GoTo(MyMainTrans.Value.position, mEndPos, OnSeekPathCallback);
        }
    }
}
