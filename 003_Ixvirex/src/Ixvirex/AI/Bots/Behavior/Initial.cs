/*
 * Action that, on start, looks up the bot data for RID and writes its root, head and body
 * transforms into the shared variables read by other tasks, such as the aim and cover checks; it
 * then succeeds.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Ixvirex.AI.Bots.Behavior;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskCategory("單人Bot對戰")]
    public class Initial : Action
    {
        public SharedInt RID;
        public SharedTransform MyMainTrans;
        public SharedTransform MyHeadTrans;
        public SharedTransform MyBodyTrans;

        public override void OnStart()
        {
            IBotData _data = BotManager.BotDatas[RID.Value];
            MyMainTrans.SetValue(_data.Root.transform);
            MyHeadTrans.SetValue(_data.Head);
            MyBodyTrans.SetValue(_data.Body);
        }

        public override TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }
    }
}
