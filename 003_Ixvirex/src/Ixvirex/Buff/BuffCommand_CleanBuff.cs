/*
 * Removes up to three buffs from the owning player, each by chance, when Begin runs. The
 * parameters come in pairs of a percentage chance and a buff ID. A pair acts only if the owner
 * currently holds that buff ID from this unit's sender and the roll succeeds. Nothing is undone at
 * End.
 */
namespace Ixvirex.Buff
{
	public class BuffCommand_CleanBuff : BuffCommand
	{
		protected float mParam1 { get; set;}
		protected string mParam2 { get; set;}
		protected float mParam3 { get; set;}
		protected string mParam4 { get; set;}
		protected float mParam5 { get; set;}
		protected string mParam6 { get; set;}
		/// <summary>
		/// Odd slots become chances and even slots become buff ID strings through int.ToString.
		/// That never yields an empty string, so the IsNullOrEmpty checks in Begin pass for every
		/// pair. A pair is skipped only by the contains check or the roll.
		/// </summary>
		public BuffCommand_CleanBuff( BuffEffectUnit _owner, int [] _param,int _cmd ): base( _owner, _param, _cmd )
		{
			mParam1 = _param[0];
			mParam2 = _param[1].ToString();
			mParam3 = _param[2];
			mParam4 = _param[3].ToString();
			mParam5 = _param[4];
			mParam6 = _param[5].ToString();
		}
		
		public override void Begin()
		{
			if( null == mOwner || null == BuffManager.Instance )
				return;
			
			// The list is fetched once, so all three checks see the buffs as they were before any
			// removal.
			CharacterStatus.BuffData[] buffs = BuffManager.Instance.GetPlayerBuffList( mOwner.Owner );
			if( null == buffs )
				return;
			
			// The roll runs only after the contains check passes. The chance is passed with 100 as
			// its scale, so a table value of 30 is read against 100.
			if( false == string.IsNullOrEmpty( mParam2 ) && IsContainBuff( buffs, mOwner.Sender, mParam2 )
			   && Tools._Probability.IsSuccess( mParam1, 100f) )
			{
				BuffManager.Instance.ClosePlayerEffect( mOwner.Owner, mOwner.Sender, mParam2 );
			}
			
			if( false == string.IsNullOrEmpty( mParam4 ) && IsContainBuff( buffs, mOwner.Sender, mParam4 )
			   && Tools._Probability.IsSuccess( mParam3, 100f) )
			{
				BuffManager.Instance.ClosePlayerEffect( mOwner.Owner, mOwner.Sender, mParam4 );
			}
			
			if( false == string.IsNullOrEmpty( mParam6 ) && IsContainBuff( buffs, mOwner.Sender, mParam6 )
			   && Tools._Probability.IsSuccess( mParam5, 100f) )
			{
				BuffManager.Instance.ClosePlayerEffect( mOwner.Owner, mOwner.Sender, mParam6 );
			}
		}

		/// <summary>
		/// if contain such buff with special sender
		/// </summary>
		/// <returns><c>true</c>, if the buff is contained, <c>false</c> otherwise.</returns>
		/// <param name="_buffs">buff array to search</param>
		/// <param name="senderID">sender player id</param>
		/// <param name="_buffID">target buff id</param>
		private bool IsContainBuff( CharacterStatus.BuffData[] _buffs, int senderID, string _buffID )
		{
			// A null array means no match.
			if( null == _buffs )
				return false;
			
			bool result = false;
			for( int i = 0; i < _buffs.Length; i++ )
			{
				if( string.Equals( _buffs[i].BuffID, _buffID ) )
				{
					// Compares sender IDs by their decimal text, which matches exactly when the
					// two integers are equal.
					if( string.Equals( _buffs[i].SenderID.ToString(), senderID.ToString() ) )
					{
						result = true;
						break;
					}
				}
			}
			return result;
		}
	}
}
