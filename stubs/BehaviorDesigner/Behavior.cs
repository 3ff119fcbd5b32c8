// Stand-in for the Behavior Designer runtime (BehaviorDesigner.Runtime): the behavior tree
// component, its source (root task and variables), external trees and the manager that ticks
// every enabled tree each frame or on demand. Trees are editor assets that are not in the tree, so
// a tree runs whatever root task and variables its source holds.
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    [Serializable]
    public class BehaviorSource
    {
        public Task RootTask;
        public List<SharedVariable> Variables = new List<SharedVariable>();

        public bool HasSerialized { get; set; }

        // The tree is held as objects, so it is ready as soon as it is checked.
        public void CheckForSerialization(bool force, BehaviorSource behaviorSource = null)
        {
            HasSerialized = true;
        }

        public SharedVariable GetVariable(string name)
        {
            return Variables.Find(v => v.Name == name);
        }

        // The tree's own copy of an asset's tasks and variables, as each loaded tree has.
        internal BehaviorSource Copy()
        {
            BehaviorSource copy = (BehaviorSource)MemberwiseClone();
            copy.RootTask = RootTask == null ? null : RootTask.Copy();
            copy.Variables = Variables.ConvertAll(v => v.Copy());
            return copy;
        }

        public void SetVariable(string name, SharedVariable item)
        {
            if (item == null) return;
            item.Name = name;
            int index = Variables.FindIndex(v => v.Name == name);
            if (index < 0) Variables.Add(item);
            else Variables[index] = item;
        }
    }

    public abstract class ExternalBehavior : ScriptableObject
    {
        public BehaviorSource BehaviorSource = new BehaviorSource();
    }

    public class ExternalBehaviorTree : ExternalBehavior { }

    public abstract class Behavior : MonoBehaviour
    {
        [SerializeField]
        private BehaviorSource mBehaviorSource = new BehaviorSource();
        [SerializeField]
        private ExternalBehavior mExternalBehavior;
        [SerializeField]
        private int group;
        public bool startWhenEnabled = true;
        public bool restartWhenComplete;

        private bool running, awoken;

        public event System.Action OnBehaviorEnd;

        public int Group
        {
            get { return group; }
            set { group = value; }
        }

        // Setting an external tree makes its root task the one this tree runs.
        public ExternalBehavior ExternalBehavior
        {
            get { return mExternalBehavior; }
            set
            {
                mExternalBehavior = value;
                mBehaviorSource.RootTask = value == null || value.BehaviorSource.RootTask == null ? null : value.BehaviorSource.RootTask.Copy();
                awoken = false;
            }
        }

        public BehaviorSource GetBehaviorSource()
        {
            return mBehaviorSource;
        }

        // The tree's asset declares every variable its users name; here one not yet declared is made when first named,
        // holding any value until a task declares its type.
        public SharedVariable GetVariable(string name)
        {
            SharedVariable variable = mBehaviorSource.GetVariable(name);
            if (variable == null) mBehaviorSource.SetVariable(name, variable = new SharedGenericVariable());
            return variable;
        }

        public void SetVariable(string name, SharedVariable item)
        {
            mBehaviorSource.SetVariable(name, item);
        }

        public List<SharedVariable> GetAllVariables()
        {
            return mBehaviorSource.Variables;
        }

        public void EnableBehavior()
        {
            if (running) return;
            running = true;
            BehaviorManager.Add(this);
        }

        public void DisableBehavior()
        {
            if (!running) return;
            running = false;
            BehaviorManager.Remove(this);
        }

        protected virtual void Awake()
        {
            mBehaviorSource = mBehaviorSource.Copy();
        }

        protected virtual void OnEnable()
        {
            if (startWhenEnabled) EnableBehavior();
        }

        protected virtual void OnDisable()
        {
            DisableBehavior();
        }

        // One tick of the tree: the root task runs until it stops running; then the tree ends.
        internal void Tick()
        {
            Task root = mBehaviorSource.RootTask;
            if (root == null) return;
            if (!awoken)
            {
                awoken = true;
                root.Awake(this);
            }
            if (root.Run() == TaskStatus.Running) return;
            root.Complete();
            if (OnBehaviorEnd != null) OnBehaviorEnd();
            if (!restartWhenComplete) DisableBehavior();
        }
    }

    public class BehaviorTree : Behavior { }

    public enum UpdateIntervalType { EveryFrame, Manual }

    public class BehaviorManager : MonoBehaviour
    {
        public static BehaviorManager instance;

        private readonly List<Behavior> behaviors = new List<Behavior>();

        public UpdateIntervalType UpdateInterval { get; set; }

        internal static void Add(Behavior behavior)
        {
            if (instance == null)
            {
                instance = new GameObject("Behavior Manager").AddComponent<BehaviorManager>();
            }
            if (!instance.behaviors.Contains(behavior)) instance.behaviors.Add(behavior);
        }

        internal static void Remove(Behavior behavior)
        {
            if (instance != null) instance.behaviors.Remove(behavior);
        }

        public void Tick()
        {
            foreach (Behavior behavior in behaviors.ToArray())
            {
                try
                {
                    if (behavior != null) behavior.Tick();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        void Update()
        {
            if (UpdateInterval == UpdateIntervalType.EveryFrame) Tick();
        }
    }
}
