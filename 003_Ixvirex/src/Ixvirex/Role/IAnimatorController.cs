/*
 * Declares animator-facing control of a role: set and read the action state and pose with optional
 * int parameters, feed the input axis and angle, read root-motion curve offsets, and get the fire
 * position transform.
 */
using UnityEngine;

namespace Ixvirex.Role {
    public interface IAnimatorController {
        void SetActionState(ActionState _state, params int[] _params);
        void SetRolePose(RolePose _pose, params int[] _params);
        ActionState GetActionState();
        RolePose GetRolePose();
        void SetInputAxis(Vector2 _value);
        void SetInputAngle(float _value);
        /// <summary>
        /// 目前奔跑方向Animation Curve正前方根骨基底到尾端的局部位移
        /// </summary>
        float GetCurveValueForward();
        /// <summary>
        /// 目前奔跑方向Animation Curve正上方根骨基底到尾端的局部位移
        /// </summary>
        float GetCurveValueUpward();
        Transform GetFirePostion();
    }
}
