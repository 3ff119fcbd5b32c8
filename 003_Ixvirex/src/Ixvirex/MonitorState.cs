using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// Put on an animator state: when the state ends it reports its action name (Dodge, Died,
    /// Climb, ...) to whoever listens, as animation events would.
    /// </summary>
    public class MonitorState : StateMachineBehaviour
    {
        public delegate void AnimationEventTiming(string _ani);
        public AnimationEventTiming AnimationEventFunc;

        [SerializeField]
        private string m_ActionName;

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (AnimationEventFunc != null)
                AnimationEventFunc(m_ActionName);
        }
    }
}
