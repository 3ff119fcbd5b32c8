/*
 * Raises Event_RoleWalk with the model name and GameObject when its state starts, and again each
 * time one clip length passes while the state lasts. Raises Event_notRoleWalk on exit.
 */
using UnityEngine;

public class WalkState : StateMachineBehaviour {
    /// <summary>
    /// Both events start with an empty handler, so raising them with no subscribers does nothing
    /// rather than failing.
    /// </summary>
    public static event System.Action<string, GameObject> Event_RoleWalk = (a, b) => { };
    public static event System.Action<GameObject> Event_notRoleWalk = a => { };

    [SerializeField]
    private string mModelName = string.Empty;
    private float mAnimEndTime;

    public override void OnStateEnter(Animator _animator, AnimatorStateInfo _stateInfo, int layerIndex) {
        mAnimEndTime = Time.time + _stateInfo.length;
        if (Event_RoleWalk != null)
            Event_RoleWalk(mModelName, _animator.gameObject);
    }

    public override void OnStateUpdate (Animator _animator, AnimatorStateInfo _stateInfo, int layerIndex) {
        // Timing uses wall time, not normalized time. A 0.8 s clip re-raises the event at 0.8, 1.6
        // and 2.4 s, and a late frame pushes all later repeats back.
        if (mAnimEndTime <= Time.time && Event_RoleWalk != null) {
            Event_RoleWalk(mModelName, _animator.gameObject);

            mAnimEndTime = Time.time + _stateInfo.length;
        }
    }

    public override void OnStateExit(Animator _animator, AnimatorStateInfo _stateInfo, int layerIndex) {
        if (Event_notRoleWalk != null)
            Event_notRoleWalk(_animator.gameObject);
    }
}
