/*
 * On entering its state, reports the hand set in the inspector, right or left, through
 * ShootStateChangeFunc. Without a subscriber nothing happens.
 */
using UnityEngine;

public class ShootState : StateMachineBehaviour {
    public enum ShootStyle {
        RightHand,
        LeftHand,
    }

    [SerializeField]
    private ShootStyle mStateType;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (ShootStateChangeFunc != null)
            ShootStateChangeFunc(mStateType);
    }

    public delegate void ShootStateChange(ShootStyle _style);
    public ShootStateChange ShootStateChangeFunc;
}
