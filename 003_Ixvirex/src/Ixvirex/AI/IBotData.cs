/*
 * Declares what a bot exposes: ids and team, HP and SP with their maxima, movement and collider
 * components, body transforms, lock-target and status objects, and a respawn call.
 */
using Ixvirex.Role;
using UnityEngine;

namespace Ixvirex.AI{
	public interface IBotData{
		int RID { get; }
		int Team { get; }
		bool IsCharacterAI { get; }
		bool IsAlive { get; }
		float HP { get; }
		float SP { get; }
		float MaxHP { get; }
		float MaxSP { get; }
		float MagSpeed{ get; }
		RoleMove MoveControl { get; }
		CapsuleCollider Collider { get; }
		GameObject Root { get; }
		Transform Body { get; }
		Transform Head { get; }
		Transform ShotPoint { get; }
		float AvatarHeight { get; }
        ILockableTarget LockableTarget { get; }
	    IUnitStatus BotStatus { get; }
		void Respawn();
	}
}
