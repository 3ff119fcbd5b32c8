/*
 * Heals the owning player once, in Begin, or passes the positive amount to the monster damage call
 * when the owner is a monster. The amount scales the sender's weapon 0 damage by two percentage
 * parameters. In single mode the second parameter is also multiplied by the number of players near
 * the sender.
 */
using UnityEngine;
namespace Ixvirex.Buff
{
	public class BuffCommand_Heal : BuffCommand
	{
		/// <summary>
		/// Stays 0 when the sender is nobody or has no weapon data, which makes every heal 0.
		/// </summary>
		private float mWeaponDamage;
		public BuffCommand_Heal( BuffEffectUnit _owner, int [] _param, int _cmd ) : base( _owner, _param, _cmd )
		{
			if( false == RidManager.IsNoOne( _owner.Sender ) )
			{
				IWeapon weapon = AttackManager.Instance.GetPlayerWeapon( _owner.Sender, 0 );
				if( null != weapon && null != weapon.WData )
				{
					mWeaponDamage = weapon.WData.Damage;
				}
			}
		}
		
		public override void Begin()
		{
			Heal();
		}
		
		public override void End()
		{
			base.End ();
		}
		
		private int CalculateHealValue()
		{
			float bloodMultiple = Mathf.Abs( mParams[0] / 100f );
			float supportMultiple = Mathf.Abs( mParams[1] / 100f );
			if( GameLogic.IsSingleMode )
			{
				// Example: weapon damage 40, params 50 and 10, and 3 players counted within radius
				// 5 give 0.5 + 0.1 × 3 = 0.8, so the heal is 32.
				supportMultiple = supportMultiple * CharacterStatus.Instance.GetArroundPlayerCount( mOwner.Sender, global::LayerManager.PlayerLayerValue, 5f );
			}
			int blood = Mathf.RoundToInt(mWeaponDamage * (bloodMultiple + supportMultiple));
			return blood;
		}
		
		private void Heal()
		{
			if( false == CharacterStatus.IsExists || null == mOwner )
				return;
			
			bool isAI = GameLogic.IsAI( mOwner.Owner );
			bool isMonster = GameLogic.IsMonster( mOwner.Owner );
			// Same gate as damage: not inited, or not maintained here and neither AI nor a
			// monster, means no heal.
			if( false == GameLogic.Inited
				|| false == GameLogic.IsMaintainByMine( mOwner.Owner ) && false == isAI && false == isMonster )
				return;
			
			int healValue = CalculateHealValue();
			if( isMonster )
				TutorialMonsterCore.DebuffDamage( mOwner.Sender, mOwner.Owner, healValue );
			else
				CharacterStatus.Instance.HealPlayer( mOwner.Owner, mOwner.Sender, healValue );
		}
	}
}
