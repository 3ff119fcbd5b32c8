/*
 * Turns up to six integer switches from the buff table into status flags on the owning player.
 * Each nonzero switch sets its flag in Begin and clears it in End. The stealth switch also listens
 * for shots, so the owner's first shot ends stealth early. The sixth switch grants Invincible_Lv3,
 * then clears this command's other flags and dispels the owner's buffs while keeping the unit's
 * duration. Begin and End must come in pairs, because End is where the shoot handler is removed.
 */
using UnityEngine;
namespace Ixvirex.Buff
{
	public class BuffCommand_Burst : BuffCommand
	{
		protected int mParam1 { get; set;}
		protected int mParam2 { get; set;}
		protected int mParam3 { get; set;}
		protected int mParam4 { get; set;}
		protected int mParam5 { get; set;}
		protected int mParam6 { get; set;}
		/// <summary>
		/// Reads indexes 0 to 5, so the parameter array needs at least six entries.
		/// </summary>
		public BuffCommand_Burst( BuffEffectUnit _owner, int [] _param,int _cmd ): base( _owner, _param, _cmd )
		{
			mParam1 = _param[0];
			mParam2 = _param[1];
			mParam3 = _param[2];
			mParam4 = _param[3];
			mParam5 = _param[4];
			mParam6 = _param[5];
		}
		
		public override void Begin()
		{
			// If the status singleton is gone or there is no owning unit, nothing is applied.
			if( false == CharacterStatus.IsExists || null == mOwner )
				return;
			
			if( 0 != mParam1 )
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.UnlimitSP, true );	
		
			if( 0 != mParam2 )
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.UnlimitAmmo, true );
		
			if( 0 != mParam3 )
			{
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner , BuffStatus.Stealth, true );
				// The handler is attached to a static event, and only End removes it.
				AttackManager.Event_SomebodyShoot += OnRoleShoot;
			}
		
			if( 0 != mParam4 )
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Radar, true );

			if( 0 != mParam5 )
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.QuickAim, true );

			if( 0 != mParam6 )
			{
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Invincible_Lv3, true );

				//don't clear force timer when dispel buff
				float tmpDuration = mOwner.Duration;
				// OnDispelBuff runs first. It clears flags 1 to 5 and zeroes their switches, so
				// End will skip them later. Invincible_Lv3 stays set because mParam6 is left
				// alone.
				OnDispelBuff();
				BuffManager.Instance.DispelBuff( mOwner.Owner );
				// Writes back the duration read before the dispel, so anything the dispel did to
				// this unit's duration is undone.
				mOwner.Duration = tmpDuration;
			}
		}
		
		public override void End()
		{
			if( false == CharacterStatus.IsExists || null == mOwner )
				return;
			
			if( 0 != mParam1 )
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.UnlimitSP, false );	

			if( 0 != mParam2 )
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.UnlimitAmmo, false );

			if( 0 != mParam3 )
			{
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner , BuffStatus.Stealth, false);
			}

			if( 0 != mParam4 )
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Radar, false );
			
			if( 0 != mParam5 )
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.QuickAim, false );
			if( 0 != mParam6 )
			{
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Invincible_Lv3, false );
			}

			// Runs whatever the switches are. Removing a handler that was never added is a no-op
			// for C# events.
			AttackManager.Event_SomebodyShoot -= OnRoleShoot;
		}
		
		public override void Exec (){ }

		private void OnRoleShoot(int _shooter)
		{
			// Shots from other players are ignored.
			if( mOwner.Owner != _shooter )
				return;
			
			//when shooting, cancel stealth
			if( 0 != mParam3 )
			{
				// Zeroing the switch makes the handler act once only. Later shots do nothing, and
				// End does not clear Stealth again.
				mParam3 = 0;
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner , BuffStatus.Stealth, false);
			}
		}

		/// <summary>
		/// Clears the flags for switches 1 to 5 and zeroes those switches, so a later End skips
		/// them. The sixth switch and its flag are left untouched.
		/// </summary>
		private void OnDispelBuff()
		{
			if( false == CharacterStatus.IsExists || null == mOwner )
				return;
			
			if( 0 != mParam1 )
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.UnlimitSP, false );	

			if( 0 != mParam2 )
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.UnlimitAmmo, false );

			if( 0 != mParam3 )
			{
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Stealth, false );
			}

			if( 0 != mParam4 )
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Radar, false );
			
			if( 0 != mParam5 )
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.QuickAim, false );

			mParam5 = mParam4 = mParam3 = mParam2 = mParam1 = 0;
		}
	}
}
