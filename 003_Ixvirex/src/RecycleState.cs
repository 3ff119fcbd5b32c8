/*
 * When its state is left, passes the animator's GameObject name and CharacterOperator to
 * CharacterStatus.RecycleModel, provided a CharacterStatus instance exists.
 */
using UnityEngine;
using Ixvirex;

public class RecycleState : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (CharacterStatus.Instance != null)
            CharacterStatus.Instance.RecycleModel(animator.gameObject.name, animator.gameObject.GetComponent<CharacterOperator>());
    }
}
