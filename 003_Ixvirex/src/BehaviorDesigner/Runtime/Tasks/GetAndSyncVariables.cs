/*
 * Copies the values of named variables from another behavior tree into the same-named variables of
 * this tree. OnStart picks the source Behavior: a single component, else the one with a matching
 * Group, else the first. It then reads each entry of SyncVariables by name, sets its value and
 * counts the names that are missing. OnUpdate turns that count into the task result.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskDescription("取得目標Behavior Tree的指定變數, 更新到目前的Behavior Tree\r\n需自行確認2邊變數的型別是否一致")]
    public class GetAndSyncVariables : Action
    {
        public SharedGameObject SourceBehaviorObj;
        public SharedInt Group;

        public SharedVariable[] SyncVariables;

        Behavior mBehavior;
        int mErrorCount;

        public override void OnStart()
        {
            mErrorCount = 0;
            mBehavior = GetDefaultBehavior();

            for (int i = 0; i < SyncVariables.Length; ++i)
            {
                var v = SyncVariables[i];
                var o = mBehavior.GetVariable(v.Name);
                if (o == null)
                {
                    mErrorCount++;
                    DebugHelper.LogErrorFormat("無法取得變數:{0}", v.Name);
                    continue;
                }
                v.SetValue(o.GetValue());
            }
        }

        public override TaskStatus OnUpdate()
        {
            // The task fails only when two or more names were missing; with exactly one missing
            // name it still returns Success.
            if (mErrorCount > 1)
            {
                return TaskStatus.Failure;
            }

            return TaskStatus.Success;
        }

        private Behavior GetDefaultBehavior()
        {
            var comps = GetDefaultGameObject(SourceBehaviorObj.Value).GetComponents<Behavior>();

            if (comps.Length == 1)
            {
                return comps[0];
            }
            else if (comps.Length > 1)
            {
                for (int i = 0; i < comps.Length; ++i)
                {
                    if (comps[i].Group == Group.Value)
                    {
                        return comps[i];
                    }
                }
            }

            return comps[0];
        }
    }
}
