/*
 * Declares upper-body attack tree names and start and end message names on top of the throwable
 * state manager. Each Init override returns the base result unchanged, so none of these constants
 * are added to the hash or message maps here. The character's states and messages are therefore
 * exactly those the base class defines.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex.Role
{
	public class BangAnimatorStateMgr : ThrowableAnimatorStateMgr
	{
		public const string UPPERBODY_ATTACK_A = "UpperBody.Attack.A_Tree";

		public const string UPPERBODY_ATTACK_B = "UpperBody.Attack.B_Tree";

		//	攻擊A
		public const string A_UPPERBODY_ATTACKA = "A_UpperAttackA";
		public const string A_UPPERBODY_ATTACKA_START = "A_Attack_A_Start";
		public const string A_UPPERBODY_ATTACKB_START = "A_Attack_B_Start";
		public const string A_UPPERBODY_ATTACKA_END = "A_Attack_A_End";
		public const string A_UPPERBODY_ATTACKB_END = "A_Attack_B_End";
		

	    public override Dictionary<int, string> InitStateHashData()
	    {
			return base.InitStateHashData();
		}

	    public override Dictionary<string, AnimatorStateMsg> InitEndMsgMap()
	    {
		    return base.InitEndMsgMap();
		}

	    public override Dictionary<string, AnimatorStateMsg> InitStartMsgMap()
	    {
		    return base.InitStartMsgMap();
	    }
	}
}
