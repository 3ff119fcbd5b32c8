/*
 * Adds the throw states shared by throwing characters to a base animator state manager. These are
 * throw-in, throw-idle and throw-out states on the Primary layer for each wall and crouch side,
 * plus upper-body throw states and one Secondary throw. Every name is registered in the hash
 * table, and the five upper-body throws get end messages. Two lookup tables, built in Awake after
 * base.Awake, give the next state in a throw: a pose idle maps to its throw-in, and a throw-in
 * maps to its throw-out. Derived managers extend the tables through the overrides and can replace
 * the lookups by overriding the two Init methods.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex.Role
{
	public abstract class ThrowableAnimatorStateMgr : BaseCharacterAnimatorStateMgr,IThrowableAnimatorStateMgr
	{
		/// <summary>
		/// No Primary throw states are declared for standing; the stand pose has only
		/// UpperBody.Throw.Stand.
		/// </summary>
		public const string PRIMARY_WALLRIGHT_THROWIN="Primary.WallRight.ThrowIn"; 
		public const string PRIMARY_WALLRIGHT_THROWIDLE="Primary.WallRight.ThrowIdle"; 
		public const string PRIMARY_WALLRIGHT_THROWOUT="Primary.WallRight.ThrowOut"; 

		public const string PRIMARY_WALLLEFT_THROWIN="Primary.WallLeft.ThrowIn"; 
		public const string PRIMARY_WALLLEFT_THROWIDLE="Primary.WallLeft.ThrowIdle"; 
		public const string PRIMARY_WALLLEFT_THROWOUT="Primary.WallLeft.ThrowOut"; 

		public const string PRIMARY_CROUCHRIGHT_THROWIN="Primary.CrouchRight.ThrowIn"; 
		public const string PRIMARY_CROUCHRIGHT_THROWIDLE="Primary.CrouchRight.ThrowIdle"; 
		public const string PRIMARY_CROUCHRIGHT_THROWOUT="Primary.CrouchRight.ThrowOut";

		public const string PRIMARY_CROUCHLEFT_THROWIN="Primary.CrouchLeft.ThrowIn"; 
		public const string PRIMARY_CROUCHLEFT_THROWIDLE="Primary.CrouchLeft.ThrowIdle"; 
		public const string PRIMARY_CROUCHLEFT_THROWOUT="Primary.CrouchLeft.ThrowOut";

		public const string UPPERBODY_THROW_STAND="UpperBody.Throw.Stand"; 
		public const string UPPERBODY_THROW_CROUCHRIGHT="UpperBody.Throw.CrouchRight"; 
		public const string UPPERBODY_THROW_CROUCHLEFT="UpperBody.Throw.CrouchLeft"; 
		public const string UPPERBODY_THROW_WALLRIGHT="UpperBody.Throw.WallRight"; 
		public const string UPPERBODY_THROW_WALLLEFT="UpperBody.Throw.WallLeft";
		public const string SECONDARY_THROW = "Secondary.Throw";

		/// <summary>
		/// End message names for the upper-body throws; the Primary and Secondary throw states get
		/// none in this class.
		/// </summary>
		public const string A_UPPERBODY_THROW_STAND_END="A_Throw_Stand_End"; 
		public const string A_UPPERBODY_THROW_CROUCHLEFT_END="A_Throw_CrouchLeft_End"; 
		public const string A_UPPERBODY_THROW_CROUCHRIGHT_END="A_Throw_CrouchRight_End"; 
		public const string A_UPPERBODY_THROW_WALLLEFT_END="A_Throw_WallLeft_End"; 
		public const string A_UPPERBODY_THROW_WALLRIGHT_END="A_Throw_WallRight_End";

		private Dictionary<string, string> throwInStateWay;
		private Dictionary<string, string> throwOutStateWay;

		protected ThrowableAnimatorStateMgr():base(){}

		protected override void Awake(){
			base.Awake();
			// The lookup tables exist only after base.Awake has run, so GetProceed calls made
			// before Awake find no table and return string.Empty.
			InitThrowInStateWay();
			InitThrowOutStateWay();
		}
		public override Dictionary<int, string> InitStateHashData()
		{
			Dictionary<int, string> temp = base.InitStateHashData();
			// Each Add throws on a duplicate key, so these hashes must not already be in the base
			// table or be added again by a subclass.
			temp.Add(Animator.StringToHash(PRIMARY_WALLRIGHT_THROWIN), PRIMARY_WALLRIGHT_THROWIN);
			temp.Add(Animator.StringToHash(PRIMARY_WALLRIGHT_THROWIDLE), PRIMARY_WALLRIGHT_THROWIDLE);
			temp.Add(Animator.StringToHash(PRIMARY_WALLRIGHT_THROWOUT), PRIMARY_WALLRIGHT_THROWOUT);
			temp.Add(Animator.StringToHash(PRIMARY_WALLLEFT_THROWIN), PRIMARY_WALLLEFT_THROWIN);
			temp.Add(Animator.StringToHash(PRIMARY_WALLLEFT_THROWIDLE), PRIMARY_WALLLEFT_THROWIDLE);
			temp.Add(Animator.StringToHash(PRIMARY_WALLLEFT_THROWOUT), PRIMARY_WALLLEFT_THROWOUT);
			temp.Add(Animator.StringToHash(PRIMARY_CROUCHRIGHT_THROWIN), PRIMARY_CROUCHRIGHT_THROWIN);
			temp.Add(Animator.StringToHash(PRIMARY_CROUCHRIGHT_THROWIDLE), PRIMARY_CROUCHRIGHT_THROWIDLE);
			temp.Add(Animator.StringToHash(PRIMARY_CROUCHRIGHT_THROWOUT), PRIMARY_CROUCHRIGHT_THROWOUT);
			temp.Add(Animator.StringToHash(PRIMARY_CROUCHLEFT_THROWIN), PRIMARY_CROUCHLEFT_THROWIN);
			temp.Add(Animator.StringToHash(PRIMARY_CROUCHLEFT_THROWIDLE), PRIMARY_CROUCHLEFT_THROWIDLE);
			temp.Add(Animator.StringToHash(PRIMARY_CROUCHLEFT_THROWOUT), PRIMARY_CROUCHLEFT_THROWOUT);

			//upperbody
			temp.Add(Animator.StringToHash(UPPERBODY_THROW_STAND), UPPERBODY_THROW_STAND);
			temp.Add(Animator.StringToHash(UPPERBODY_THROW_CROUCHRIGHT), UPPERBODY_THROW_CROUCHRIGHT);
			temp.Add(Animator.StringToHash(UPPERBODY_THROW_CROUCHLEFT), UPPERBODY_THROW_CROUCHLEFT);
			temp.Add(Animator.StringToHash(UPPERBODY_THROW_WALLRIGHT), UPPERBODY_THROW_WALLRIGHT);
			temp.Add(Animator.StringToHash(UPPERBODY_THROW_WALLLEFT), UPPERBODY_THROW_WALLLEFT);
			// The Secondary throw is hashed so its name resolves, but it has no start or end
			// message here.
			temp.Add(Animator.StringToHash(SECONDARY_THROW), SECONDARY_THROW);
			return temp;
		}

		public override Dictionary<string, AnimatorStateMsg> InitEndMsgMap()
		{
			Dictionary<string, AnimatorStateMsg> temp = base.InitEndMsgMap();
			// Stand and each wall and crouch side get their own end message; JokerAnimatorCtrl
			// itself adds a handler only for the stand one.
			temp.Add(UPPERBODY_THROW_STAND, new AnimatorStateMsg { Msg = A_UPPERBODY_THROW_STAND_END });
			temp.Add(UPPERBODY_THROW_WALLRIGHT, new AnimatorStateMsg { Msg = A_UPPERBODY_THROW_WALLRIGHT_END });
			temp.Add(UPPERBODY_THROW_WALLLEFT, new AnimatorStateMsg { Msg = A_UPPERBODY_THROW_WALLLEFT_END });
			temp.Add(UPPERBODY_THROW_CROUCHRIGHT, new AnimatorStateMsg { Msg = A_UPPERBODY_THROW_CROUCHRIGHT_END });
			temp.Add(UPPERBODY_THROW_CROUCHLEFT, new AnimatorStateMsg { Msg = A_UPPERBODY_THROW_CROUCHLEFT_END });
			return temp;
		}

		/// <summary>
		/// An override that skips the base call leaves throwInStateWay null, and every throw-in
		/// lookup then returns string.Empty.
		/// </summary>
		public virtual void InitThrowInStateWay()
		{
			throwInStateWay = new Dictionary<string, string>()
			{
				{PRIMARY_WALLRIGHT_IDLE,PRIMARY_WALLRIGHT_THROWIN},
				{PRIMARY_WALLLEFT_IDLE,PRIMARY_WALLLEFT_THROWIN},
				{PRIMARY_CROUCHRIGHT_IDLE,PRIMARY_CROUCHRIGHT_THROWIN},
				{PRIMARY_CROUCHLEFT_IDLE,PRIMARY_CROUCHLEFT_THROWIN}
			};
		}

		public virtual void InitThrowOutStateWay()
		{
			throwOutStateWay = new Dictionary<string, string>()
			{
				{PRIMARY_WALLRIGHT_THROWIN,PRIMARY_WALLRIGHT_THROWOUT},
				{PRIMARY_WALLLEFT_THROWIN,PRIMARY_WALLLEFT_THROWOUT},
				{PRIMARY_CROUCHRIGHT_THROWIN,PRIMARY_CROUCHRIGHT_THROWOUT},
				{PRIMARY_CROUCHLEFT_THROWIN,PRIMARY_CROUCHLEFT_THROWOUT}
			};
		}

		/// <summary>
		/// Example: PRIMARY_CROUCHLEFT_IDLE gives PRIMARY_CROUCHLEFT_THROWIN, while a state not in
		/// the table, such as any throw state, gives string.Empty. Once the table exists _currState
		/// must not be null, because ContainsKey throws on a null key.
		/// </summary>
		public virtual string GetProceedThrowInState(string _currState)
		{
			if (throwInStateWay == null || !throwInStateWay.ContainsKey(_currState))
				return string.Empty;
			string proceed = throwInStateWay[_currState];
			return proceed;
		}

		/// <summary>
		/// Keys are throw-in states, not throw-idle: PRIMARY_WALLRIGHT_THROWIN gives
		/// PRIMARY_WALLRIGHT_THROWOUT, while PRIMARY_WALLRIGHT_THROWIDLE gives string.Empty.
		/// </summary>
		public virtual string GetProceedThrowOutState(string _currState)
		{
			if (throwOutStateWay == null || !throwOutStateWay.ContainsKey(_currState))
				return string.Empty;
			string proceed = throwOutStateWay[_currState];
			return proceed;
		}
	}
}
