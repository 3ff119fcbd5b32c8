/*
 * Animator state hook that writes one animator parameter chosen in the inspector while its state
 * runs. A Bool parameter is set true on enter and false on exit. An Int parameter is written only
 * on enter and keeps that value after exit.
 */
using System;
using UnityEngine;


public class ConsoleState : StateMachineBehaviour {
    [SerializeField]
    private ParameterType mParameterType;

    [SerializeField]
    private String mAnimParameter = String.Empty;

    /// <summary>
    /// -1 means no value, and in that case the Int case writes nothing.
    /// </summary>
    [SerializeField]
    private int mIntValue = -1;

    public enum ParameterType {
        Bool,
        Int
    }

    public override void OnStateEnter(Animator _animator, AnimatorStateInfo _stateInfo, int layerIndex) {
        // An empty parameter name turns both callbacks into no-ops.
        if (!String.IsNullOrEmpty(mAnimParameter))
        {
            switch (mParameterType)
            {
                case ParameterType.Bool:
                    _animator.SetBool(mAnimParameter, true);
                    break;

                case ParameterType.Int:
                    if(mIntValue != -1)
                        _animator.SetInteger(mAnimParameter, mIntValue);
                    break;
            }
       }
    }

    public override void OnStateExit(Animator _animator, AnimatorStateInfo _stateInfo, int layerIndex) {
        if (!String.IsNullOrEmpty(mAnimParameter))
        {
            switch (mParameterType)
            {
                case ParameterType.Bool:
                    _animator.SetBool(mAnimParameter, false);
                    break;

                default:
                    break;
            }
        }

    }
}
