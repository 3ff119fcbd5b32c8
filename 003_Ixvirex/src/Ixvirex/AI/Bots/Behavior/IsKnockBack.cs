/*
 * A behavior-tree condition that reports knockbacks aimed at this bot. OnAwake subscribes a
 * handler to the static AttackManager.Event_PlayerKnockBack, and OnBehaviorComplete removes it.
 * The handler ignores events for other player ids. It stores the crowd-control type, direction and
 * force in shared variables, then sets a flag. OnUpdate returns Success once per stored event,
 * clearing the flag, and Failure otherwise.
 */
namespace Ixvirex.AI.Bots.Behavior {
	using UnityEngine;

	using BehaviorDesigner.Runtime;
	using BehaviorDesigner.Runtime.Tasks;

	[TaskCategory( "單人Bot對戰" )]
	[TaskDescription( "受到擊退效果" )]
	public class IsKnockBack : Conditional {
		public SharedInt RID;
		public SharedCrowdControlType CrowdControl;
		public SharedVector3 KnockBackDirection;
		public SharedFloat KnockBackForce;

		/// <summary>
		/// Set by the event handler and cleared by OnUpdate. Several knockbacks between two updates
		/// still give a single Success, and the shared variables hold the values from the last one.
		/// </summary>
		private bool mIsTrigger;

		public override void OnAwake()
		{
			AttackManager.Event_PlayerKnockBack += Event_PlayerKnockBack;
		}

		public override void OnBehaviorComplete()
		{
			AttackManager.Event_PlayerKnockBack -= Event_PlayerKnockBack;
		}

		public override TaskStatus OnUpdate()
		{
			if (mIsTrigger) {
				mIsTrigger = false;
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}

		private void Event_PlayerKnockBack(int _playerID, Vector3 _direction, float _force)
		{
			if (RID.Value != _playerID) {
				return;
			}
			CrowdControl.SetValue( CrowdControlType.KnockBack );
			KnockBackDirection.SetValue( _direction );
			KnockBackForce.SetValue( _force );

			mIsTrigger = true;
		}
	}
}
