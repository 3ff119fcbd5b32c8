/*
 * Starts another behavior tree from inside the current one, can wait for it to end, and then
 * copies chosen variables back. OnAwake picks the target Behavior on the given object, or on this
 * tree's object, preferring the one whose Group matches when there are several, and subscribes to
 * its end event. OnStart pushes the owning tree's variables into the target and enables it. When
 * waiting is on, OnUpdate reports Running until the end event fires. OnEnd copies
 * CustomSyncVariables back by name and disables the target, and OnBehaviorComplete removes the
 * event handler.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskDescription("結合StartBehaviorTree和StopBehaviorTree")]
    [TaskIcon("{SkinColor}StartBehaviorTreeIcon.png")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=20")]
    public class CallBehaviorTree : Action
    {
        [Tooltip("有勾選等待完成, 完成的時候會更新變數, 名稱和型別需要自行確認都相同 (target behavior -> current behavior)")]
        public SharedVariable[] CustomSyncVariables = new SharedVariable[0];

        [Tooltip("The GameObject of the behavior tree that should be started. If null use the current behavior")]
        public SharedGameObject behaviorGameObject;
        [Tooltip("Should this task wait for the behavior tree to complete?")]
        public SharedBool waitForCompletion = false;
        [Tooltip("The group of the behavior tree that should be started")]
        public SharedInt group;
        [Tooltip("Should the variables be synchronized?")]
        public SharedBool synchronizeVariables;

        private bool behaviorComplete;
        private Behavior behavior;

        public override void OnAwake()
        {
            var comps = GetDefaultGameObject(behaviorGameObject.Value).GetComponents<Behavior>();

            // A single component is used whatever its group. With several, the first whose Group
            // equals group.Value wins, and otherwise the first component is used; for example,
            // groups 0, 2 and 5 with group 2 pick the second.
            if (comps.Length == 1)
            {
                behavior = comps[0];
            }
            else if (comps.Length > 1)
            {
                for (int i = 0; i < comps.Length; ++i)
                {
                    if (comps[i].Group == group.Value)
                    {
                        behavior = comps[i];
                        break;
                    }
                }

                if (behavior == null)
                {
                    behavior = comps[0];
                }
            }

            // The handler sets behaviorComplete, which OnUpdate polls while waitForCompletion is
            // on.
            behavior.OnBehaviorEnd += BehaviorEnded;
        }

        public override void OnStart()
        {
            if (behavior != null)
            {
                var source = behavior.GetBehaviorSource();
                // If the target's source already holds serialized data, variables are written into
                // the source; otherwise they are set through the behavior itself.
                bool serialized = behavior.GetBehaviorSource().HasSerialized;

                // Every variable of the owning tree is written into the target under its own name,
                // not only the entries of CustomSyncVariables.
                var costumVariables = Owner.GetAllVariables();
                for (int i = 0; i < costumVariables.Count; i++)
                {
                    var v = costumVariables[i];
                    if (serialized)
                        source.SetVariable(v.Name, v);
                    else
                        behavior.SetVariable(v.Name, v);
                }

                behavior.EnableBehavior();
                if (waitForCompletion.Value)
                {
                    // The flag is reset on each start so that a completion from an earlier run
                    // cannot end this wait at once.
                    behaviorComplete = false;
                }
            }
        }

        public override TaskStatus OnUpdate()
        {
            if (behavior == null)
            {
                return TaskStatus.Failure;
            }

            if (waitForCompletion.Value && !behaviorComplete)
            {
                return TaskStatus.Running;
            }

            return TaskStatus.Success;
        }

        private void BehaviorEnded()
        {
            behaviorComplete = true;
        }

        public override void OnEnd()
        {
            // Copying back and disabling happen only when waiting was on; otherwise the target is
            // not disabled here.
            if (behavior != null && waitForCompletion.Value)
            {
                for (int i = 0; i < CustomSyncVariables.Length; ++i)
                {
                    var v = CustomSyncVariables[i];
                    var o = behavior.GetVariable(v.Name);
                    // A name the target lacks is logged and skipped, which leaves that local
                    // variable unchanged.
                    if (o == null)
                    {
                        DebugHelper.LogErrorFormat("無法取得變數:{0}", v.Name);
                        continue;
                    }
                    v.SetValue(o.GetValue());
                }

                behavior.DisableBehavior();
            }
        }

        public override void OnBehaviorComplete()
        {
            behavior.OnBehaviorEnd -= BehaviorEnded;
        }

        public override void OnReset()
        {
            behaviorGameObject = null;
            group = 0;
            waitForCompletion = false;
            synchronizeVariables = false;
        }
    }
}
