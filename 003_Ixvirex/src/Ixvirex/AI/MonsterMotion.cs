/*
 * Implements IBotMotion for monsters by mapping the shared RolePose and ActionState values onto
 * MonsterAnimator's monster pose and action types. Attack type, pose direction and action
 * callbacks are ignored. The ready-to-attack callback is invoked with true at once rather than
 * being tied to an animation.
 */
using Ixvirex.AI.Bots;
using Ixvirex.Role;
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Ixvirex.AI
{
    public class MonsterMotion : IBotMotion
    {
        private MonsterAnimator mHandler;

        public MonsterMotion(MonsterAnimator _handler)
        {
            mHandler = _handler;
        }

        public RolePose CurrentPose
        {
            get { return GetPose(mHandler.CurrentPose); }
        }

        public void SetPose(RolePose _pose)
        {
            // Both crouch sides map to the single Crouch pose; any other pose value leaves the
            // animator unchanged.
            switch(_pose)
            {
                case RolePose.Stand:    mHandler.SetPose(MonsterPoseType.Stand); break;
                case RolePose.AgainstL: mHandler.SetPose(MonsterPoseType.Wall_L); break;
                case RolePose.AgainstR: mHandler.SetPose(MonsterPoseType.Wall_R); break;
                case RolePose.CrouchL:
                case RolePose.CrouchR:  mHandler.SetPose(MonsterPoseType.Crouch); break;
            }
        }

        public void SetAction(ActionState _action)
        {
            // Fire becomes Attack; action values without a case here are ignored.
            switch(_action)
            {
                case ActionState.Idle:   mHandler.SetAction(MonsterActionType.Idle); break;
                case ActionState.Fire:   mHandler.SetAction(MonsterActionType.Attack); break;
                case ActionState.Move:   mHandler.SetAction(MonsterActionType.Move); break;
                case ActionState.Reload: mHandler.SetAction(MonsterActionType.Reload); break;
            }
        }

        public void SetAttackType(AttackType _type)
        {
        }

        public void SetPoseDirection(Vector3 _dir)
        {
        }

        public void SetActionCallback(Action<string> _callback)
        {
        }

        public void SetReadyToAttackCallback(Action<bool> _callback)
        {
            // Monsters report ready once, immediately, since no later notification is wired.
            if(_callback != null)
                _callback(true);
        }

        /// <summary>
        /// Reverse of SetPose: Crouch comes back as CrouchL, so after setting CrouchR, CurrentPose
        /// reads CrouchL. Any unlisted monster pose falls back to Stand.
        /// </summary>
        private RolePose GetPose(MonsterPoseType _type)
        {
            switch(_type)
            {
                default:
                case MonsterPoseType.Stand:   return RolePose.Stand;
                case MonsterPoseType.Wall_L:  return RolePose.AgainstL;
                case MonsterPoseType.Wall_R:  return RolePose.AgainstR;
                case MonsterPoseType.Crouch:  return RolePose.CrouchL;
            }
        }
    }
}
