// Stand-in for the Behavior Designer runtime (BehaviorDesigner.Runtime.Tasks): the task classes a
// behavior tree is made of, and how a task runs (start, update until it stops running, end).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus { Inactive, Failure, Success, Running }

    public abstract class Task
    {
        protected GameObject gameObject;
        protected Transform transform;
        internal bool running;

        public Behavior Owner { get; set; }

        public int ID { get; set; }

        public virtual void OnAwake() { }
        public virtual void OnStart() { }
        public virtual TaskStatus OnUpdate() { return TaskStatus.Success; }
        public virtual void OnEnd() { }
        public virtual void OnBehaviorComplete() { }
        public virtual void OnReset() { }

        protected Coroutine StartCoroutine(IEnumerator routine)
        {
            return Owner.StartCoroutine(routine);
        }

        protected GameObject GetDefaultGameObject(GameObject go)
        {
            return go == null ? gameObject : go;
        }

        internal virtual void Awake(Behavior owner)
        {
            Owner = owner;
            gameObject = owner.gameObject;
            transform = owner.transform;
            BindVariables(owner);
            OnAwake();
        }

        // A task's shared field is the tree's variable it names (or, unnamed, the variable of the field's name; typed by the
        // field when the tree held it untyped), else a value of the task's own; so is each of an array of shared values.
        private void BindVariables(Behavior owner)
        {
            foreach (System.Reflection.FieldInfo f in GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
            {
                if (f.FieldType.IsArray && typeof(SharedVariable).IsAssignableFrom(f.FieldType.GetElementType()))
                {
                    if (f.GetValue(this) == null) continue;
                    System.Array values = (System.Array)((System.Array)f.GetValue(this)).Clone();
                    for (int i = 0; i < values.Length; i++)
                    {
                        SharedVariable named = (SharedVariable)values.GetValue(i);
                        SharedVariable bound = named == null || string.IsNullOrEmpty(named.Name) ? null : owner.GetBehaviorSource().GetVariable(named.Name);
                        if (bound != null && f.FieldType.GetElementType().IsInstanceOfType(bound)) values.SetValue(bound, i);
                    }
                    f.SetValue(this, values);
                    continue;
                }
                if (!typeof(SharedVariable).IsAssignableFrom(f.FieldType) || f.FieldType.IsAbstract) continue;
                SharedVariable mine = (SharedVariable)f.GetValue(this);
                string name = mine != null && !string.IsNullOrEmpty(mine.Name) ? mine.Name : f.Name;
                SharedVariable declared = owner.GetBehaviorSource().GetVariable(name);
                if (declared != null && f.FieldType.IsInstanceOfType(declared))
                {
                    f.SetValue(this, declared);
                    continue;
                }
                SharedVariable own = (SharedVariable)f.GetValue(this) ?? (SharedVariable)System.Activator.CreateInstance(f.FieldType);
                if (declared != null)
                {
                    if (declared.GetValue() != null) own.SetValue(declared.GetValue());
                    owner.SetVariable(name, own);
                }
                f.SetValue(this, own);
            }
        }

        internal virtual Task Copy()
        {
            return (Task)MemberwiseClone();
        }

        // One tick: starts the task if it is not running, updates it, and ends it when it stops running.
        internal TaskStatus Run()
        {
            if (!running)
            {
                running = true;
                OnStart();
            }
            TaskStatus status = Execute();
            if (status != TaskStatus.Running)
            {
                running = false;
                OnEnd();
            }
            return status;
        }

        internal virtual TaskStatus Execute()
        {
            return OnUpdate();
        }

        internal virtual void Complete()
        {
            OnBehaviorComplete();
        }
    }

    public abstract class Action : Task { }

    public abstract class Conditional : Task { }

    // A task with children: runs them in order (a child starts only while the parent may execute),
    // and reports their status.
    public abstract class ParentTask : Task
    {
        public List<Task> Children = new List<Task>();
        private int current;

        public virtual bool CanExecute() { return current < Children.Count; }
        public virtual void OnChildStarted() { }
        public virtual TaskStatus OverrideStatus(TaskStatus status) { return status; }

        internal override void Awake(Behavior owner)
        {
            base.Awake(owner);
            foreach (Task child in Children) child.Awake(owner);
        }

        internal override Task Copy()
        {
            ParentTask copy = (ParentTask)base.Copy();
            copy.Children = Children.ConvertAll(c => c.Copy());
            return copy;
        }

        internal override TaskStatus Execute()
        {
            TaskStatus status = TaskStatus.Failure;
            while (current < Children.Count)
            {
                Task child = Children[current];
                if (!child.running)
                {
                    if (!CanExecute()) break;
                    OnChildStarted();
                }
                status = child.Run();
                if (status != TaskStatus.Success) break;
                current++;
            }
            if (status != TaskStatus.Running) current = 0;
            return OverrideStatus(status);
        }

        internal override void Complete()
        {
            foreach (Task child in Children) child.Complete();
            base.Complete();
        }
    }

    // Runs its children in order until one fails.
    public class Sequence : ParentTask { }

    public abstract class Decorator : ParentTask
    {
        public override bool CanExecute() { return true; }
    }
}
