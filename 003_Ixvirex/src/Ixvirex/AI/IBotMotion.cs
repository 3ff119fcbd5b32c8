/*
 * Declares setters for a bot's pose, action, attack type and pose direction, and registers a
 * string callback and a ready-to-attack bool callback.
 */
using UnityEngine;
using Ixvirex.Role;

namespace Ixvirex.AI{
	public interface IBotMotion{
		RolePose CurrentPose { get; }
		void SetPose( RolePose _pose );
		void SetAction( ActionState _action );
		void SetAttackType( AttackType _type );
		void SetPoseDirection( Vector3 _dir );
		void SetActionCallback( System.Action<string> _callback );
		void SetReadyToAttackCallback( System.Action<bool> _callback);
	}
}
