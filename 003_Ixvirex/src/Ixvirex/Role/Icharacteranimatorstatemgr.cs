/*
 * Extends IAnimatorStateMgr with lookups that map a current state name to the proceed-attack in
 * and out state names.
 */
using UnityEngine;

namespace Ixvirex.Role
{
	public interface ICharacterAnimatorStateMgr : IAnimatorStateMgr
	{
		string GetProceedAttackInState( string _currState );
		string GetProceedAttackOutState( string _currState );
	}
}
