/*
 * Adds attack-in and attack-out clips for four poses (wall left, wall right, crouch left and
 * crouch right) to the throwable state manager, plus two route tables keyed by the current state
 * name. Awake runs base.Awake first and then builds both tables; until then the lookups find null
 * tables and return string.Empty. The attack-in table steps a pose toward attacking, and the
 * attack-out table sends any state in a pose's attack cycle to that pose's AttackOut. The hash and
 * start-message overrides extend the base maps so the new clips can be resolved from hashes and
 * can report their start.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex.Role
{
    //	具有進出場攻擊狀態的管理器
    public abstract class AtkInOutAnimatorStateMgr : ThrowableAnimatorStateMgr, IAtkInOutAnimatorStateMgr
    {
        public const string PRIMARY_WALLLEFT_ATTACKIN         = "Primary.WallLeft.AttackIn";
        public const string PRIMARY_WALLLEFT_ATTACKOUT        = "Primary.WallLeft.AttackOut";
        public const string PRIMARY_WALLRIGHT_ATTACKIN        = "Primary.WallRight.AttackIn";
        public const string PRIMARY_WALLRIGHT_ATTACKOUT       = "Primary.WallRight.AttackOut";
        public const string PRIMARY_CROUCHRIGHT_ATTACKIN      = "Primary.CrouchRight.AttackIn";
        public const string PRIMARY_CROUCHRIGHT_ATTACKOUT     = "Primary.CrouchRight.AttackOut";
        public const string PRIMARY_CROUCHLEFT_ATTACKIN       = "Primary.CrouchLeft.AttackIn";
        public const string PRIMARY_CROUCHLEFT_ATTACKOUT      = "Primary.CrouchLeft.AttackOut";

        /// <summary>
        /// Sent when any AttackOut state starts; the controller clears canAttack on it.
        /// </summary>
        public const string A_ATTACK_OUT_START = "A_AttackOut_Start";
        public const string A_ATTACKIN = "A_AttackIn";
        public const string A_ATTACKOUT = "A_AttackOut";

        
        //	在不同的進出場狀態有不同的片段可以進入
        private Dictionary<string, string> attackInStateWay;
        /// <summary>
        /// Both tables map a current state name to the state to play next; a missing key means no
        /// move.
        /// </summary>
        private Dictionary<string, string> attackOutStateWay;
        
        protected override void Awake()
        {
            base.Awake();
            InitAttackInStateWay();
            InitAttackOutStateWay();
        }
        
        /// <summary>
        /// Traced for crouch left: from Idle the result is AttackIn, from AttackIn it is
        /// AttackIdle, and from AttackIdle it is AttackOut. Wall states only have an Idle to
        /// AttackIn route, so from a wall AttackIn the result is empty.
        /// </summary>
        public virtual string GetProceedAttackInState(string _currState)
        {

            //  can be attack in state?
            if (attackInStateWay == null || !attackInStateWay.ContainsKey(_currState))
            {
                return string.Empty;
            }

            var proceedState = attackInStateWay[_currState];

            return proceedState;
        }

        /// <summary>
        /// From any crouch or wall Idle, AttackIn or AttackIdle the result is that pose's
        /// AttackOut. AttackOut itself is not a key, so a repeated exit request while leaving
        /// returns empty.
        /// </summary>
        public virtual string GetProceedAttackOutState(string _currState)
        {

            //  can be attack out state?
            if (attackOutStateWay == null || !attackOutStateWay.ContainsKey(_currState))
            {
                return string.Empty;
            }

            var proceedState = attackOutStateWay[_currState];

            return proceedState;
        }

        //	配合attackIn和attackOut 在原本的基礎上再加入各維度的進出場的片段
        public override Dictionary<int, string> InitStateHashData()
        {
            // PRIMARY_*_IDLE and PRIMARY_*_ATTACKIDLE come from the base class; only the AttackIn
            // and AttackOut names are new here, and a duplicate name would make Add throw.
            var dict = base.InitStateHashData();

            dict.Add(Animator.StringToHash(PRIMARY_WALLRIGHT_ATTACKIN), PRIMARY_WALLRIGHT_ATTACKIN);
            dict.Add(Animator.StringToHash(PRIMARY_WALLRIGHT_ATTACKIDLE), PRIMARY_WALLRIGHT_ATTACKIDLE);
            dict.Add(Animator.StringToHash(PRIMARY_WALLRIGHT_ATTACKOUT), PRIMARY_WALLRIGHT_ATTACKOUT);

            dict.Add(Animator.StringToHash(PRIMARY_WALLLEFT_ATTACKIN), PRIMARY_WALLLEFT_ATTACKIN);
            dict.Add(Animator.StringToHash(PRIMARY_WALLLEFT_ATTACKIDLE), PRIMARY_WALLLEFT_ATTACKIDLE);
            dict.Add(Animator.StringToHash(PRIMARY_WALLLEFT_ATTACKOUT), PRIMARY_WALLLEFT_ATTACKOUT);

            dict.Add(Animator.StringToHash(PRIMARY_CROUCHRIGHT_ATTACKIN), PRIMARY_CROUCHRIGHT_ATTACKIN);
            dict.Add(Animator.StringToHash(PRIMARY_CROUCHRIGHT_ATTACKIDLE), PRIMARY_CROUCHRIGHT_ATTACKIDLE);
            dict.Add(Animator.StringToHash(PRIMARY_CROUCHRIGHT_ATTACKOUT), PRIMARY_CROUCHRIGHT_ATTACKOUT);

            dict.Add(Animator.StringToHash(PRIMARY_CROUCHLEFT_ATTACKIN), PRIMARY_CROUCHLEFT_ATTACKIN);
            dict.Add(Animator.StringToHash(PRIMARY_CROUCHLEFT_ATTACKIDLE), PRIMARY_CROUCHLEFT_ATTACKIDLE);
            dict.Add(Animator.StringToHash(PRIMARY_CROUCHLEFT_ATTACKOUT), PRIMARY_CROUCHLEFT_ATTACKOUT);

            return dict;
        }

        public override Dictionary<string, AnimatorStateMsg> InitStartMsgMap()
        {
            // Only the four AttackOut states send a start message, which is how the controller
            // learns an exit has begun.
            var dict = base.InitStartMsgMap();

            dict.Add(PRIMARY_WALLRIGHT_ATTACKOUT, new AnimatorStateMsg() { Msg = A_ATTACK_OUT_START });
            dict.Add(PRIMARY_WALLLEFT_ATTACKOUT, new AnimatorStateMsg() { Msg = A_ATTACK_OUT_START });
            dict.Add(PRIMARY_CROUCHRIGHT_ATTACKOUT, new AnimatorStateMsg() { Msg = A_ATTACK_OUT_START });
            dict.Add(PRIMARY_CROUCHLEFT_ATTACKOUT, new AnimatorStateMsg() { Msg = A_ATTACK_OUT_START });

            return dict;
        }

        //  進入攻擊狀態
        public virtual void InitAttackInStateWay()
        {
            // A new dictionary replaces the field on each call, so an override that skips the base
            // call must set its own routes.
            attackInStateWay = new Dictionary<string, string>()
            {
                {PRIMARY_WALLRIGHT_IDLE, PRIMARY_WALLRIGHT_ATTACKIN},
                {PRIMARY_WALLLEFT_IDLE, PRIMARY_WALLLEFT_ATTACKIN},
                {PRIMARY_CROUCHRIGHT_IDLE, PRIMARY_CROUCHRIGHT_ATTACKIN},
                {PRIMARY_CROUCHLEFT_IDLE, PRIMARY_CROUCHLEFT_ATTACKIN},

                { PRIMARY_CROUCHRIGHT_ATTACKIN, PRIMARY_CROUCHRIGHT_ATTACKIDLE},
                { PRIMARY_CROUCHRIGHT_ATTACKIDLE, PRIMARY_CROUCHRIGHT_ATTACKOUT},

                { PRIMARY_CROUCHLEFT_ATTACKIN, PRIMARY_CROUCHLEFT_ATTACKIDLE},
                { PRIMARY_CROUCHLEFT_ATTACKIDLE, PRIMARY_CROUCHLEFT_ATTACKOUT},

            };
        }

        //  離開攻擊
        public virtual Dictionary<string, string> InitAttackOutStateWay()
        {
            // Returning the stored dictionary lets an override call the base and then add or
            // change routes in the same table that the lookups use.
            attackOutStateWay = new Dictionary<string, string>()
            {
                {PRIMARY_CROUCHLEFT_IDLE, PRIMARY_CROUCHLEFT_ATTACKOUT},
                {PRIMARY_CROUCHLEFT_ATTACKIN, PRIMARY_CROUCHLEFT_ATTACKOUT},
                {PRIMARY_CROUCHLEFT_ATTACKIDLE, PRIMARY_CROUCHLEFT_ATTACKOUT},
                
                {PRIMARY_CROUCHRIGHT_IDLE, PRIMARY_CROUCHRIGHT_ATTACKOUT},
                {PRIMARY_CROUCHRIGHT_ATTACKIN, PRIMARY_CROUCHRIGHT_ATTACKOUT},
                {PRIMARY_CROUCHRIGHT_ATTACKIDLE, PRIMARY_CROUCHRIGHT_ATTACKOUT},

                {PRIMARY_WALLRIGHT_IDLE, PRIMARY_WALLRIGHT_ATTACKOUT},
                {PRIMARY_WALLRIGHT_ATTACKIN, PRIMARY_WALLRIGHT_ATTACKOUT},
                {PRIMARY_WALLRIGHT_ATTACKIDLE, PRIMARY_WALLRIGHT_ATTACKOUT},
                
                {PRIMARY_WALLLEFT_IDLE, PRIMARY_WALLLEFT_ATTACKOUT},
                {PRIMARY_WALLLEFT_ATTACKIN, PRIMARY_WALLLEFT_ATTACKOUT},
                {PRIMARY_WALLLEFT_ATTACKIDLE, PRIMARY_WALLLEFT_ATTACKOUT},
            };

            return attackOutStateWay;
        }
    }
}
