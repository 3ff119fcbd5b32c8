/*
 * Drives a character whose upper body alternates two attack trees, A firing from the right hand
 * and B from the left, and whose throws depend on pose. Messages that JokerAnimatorStateMgr sends
 * at the start or end of animator states arrive through the names registered in GetMsgRegistDict
 * and reach the handlers below. While Attacking stays true, each attack end plays the other
 * attack, so A and B loop. Once it drops, a standing character gets canAttack back and other poses
 * leave through the attack-out state. Fire and Throw choose between an upper-body action when
 * standing and a base-layer in-state for other poses.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ixvirex.Role
{
    public class JokerAnimatorCtrl : AtkInOutAnimatorCtrl
    {
        //右手
        [SerializeField]
        private Transform rightHand;

        //左手
        [SerializeField]
        private Transform leftHand;

        /// <summary>
        /// Set only by the attack-start messages, so it stays null until the first attack tree
        /// starts.
        /// </summary>
        private Transform nowUseHand;

        protected override void SetsStateMgr()
        {
            stateMgr = gameObject.AddComponent<JokerAnimatorStateMgr>();
        }

        protected override Dictionary<string, System.Action<object>> GetMsgRegistDict()
        {
            Dictionary<string, System.Action<object>> temp = base.GetMsgRegistDict();
            // Add throws if the base dictionary already holds one of these names, and each key has
            // to match the message text the state manager sends.
            temp.Add("A_Attack_A_Start", A_AttackStartA);
            temp.Add("A_Attack_B_Start", A_AttackStartB);

            temp.Add("A_CrouchRight_ThrowOut_Start", A_ThrowOutStart);
            temp.Add("A_Attack_A_End", A_Attack_A_End);
            temp.Add("A_Attack_B_End", A_Attack_B_End);
            temp.Add("A_Throw_Stand_End", A_UpperThrowEnd);
            temp.Add("A_UpperBody.Attack_Idle_End", A_UpperAttackIdleEnd);
            temp.Add("A_WallRight_ThrowOut_Out", A_ThrowOutEnd);
            temp.Add("A_ThrowIn", A_ThrowIn);
            return temp;
        }

        public override Transform GetFirePostion()
        {
            return nowUseHand;
        }

        protected override void Fire(int[] _obj)
        {
            base.Fire(_obj);
            // base.Fire runs before this gate, so it is reached even when a new attack is blocked;
            // in this class canAttack returns to true only in the attack-end handlers for a
            // standing pose.
            if (!canAttack) return;
            canAttack = false;
            switch (rolePose)
            {
                // Standing fires on the upper-body layer (1, the upper layer used elsewhere here);
                // other poses enter the attack-in state on the base layer.
                case RolePose.Stand: PlayState(JokerAnimatorStateMgr.UPPERBODY_ATTACK_A, 1); break;
                default: PlayAttackInState(0, false); break;
            }
        }

        protected override void Throw(int[] _obj)
        {
            switch (rolePose)
            {
                case RolePose.Stand: base.Throw(_obj); break;
                // Standing uses the base throw, and every other pose first enters its throw-in
                // state on the base layer.
                default: PlayThrowInState(0, false); break;
            }
        }

        void A_ThrowIn(object _o)
        {
            PlayState(JokerAnimatorStateMgr.UPPERBODY_THROW_STAND, 1);
        }

        void A_ThrowOutEnd(object _o)
        {
            // Only wall poses react; the message comes from the end of either wall throw-out state
            // and leads to the matching wall idle.
            switch (rolePose)
            {
                case RolePose.AgainstL: PlayState(JokerAnimatorStateMgr.PRIMARY_WALLLEFT_IDLE, 0); break;
                case RolePose.AgainstR: PlayState(JokerAnimatorStateMgr.PRIMARY_WALLRIGHT_IDLE, 0); break;
            }
        }

        void A_ThrowOutStart(object _o)
        {

            // Sent when either crouch throw-out state starts; crouch poses go straight to their
            // crouch idle, and other poses ignore it.
            switch (rolePose)
            {
                case RolePose.CrouchL: PlayState(JokerAnimatorStateMgr.PRIMARY_CROUCHLEFT_IDLE, 0); break;
                case RolePose.CrouchR: PlayState(JokerAnimatorStateMgr.PRIMARY_CROUCHRIGHT_IDLE, 0); break;
            }
        }

        protected override void A_AttackIn(object _o)
        {
            base.A_AttackIn(_o);
            // Checked after base.A_AttackIn: a held attack continues into tree A on the upper
            // body, otherwise the upper body resets and the base layer plays attack-out.
            if (Attacking)
            {
                PlayState(JokerAnimatorStateMgr.UPPERBODY_ATTACK_A, 1);
            }
            else
            {
                PlayState(JokerAnimatorStateMgr.UPPERBODY_DEFAULT, 1);
                PlayAttackOutState(0, true);
            }
        }

        void A_UpperAttackIdleEnd(object _obj)
        {
            PlayState(JokerAnimatorStateMgr.UPPERBODY_DEFAULT, 1);
        }

        void A_UpperThrowEnd(object _obj)
        {
            // Marks the action idle before resetting the upper body, then sends the base layer
            // through throw-out.
            actionState = ActionState.Idle;
            PlayState(JokerAnimatorStateMgr.UPPERBODY_DEFAULT, 1, true, false);
            PlayThrowOutState(0, false);

        }

        void A_AttackStartB(object _obj)
        {
            nowUseHand = leftHand;
        }

        void A_AttackStartA(object _obj)
        {
            nowUseHand = rightHand;
        }

        void A_Attack_A_End(object _o)
        {
            // Holding attack chains A into B. Releasing it shows B's idle tree, and B's end
            // mirrors this with A, so the idle that plays belongs to the tree that would come
            // next.
            if (Attacking)
            {
                PlayState(JokerAnimatorStateMgr.UPPERBODY_ATTACK_B, 1);
            }
            else
            {
                switch (rolePose)
                {
                    case RolePose.Stand: canAttack = true; break;
                    default: PlayAttackOutState(0, true); break;
                }
                PlayState(JokerAnimatorStateMgr.UPPERBODY_ATTACK_B_IDLE, 1);
            }
        }

        void A_Attack_B_End(object _o)
        {
            // Same as A_Attack_A_End with the trees swapped; both idle trees end with one shared
            // message, which returns the upper body to default.
            if (Attacking)
            {
                PlayState(JokerAnimatorStateMgr.UPPERBODY_ATTACK_A, 1);
            }
            else
            {
                switch (rolePose)
                {
                    case RolePose.Stand: canAttack = true; break;
                    default: PlayAttackOutState(0, true); break;
                }
                PlayState(JokerAnimatorStateMgr.UPPERBODY_ATTACK_A_IDLE, 1);
            }
        }
    }
}
