/*
 * Routes pose, action, attack-type, direction and callback calls to one IBotMotion, chosen in
 * Awake from the NetworkFrame or MonsterAnimator component on the same object, with NetworkFrame
 * tried first. Only CurrentPose copes with neither being found; every setter dereferences mMotion,
 * so each one needs Awake to have found one of the two components.
 */
using Ixvirex.Role;
using System;
using UnityEngine;

namespace Ixvirex.AI.Bots
{
    /// <summary>
    /// 動作轉接器 (掛載於 Character 物件下)
    /// </summary>
    public class MotionAdapter : MonoBehaviour
    {
        private IBotMotion mMotion;

        public RolePose CurrentPose
        {
            get
            {
                // Before Awake runs, or when no component was recognised, the pose reads as Stand
                // instead of asking the motion.
                if (mMotion == null) { return RolePose.Stand; }
                return mMotion.CurrentPose;
            }
        }

        private void Awake()
        {
            // 分辨出 Character Or Monster
            var character = GetComponent<NetworkFrame>();
            var monster = GetComponent<MonsterAnimator>();

            if (character != null) { mMotion = new CharacterMotion(character); }
            else if (monster != null) { mMotion = new MonsterMotion(monster); }
            else { DebugHelper.LogError("無法辨識角色或怪物"); }
        }

        public void SetPose(RolePose _pose)
        {
            mMotion.SetPose(_pose);
        }

        public void SetAction(ActionState _action)
        {
            mMotion.SetAction(_action);
        }

        public void SetAttackType(AttackType _type)
        {
            mMotion.SetAttackType(_type);
        }

        public void SetPoseDirection(Vector3 _dir)
        {
            mMotion.SetPoseDirection(_dir);
        }

        public void SetDefaultPoseDirection()
        {
            Vector3 forward = transform.forward;
            // Keeps only the horizontal heading: x stays x and z goes into the vector's y slot, so
            // a forward of (0,0,1) is passed on as (0,1,0).
            mMotion.SetPoseDirection(new Vector2(forward.x, forward.z));
        }

        public void SetDefault()
        {
            // The calls go out in this order, and the direction is taken from the transform at the
            // moment of the reset.
            mMotion.SetPose(RolePose.Stand);
            // 將動畫設定為待機
            mMotion.SetAction(ActionState.Idle);
            mMotion.SetAction(ActionState.CeaseFire);
            mMotion.SetAction(ActionState.CompleteReload);

            // 設定正常開槍的動畫
            mMotion.SetAttackType(AttackType.NormalShoot);

            SetDefaultPoseDirection();
        }

        public void SetActionCallback(Action<string> _callback)
        {
            mMotion.SetActionCallback(_callback);
        }

        public void SetReadyToAttackCallback(Action<bool> _callback)
        {
            mMotion.SetReadyToAttackCallback(_callback);
        }
    }
}
