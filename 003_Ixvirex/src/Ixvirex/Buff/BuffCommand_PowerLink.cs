/*
 * Links the owner to the sender. Each Exec measures the distance between their head points and
 * breaks the link, zeroing the duration, once it exceeds a limit. When End runs and the link never
 * broke, the sender's follow-up buff is given to the owner. Begin must run before Exec, because it
 * fetches both operators and reads the limit.
 */
using UnityEngine;
namespace Ixvirex.Buff
{
	public class BuffCommand_PowerLink : BuffCommand
	{
		private CharacterOperator mSenderOp;
		private CharacterOperator mOwnerOp;
		private float mLinkDistance;
		private string mFinalBuff = string.Empty;
		private float mFinalBuffTime;
		private bool mIsBroken = false;
		public BuffCommand_PowerLink( BuffEffectUnit _owner, int [] _param, int _cmd ): base( _owner, _param, _cmd )
		{
			
		}
		
		public override void Begin()
		{
			if( false == CharacterStatus.IsExists )
				return;
			
			mSenderOp = CharacterStatus.Instance.GetPlayerOperator( mOwner.Sender );
			mOwnerOp = CharacterStatus.Instance.GetPlayerOperator( mOwner.Owner );
			
			// With 0, mLinkDistance stays 0 and Exec never checks distance.
			if( 0 != mParams[0] )
			{
				//mParams[0] = link distance
				mLinkDistance = mParams[0];
			}
			
			// With 0, mFinalBuff stays empty, yet End still passes it to SetPlayerBuff.
			if( 0 != mParams[1] )
			{
				//mParams[1] = buff to add when the link ends without breaking
				mFinalBuff = mParams[1].ToString();
			}
			
			if( 0 != mParams[2] )
			{
				//mParams[2] = buff time .( should be table format 00.00.00 )
				mFinalBuffTime = Tools.TableTimeToSecend( mParams[2] );
			}
			
			// Reset on every Begin so a reused command starts unbroken.
			mIsBroken = false;
		}

		public override void Exec()
		{
			if( mLinkDistance > 0 )
			{
				Vector3 unitPos = mOwnerOp.RoleHeadPt.position;
				Vector3 senderPos = mSenderOp.RoleHeadPt.position;
				float distance = Vector3.Distance(unitPos, senderPos);
				// Example: limit 8 and distance 9.5 break the link, so End gives no follow-up
				// buff.
				if( distance > mLinkDistance )
				{
					mIsBroken = true;
					mOwner.Duration = 0 ;
				}
			}
		}
		
		public override void End()
		{
			base.End();
			// Base End runs first, then the follow-up buff is granted only on an unbroken link.
			if( false == mIsBroken )
				BuffManager.Instance.SetPlayerBuff( mOwner.Owner, mOwner.Sender,
			                       mFinalBuff , mFinalBuffTime );
		}
		
	}

}
