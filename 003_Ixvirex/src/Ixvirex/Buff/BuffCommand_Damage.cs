/*
 * Deals a fixed amount of damage to the owning player or monster each time Exec runs, and Begin
 * delivers the first hit. The amount is set once at construction from the sender's weapon 0
 * damage, scaled by the first two parameters read as percentages. Only the client that maintains
 * the owner acts, unless the owner is AI or a monster.
 */
using UnityEngine;
namespace Ixvirex.Buff
{
	public class BuffCommand_Damage : BuffCommand
	{
		/// <summary>
		/// Stays 0 when the sender is nobody or has no weapon data, and Exec then does nothing.
		/// </summary>
		private int mDamagePerTimes = 0;
		private float mWeaponDamage;
		public BuffCommand_Damage(  BuffEffectUnit _owner, int [] _param , int _cmd)
			: base( _owner, _param, _cmd )
		{
			if( false == RidManager.IsNoOne( _owner.Sender ) )
			{
				IWeapon weapon = AttackManager.Instance.GetPlayerWeapon( _owner.Sender, 0 );
				if( null != weapon && null != weapon.WData )
				{
					mWeaponDamage = weapon.WData.Damage;
					// Example: weapon damage 40 with params 50 and 25 gives 0.5 + 0.25 = 0.75, and
					// RoundToInt(30) = 30. Because of Abs, negative table values count as
					// positive.
					float damageMultiple = Mathf.Abs( _param[0] / 100f );
					float healthMultiple = Mathf.Abs( _param[1] / 100f );
					mDamagePerTimes = Mathf.RoundToInt( mWeaponDamage * (damageMultiple + healthMultiple) );
				}
			}
		}
		
		public override void Begin()
		{
			Exec ();
		}
		
		public override void End()
		{
			base.End ();
		}
		
		public override void Exec()
		{
			if( null == CharacterStatus.Instance || null == mOwner || 0 == mDamagePerTimes )
				return;

			bool isAI = GameLogic.IsAI( mOwner.Owner );
			bool isMonster = GameLogic.IsMonster( mOwner.Owner );
			// && binds tighter than ||. The command exits if the game is not inited, or if the
			// owner is not maintained here and is neither AI nor a monster.
			if( false == GameLogic.Inited
				|| false == GameLogic.IsMaintainByMine( mOwner.Owner ) && false == isAI && false == isMonster )
				return;
			
			// The amount is passed as a negative value on both paths.
			if( isMonster )
				TutorialMonsterCore.DebuffDamage( mOwner.Sender, mOwner.Owner, -mDamagePerTimes );
			else
				CharacterStatus.Instance.DamagePlayer( mOwner.Owner, mOwner.Sender, -mDamagePerTimes,emHitType.Buff, false);
		}
	}
}
