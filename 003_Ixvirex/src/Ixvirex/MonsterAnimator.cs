/*
 * Drives a monster's Unity Animator by turning pose and action requests into writes to the
 * Animator parameters named by the constants below. SetAnimator must be called before any other
 * method, because every call writes through mTarget. SetAction dispatches to Idle, Move, Attack or
 * Reload, and each of these sets only the parameters it touches.
 */
using UnityEngine;

namespace Ixvirex
{
    public class MonsterAnimator : MonoBehaviour
    {
        /// <summary>
        /// These names must match the Animator controller's parameter names exactly, or the writes
        /// have no effect on the state machine.
        /// </summary>
        public const string IS_MOVE = "IsMove";
        public const string IS_FIRE = "IsFire";
        public const string IS_RELOAD = "IsReload";
        public const string POSE_TYPE = "PoseType";
        public const string ATTACK_SPEED = "AttackSpeed";
        public const string RELOAD_SPEED = "ReloadSpeed";
        public const string TRIGGER_FIRE = "TriggerFire";
        public const string TRIGGER_RELOAD = "TriggerReload";

        Animator mTarget;

        public void SetAnimator(Animator _animator)
        {
            mTarget = _animator;
        }

        /// <summary>
        /// Mirrors the last pose written, so callers can read it without querying the Animator.
        /// </summary>
        public MonsterPoseType CurrentPose { get; private set; }
        public void SetPose(MonsterPoseType _pose)
        {
            CurrentPose = _pose;
            mTarget.SetInteger(POSE_TYPE, (int)_pose);
        }

        /// <summary>
        /// Any value other than the four listed cases is ignored and changes no parameter.
        /// </summary>
        public void SetAction(MonsterActionType _action)
        {
            switch (_action)
            {
                case MonsterActionType.Idle:
                    Idle();
                    break;
                case MonsterActionType.Move:
                    Move();
                    break;
                case MonsterActionType.Attack:
                    Attack();
                    break;
                case MonsterActionType.Reload:
                    Reload();
                    break;
            }
        }

        public void Idle()
        {
            mTarget.SetBool(IS_MOVE, false);
            mTarget.SetBool(IS_RELOAD, false);
            mTarget.SetBool(IS_FIRE, false);
            // Pending triggers are reset too, so a fire or reload trigger set before going idle
            // cannot still fire afterwards.
            mTarget.ResetTrigger(TRIGGER_FIRE);
            mTarget.ResetTrigger(TRIGGER_RELOAD);
        }

        public void Move()
        {
            mTarget.SetBool(IS_MOVE, true);
            // Moving always forces the Stand pose and overwrites CurrentPose.
            SetPose(MonsterPoseType.Stand);
        }

        public void Attack()
        {
            mTarget.SetBool(IS_FIRE, true);
            mTarget.SetTrigger(TRIGGER_FIRE);
        }

        public void Reload()
        {
            // IS_FIRE is cleared so the fire flag is not left on during a reload; IS_RELOAD is
            // cleared again only by Idle.
            mTarget.SetBool(IS_FIRE, false);
            mTarget.SetBool(IS_RELOAD, true);
            mTarget.SetTrigger(TRIGGER_RELOAD);
        }
    }
}
