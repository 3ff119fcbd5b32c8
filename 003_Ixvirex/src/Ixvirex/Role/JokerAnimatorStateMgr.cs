/*
 * Extends the inherited animator tables with the two upper-body attack trees and their idle trees.
 * The hash table lets a state hash reported by the Animator be turned back into its name. The
 * start and end tables attach the message strings that JokerAnimatorCtrl registers handlers for,
 * so each string here must match a key in its GetMsgRegistDict exactly.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex.Role
{
	/// <summary>
	/// 利用回圈動畫控制角色
	/// </summary>
	public class JokerAnimatorStateMgr : AtkInOutAnimatorStateMgr
	{
		/// <summary>
		/// These are hashed with Animator.StringToHash, so each must spell the state's full path
		/// exactly as the Animator controller names it, or lookups by hash find nothing.
		/// </summary>
		public const string UPPERBODY_ATTACK_A = "UpperBody.Attack.A_Tree";
		public const string UPPERBODY_ATTACK_A_IDLE = "UpperBody.Attack.A_Idle_Tree";
		public const string UPPERBODY_ATTACK_B = "UpperBody.Attack.B_Tree";
		public const string UPPERBODY_ATTACK_B_IDLE = "UpperBody.Attack.B_Idle_Tree";

		public const string A_THROWIN = "A_ThrowIn";
		public const string A_UPPERBODY_ATTACKA_START = "A_Attack_A_Start";
		public const string A_UPPERBODY_ATTACKB_START = "A_Attack_B_Start";
		public const string A_THROWOUT_START = "A_CrouchRight_ThrowOut_Start";
		public const string A_UPPERBODY_ATTACKA_END = "A_Attack_A_End";
		public const string A_UPPERBODY_ATTACKB_END = "A_Attack_B_End";
		public const string A_UPPERBODY_ATTACK_IDLE_END = "A_UpperBody.Attack_Idle_End";
		public const string A_THROWOUT_END = "A_WallRight_ThrowOut_Out";


		public override Dictionary<int, string> InitStateHashData()
		{
			// Dictionary.Add throws on a key already present, so none of these hashes may already
			// be in the base table.
			Dictionary<int, string> temp = base.InitStateHashData();
			temp.Add(Animator.StringToHash(UPPERBODY_ATTACK_A), UPPERBODY_ATTACK_A);
			temp.Add(Animator.StringToHash(UPPERBODY_ATTACK_B), UPPERBODY_ATTACK_B);
			temp.Add(Animator.StringToHash(UPPERBODY_ATTACK_A_IDLE), UPPERBODY_ATTACK_A_IDLE);
			temp.Add(Animator.StringToHash(UPPERBODY_ATTACK_B_IDLE), UPPERBODY_ATTACK_B_IDLE);
			return temp;
		}

		public override Dictionary<string, AnimatorStateMsg> InitStartMsgMap()
		{
			Dictionary<string, AnimatorStateMsg> temp = base.InitStartMsgMap();
			temp.Add(UPPERBODY_ATTACK_A, new AnimatorStateMsg { Msg = A_UPPERBODY_ATTACKA_START });
			temp.Add(UPPERBODY_ATTACK_B, new AnimatorStateMsg { Msg = A_UPPERBODY_ATTACKB_START });
			// Both crouch throw-out states send one shared start message, which the controller
			// resolves by its current pose.
			temp.Add(PRIMARY_CROUCHRIGHT_THROWOUT, new AnimatorStateMsg { Msg = A_THROWOUT_START });
			temp.Add(PRIMARY_CROUCHLEFT_THROWOUT, new AnimatorStateMsg { Msg = A_THROWOUT_START });
			return temp;
		}
		public override Dictionary<string, AnimatorStateMsg> InitEndMsgMap()
		{
			Dictionary<string, AnimatorStateMsg> temp = base.InitEndMsgMap();
			// Both wall throw-out states likewise share one end message, as do the two idle trees
			// further down.
			temp.Add(PRIMARY_WALLRIGHT_THROWOUT, new AnimatorStateMsg { Msg = A_THROWOUT_END });
			temp.Add(PRIMARY_WALLLEFT_THROWOUT, new AnimatorStateMsg { Msg = A_THROWOUT_END });
			temp.Add(UPPERBODY_ATTACK_A, new AnimatorStateMsg { Msg = A_UPPERBODY_ATTACKA_END });
			temp.Add(UPPERBODY_ATTACK_B, new AnimatorStateMsg { Msg = A_UPPERBODY_ATTACKB_END });
			temp.Add(UPPERBODY_ATTACK_A_IDLE, new AnimatorStateMsg { Msg = A_UPPERBODY_ATTACK_IDLE_END });
			temp.Add(UPPERBODY_ATTACK_B_IDLE, new AnimatorStateMsg { Msg = A_UPPERBODY_ATTACK_IDLE_END });
			return temp;
		}
	}
}
