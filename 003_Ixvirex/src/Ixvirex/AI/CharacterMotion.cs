/*
 * Implements IBotMotion for characters by forwarding pose, action, attack type and direction to a
 * NetworkFrame. The two callback setters store the bot's handler and install a private relay
 * method on each of the frame's action monitors or fire states. Because of the relay, replacing
 * the stored handler later needs no reinstall.
 */
using Ixvirex.AI.Bots;
using Ixvirex.Role;
using System;
using UnityEngine;

namespace Ixvirex.AI
{
    public class CharacterMotion : IBotMotion
    {
        private NetworkFrame mHandler;
        private Action<string> mActionCallback;
        private Action<bool> mReadyToAttackCallback;

        public CharacterMotion(NetworkFrame _handler)
        {
            mHandler = _handler;
        }

        public RolePose CurrentPose
        {
            get{return mHandler.CurRolePose;}
        }

        public void SetPose(RolePose _pose)
        {
            mHandler.RecvRolePose(_pose);
        }

        public void SetAction(ActionState _action)
        {
            // Every action is forwarded as an action state, and Fire additionally pulls the
            // trigger.
            mHandler.RecvActionState(_action);
            if(_action == ActionState.Fire)
            {
                mHandler.PullingTrigger();
            }
        }

        public void SetAttackType(AttackType _type)
        {
            mHandler.RecvAttackType(_type);
        }

        public void SetPoseDirection(Vector3 _dir)
        {
            mHandler.SetDirection(_dir);
        }

        public void SetActionCallback(Action<string> _callback)
        {
            mActionCallback = _callback;
            // Every monitor gets the same relay, which passes the animation event name on to the
            // stored handler when one is set.
            for(int i=0; i<mHandler.ActionMonitor.Length; ++i)
            {
                mHandler.ActionMonitor[i].AnimationEventFunc = ActionCallback;
            }
        }
        private void ActionCallback(string _action)
        {
            if(mActionCallback != null)
                mActionCallback(_action);
        }

        public void SetReadyToAttackCallback(Action<bool> _callback)
        {
            mReadyToAttackCallback = _callback;
            // With no FireWeapon array the handler is stored but not wired to any weapon, and an
            // error is logged.
            if(mHandler.FireWeapon == null)
            {
                DebugHelper.LogErrorFormat("AI Character ID {0} FireWeapon is null !", mHandler.PlayerID);
                return;
            }

            for(int i=0; i<mHandler.FireWeapon.Length; ++i)
            {
                FireState fire = mHandler.FireWeapon[i];
                // Null entries are skipped, so only existing fire states report readiness.
                if(fire != null)
                {
                    fire.AnimationStateChangeFunc = ReadyToAttackCallback;
                }
            }
        }
        private void ReadyToAttackCallback(bool _isReady)
        {
            if(mReadyToAttackCallback != null)
                mReadyToAttackCallback(_isReady);
        }
    }
}
