/*
 * Blocks actions of the owning player through prohibit flags. Param 1 is a master switch that sets
 * the shoot, skill, item and dodge flags. Params 2 to 6 set shoot, skill, item, dodge and move one
 * by one. When params 2 to 6 are all nonzero, the owner's network frame gets CancelSkill in Begin
 * and CancelSkillEnd in End. End mirrors Begin flag for flag.
 */
using Ixvirex.Role;
namespace Ixvirex.Buff
{
	public class BuffCommand_Prohibit : BuffCommand
	{
		protected int mParam1 { get; set;}
		protected int mParam2 { get; set;}
		protected int mParam3 { get; set;}
		protected int mParam4 { get; set;}
		protected int mParam5 { get; set;}
		protected int mParam6 { get; set;}
		/// <summary>
		/// Reads indexes 0 to 5, so the array needs at least six entries.
		/// </summary>
		public BuffCommand_Prohibit(BuffEffectUnit _owner, int [] _param,int _cmd )	: base( _owner, _param, _cmd )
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
			if( null == CharacterStatus.Instance || null == mOwner )
				return;
			
			// The master switch does not cover move and does not count toward the skill-cancel
			// condition.
			if( 0 != mParam1 )
			{
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitShoot, true ); 
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitSkill, true ); 
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitItem, true ); 
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitDodge, true ); 
			}
			
			// If both param 1 and param 2 are set, ProhibitShoot is applied twice. End also clears
			// it twice, so the overlap is symmetric.
			if( 0 != mParam2 )
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitShoot, true ); 
			
			if( 0 != mParam3 )
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitSkill, true ); 

			if( 0 != mParam4 )
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitItem, true ); 

			if( 0 != mParam5 )
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitDodge, true ); 

			if( 0 != mParam6 )
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitMove, true ); 
			
			// Example: params 0,1,1,1,1,1 send CancelSkill. Params 1,0,0,0,0,1 block the same five
			// actions but send nothing, because only params 2 to 6 count.
			if( 0 != mParam2 && 0 != mParam3 && 0 != mParam4 && 0 != mParam5 && 0 != mParam6 )
				CharacterStatus.Instance.GetNetworkFrame(mOwner.Owner).SetActionState( ActionState.CancelSkill );
		}
		
		public override void End()
		{
			if( null == CharacterStatus.Instance || null == mOwner )
				return;
			
			if( 0 != mParam1 )
			{
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitShoot, false ); 
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitSkill, false ); 
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitItem, false ); 
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitDodge, false ); 
			}
			
			if( 0 != mParam2 )
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitShoot, false ); 
			
			if( 0 != mParam3 )
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitSkill, false ); 
			
			if( 0 != mParam4 )
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitItem, false ); 
			
			if( 0 != mParam5 )
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitDodge, false ); 
			
			if( 0 != mParam6 )
				CharacterStatus.Instance.ApplyPlayerBuff( mOwner.Owner, BuffStatus.ProhibitMove, false ); 
			
			// Uses the same condition as Begin on unchanged params, so CancelSkillEnd follows only
			// a CancelSkill.
			if( 0 != mParam2 && 0 != mParam3 && 0 != mParam4 && 0 != mParam5 && 0 != mParam6 )
				CharacterStatus.Instance.GetNetworkFrame(mOwner.Owner).SetActionState( ActionState.CancelSkillEnd );
		}
	}
}
