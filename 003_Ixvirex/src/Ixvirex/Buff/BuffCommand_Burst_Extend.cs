/*
 * Applies up to three status flags to the owning player while the buff lasts. The first three
 * table parameters act as on/off switches, and End clears exactly the flags that Begin set. The
 * third switch also hides the owner's target effect through its character operator, and End shows
 * it again.
 */
using UnityEngine;
namespace Ixvirex.Buff
{
	public class BuffCommand_Burst_Extend : BuffCommand
	{
		protected int mParam1 { get; set;}
		protected int mParam2 { get; set;}
		protected int mParam3 { get; set;}
		/// <summary>
		/// Reads indexes 0 to 2, so the parameter array needs at least three entries.
		/// </summary>
		public BuffCommand_Burst_Extend( BuffEffectUnit _owner, int [] _param,int _cmd ): base( _owner, _param, _cmd )
		{
			mParam1 = _param[0];
			mParam2 = _param[1];
			mParam3 = _param[2];
		}

		public override void Begin()
		{
			// Returns without effect if the status singleton or the owning unit is missing.
			if( null == CharacterStatus.Instance || null == mOwner )
				return;

			//can penetrating shoot
			if( 0 != mParam1 )
			{
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Penetrating, true );
			}

			//can not be harmed
			if( 0 != mParam2 )
			{
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Invincible_Lv1, true );
			}

			//fake state, hide target effect
			if( 0 != mParam3 )
			{
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Fake, true );
				// The lookup can return null. In that case only the Fake flag changes and the
				// target effect keeps its current visibility.
				CharacterOperator oper = CharacterStatus.Instance.GetPlayerOperator( mOwner.Owner );
				if( null != oper )
				{
					oper.SetTargetEffectVisible( false );
				}
			}
		}

		public override void End()
		{
			if( null == CharacterStatus.Instance || null == mOwner )
				return;

			//can penetrating shoot
			if( 0 != mParam1 )
			{
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Penetrating, false );
			}

			//can not be harmed
			if( 0 != mParam2 )
			{
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Invincible_Lv1, false );
			}

			//fake state, show target effect again
			if( 0 != mParam3 )
			{
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.Fake, false );
				// Looks the operator up again rather than reusing one from Begin, so End works
				// even if the operator changed in between.
				CharacterOperator oper = CharacterStatus.Instance.GetPlayerOperator( mOwner.Owner );
				if( null != oper )
				{
					oper.SetTargetEffectVisible( true );
				}
			}
		}
	}
}
