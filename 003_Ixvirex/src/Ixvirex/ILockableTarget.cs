/*
 * Declares what a lock-on target reports: its type, liveness, id, team and object transforms.
 */
using UnityEngine;

namespace Ixvirex{
	public interface ILockableTarget
	{
		LockTargetType GetTargetType();
		bool IsTargetAlive();
		int TargetID();
		GameObject TargetGameObj();
		Transform TargetBody();
		Transform TargetHead();
		int GetTeam();
	}
}
