/*
 * Animator state hook that clears the isChangePose bool when its state is entered and sets it back
 * to true when the state is left.
 */
using UnityEngine;

public class ChangePoseState : StateMachineBehaviour {
	
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)	
	{
		animator.SetBool("isChangePose", false);
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.SetBool("isChangePose", true);
	}
}
