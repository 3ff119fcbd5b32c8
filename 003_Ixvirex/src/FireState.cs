/*
 * Animator hook that reports through AnimationStateChangeFunc when a state, or a sub-state
 * machine, has really begun and when it ends. Enter only arms mStateProcess. The first update with
 * no transition running on the layer sends true. The matching exit sends false only if that true
 * was sent. mStateType picks whether the state callbacks or the state-machine callbacks arm it.
 */
using UnityEngine;

public class FireState : StateMachineBehaviour {
    public enum StateType {
        State,
        StateMachine
    }

    public enum StateProcess {
        None,
        Enter,
        Exit
    }

    [SerializeField]
    private StateType mStateType;

    /// <summary>
    /// None means idle. Enter means armed but not yet reported. Exit means true has been sent and a
    /// false is still owed.
    /// </summary>
    private StateProcess mStateProcess = StateProcess.None;

    public delegate void AnimationStateChange(bool _isEnter);
    public AnimationStateChange AnimationStateChangeFunc;

    override public void OnStateEnter(Animator _animator, AnimatorStateInfo _stateInfo, int layerIndex) {
        if (mStateType != StateType.State) return;

        mStateProcess = StateProcess.Enter;
    }

    override public void OnStateUpdate(Animator _animator, AnimatorStateInfo _stateInfo, int layerIndex) {
        // Waiting until the layer has no transition means the blend in from the previous state
        // does not count as started.
        if (mStateProcess == StateProcess.Enter && !_animator.IsInTransition(layerIndex))
        {
            // 每個武器過渡生效的動畫長短不一致，以第二段之後為主
            mStateProcess = StateProcess.Exit;
            if (AnimationStateChangeFunc != null)
                AnimationStateChangeFunc(true);
        }
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (mStateType != StateType.State || mStateProcess != StateProcess.Exit) return;

        if (AnimationStateChangeFunc != null) {
            AnimationStateChangeFunc(false);
            mStateProcess = StateProcess.None;
        }
    }

    override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash) {
        if (mStateType != StateType.StateMachine) return;

        mStateProcess = StateProcess.Enter;
    }

    override public void OnStateMachineExit(Animator animator, int stateMachinePathHash) {
        if (mStateType != StateType.StateMachine || mStateProcess != StateProcess.Exit) return;

        if (AnimationStateChangeFunc != null)
        {
            AnimationStateChangeFunc(false);
            mStateProcess = StateProcess.None;
        }
    }

}
