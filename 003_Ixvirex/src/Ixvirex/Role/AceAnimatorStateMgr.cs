/*
 * Extends the attack-in/out state manager with this character's upper-body shoot, aim and reload
 * trees and its secondary skill state. InitStateHashData files each name under
 * Animator.StringToHash so a runtime state hash can be turned back into its name. InitStartMsgMap
 * and InitEndMsgMap attach the message that is sent when a state starts or ends, and
 * AceAnimatorCtrl registers a handler for each of these messages. Every Init method builds on the
 * base's dictionary, so a name already added by a base class makes Add throw.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex.Role
{
	public class AceAnimatorStateMgr : AtkInOutAnimatorStateMgr
	{
		public const string UPPERBODY_STAND_ATTACK = "UpperBody.Attack.StandShootTree";
		public const string UPPERBODY_STAND_AIM = "UpperBody.Attack.StandAimTree";

		public const string UPPERBODY_CROUCHR_ATTACK = "UpperBody.Attack.CrouchRShootTree";
		public const string UPPERBODY_CROUCHR_AIM = "UpperBody.Attack.CrouchRAimTree";

		public const string UPPERBODY_CROUCHL_ATTACK = "UpperBody.Attack.CrouchLShootTree";
		public const string UPPERBODY_CROUCHL_AIM = "UpperBody.Attack.CrouchLAimTree";

		public const string UPPERBODY_WALLL_ATTACK = "UpperBody.Attack.WallLShootTree";
		public const string UPPERBODY_WALLL_AIM = "UpperBody.Attack.WallLAimTree";

		public const string UPPERBODY_WALLR_ATTACK = "UpperBody.Attack.WallRShootTree";
		public const string UPPERBODY_WALLR_AIM = "UpperBody.Attack.WallRAimTree";

        public const string UPPERBODY_RELOAD = "UpperBody.Reload";

        public const string SECONDARY_SKILL = "Secondary.Skill";

        //  Upper start events
		public const string A_ATTACK_START = "A_Attack_Start";
		/// <summary>
		/// A_ATTACK_END and A_UPPERBODY_ATTACK_END hold the same string, so either one reaches the
		/// same A_Attack_End handler.
		/// </summary>
		public const string A_ATTACK_END = "A_Attack_End";

		public const string A_UPPERBODY_ATTACK_END = "A_Attack_End";

        public const string A_SECONDARY_SKILL_END = "A_Secondary_Skill_End";

		//	reload
		public const string A_RELOAD_END = "A_Reload_End";

		public const string A_AIM_END = "A_Aim_End";

		public const string A_ATTACKIN_END = "A_AttackIn_End";

	    public override Dictionary<int, string> InitStateHashData()
	    {
	        // Keys are hashes of the full layer-qualified names; two names that hash alike would
	        // make Add throw ArgumentException.
	        var dict = base.InitStateHashData();

			dict.Add(Animator.StringToHash(UPPERBODY_STAND_ATTACK), UPPERBODY_STAND_ATTACK);
			dict.Add(Animator.StringToHash(UPPERBODY_STAND_AIM), UPPERBODY_STAND_AIM);
			// Reload is hashed so that its end can be reported, but it has no start message.
			dict.Add(Animator.StringToHash(UPPERBODY_RELOAD), UPPERBODY_RELOAD);
			dict.Add(Animator.StringToHash(UPPERBODY_CROUCHR_ATTACK), UPPERBODY_CROUCHR_ATTACK);
			dict.Add(Animator.StringToHash(UPPERBODY_CROUCHR_AIM), UPPERBODY_CROUCHR_AIM);
			dict.Add(Animator.StringToHash(UPPERBODY_CROUCHL_ATTACK), UPPERBODY_CROUCHL_ATTACK);
			dict.Add(Animator.StringToHash(UPPERBODY_CROUCHL_AIM), UPPERBODY_CROUCHL_AIM);
			dict.Add(Animator.StringToHash(UPPERBODY_WALLL_ATTACK), UPPERBODY_WALLL_ATTACK);
			dict.Add(Animator.StringToHash(UPPERBODY_WALLL_AIM), UPPERBODY_WALLL_AIM);
			dict.Add(Animator.StringToHash(UPPERBODY_WALLR_ATTACK), UPPERBODY_WALLR_ATTACK);
			dict.Add(Animator.StringToHash(UPPERBODY_WALLR_AIM), UPPERBODY_WALLR_AIM);
			dict.Add(Animator.StringToHash(SECONDARY_SKILL), SECONDARY_SKILL);

            return dict;
	    }

		public override Dictionary<string, AnimatorStateMsg> InitStartMsgMap()
		{
            var dict = base.InitStartMsgMap();

			// Only the Stand shoot tree carries a Param array; the other four send A_ATTACK_START
			// with none.
			dict.Add(UPPERBODY_STAND_ATTACK, new AnimatorStateMsg() { Msg = A_ATTACK_START, Param = new string[] { "aa" } });
			dict.Add(UPPERBODY_CROUCHR_ATTACK, new AnimatorStateMsg() { Msg = A_ATTACK_START });
			dict.Add(UPPERBODY_CROUCHL_ATTACK, new AnimatorStateMsg() { Msg = A_ATTACK_START });
			dict.Add(UPPERBODY_WALLL_ATTACK, new AnimatorStateMsg() { Msg = A_ATTACK_START });
			dict.Add(UPPERBODY_WALLR_ATTACK, new AnimatorStateMsg() { Msg = A_ATTACK_START });

			return dict;
		}

	    public override Dictionary<string, AnimatorStateMsg> InitEndMsgMap()
	    {
            var dict = base.InitEndMsgMap();

			//	attack
			dict.Add(UPPERBODY_STAND_ATTACK, new AnimatorStateMsg() { Msg = A_ATTACK_END });
			dict.Add(UPPERBODY_CROUCHR_ATTACK, new AnimatorStateMsg() { Msg = A_ATTACK_END });
			dict.Add(UPPERBODY_CROUCHL_ATTACK, new AnimatorStateMsg() { Msg = A_ATTACK_END });
			dict.Add(UPPERBODY_WALLL_ATTACK, new AnimatorStateMsg() { Msg = A_ATTACK_END });
			dict.Add(UPPERBODY_WALLR_ATTACK, new AnimatorStateMsg() { Msg = A_ATTACK_END });
            dict.Add(SECONDARY_SKILL, new AnimatorStateMsg() { Msg = A_SECONDARY_SKILL_END });
			
			dict.Add(UPPERBODY_RELOAD, new AnimatorStateMsg() { Msg = A_RELOAD_END });
			// Each aim tree's end sends A_AIM_END, which closes the chain shoot, then aim, then
			// idle.
			dict.Add(UPPERBODY_STAND_AIM, new AnimatorStateMsg() { Msg = A_AIM_END });
			dict.Add(UPPERBODY_CROUCHL_AIM, new AnimatorStateMsg() { Msg = A_AIM_END });
			dict.Add(UPPERBODY_CROUCHR_AIM, new AnimatorStateMsg() { Msg = A_AIM_END });
			dict.Add(UPPERBODY_WALLL_AIM, new AnimatorStateMsg() { Msg = A_AIM_END });
			dict.Add(UPPERBODY_WALLR_AIM, new AnimatorStateMsg() { Msg = A_AIM_END });

			// Only the two wall AttackIn states report their end; the crouch AttackIn states have
			// no end message here, so they never trigger A_AttackIn_End.
			dict.Add(PRIMARY_WALLLEFT_ATTACKIN, new AnimatorStateMsg() { Msg = A_ATTACKIN_END });
			dict.Add(PRIMARY_WALLRIGHT_ATTACKIN, new AnimatorStateMsg() { Msg = A_ATTACKIN_END });

			return dict;
	    }

        public override Dictionary<string, string> InitAttackOutStateWay()
        {
            // Returns the base route table unchanged; it is the same dictionary the base stores,
            // so an edit here would change the routes GetProceedAttackOutState uses.
            var dict = base.InitAttackOutStateWay();
            
            return dict;
        }
    }
}
