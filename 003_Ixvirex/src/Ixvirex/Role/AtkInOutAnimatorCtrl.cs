/*
 * Adds layer 0 attack entry and exit handling for characters whose shooting has lean-in and
 * lean-out clips. PlayAttackInState and PlayAttackOutState read a layer's current state, ask the
 * state manager for the next step, and play it on layer 0. The handlers registered here react to
 * the manager's messages: they move layer 0 to the pose's attack idle or plain idle and switch
 * canAttack.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex.Role
{
	//	具有進出場攻擊狀態的動畫控制器
	//	獨立出來為了不讓簡易角色還去實作無意義的方法
    public abstract class AtkInOutAnimatorCtrl : BaseCharacterAnimatorCtrl
    {
		protected override Dictionary<string, System.Action<object>> GetMsgRegistDict()
		{
			var dict = base.GetMsgRegistDict();

			//	attackIn
			dict.Add("A_AttackIn", A_AttackIn);
			dict.Add("A_AttackOut", A_AttackOut);

			// canAttack is false from the start of an attack-out until A_AttackOut sets it back to
			// true when the exit finishes.
			dict.Add("A_AttackOut_Start", (_o) => { 	canAttack = false; });

			return dict;
		}

		//	這個應該也只能某個角色實作水果斑豬不像在射擊之前還有進場跟出場的狀態
		protected bool PlayAttackInState(int _layer, bool _crossFade = false)
		{
			// The lookup uses _layer, but the state that comes back is always played on layer 0.
			State curState = curStateDict[_layer];

			// The cast fails when the manager does not implement IAtkInOutAnimatorStateMgr; the
			// method then logs and returns false without playing anything.
			var atkinoutStateMgr = stateMgr as IAtkInOutAnimatorStateMgr;

			if(atkinoutStateMgr == null)
			{
				Debug.LogWarning("can not cast AnimatorStateMgr to AtkInOutMgr");	
				return false;
			}

			var attackInStateName = atkinoutStateMgr.GetProceedAttackInState(curState.Name);
			
			// An empty result means the current state has no route in the table, so the method
			// reports false and leaves the animator alone.
			if(attackInStateName == string.Empty)
			{
				//	have attacking already?
				return false;
			}

			PlayState(attackInStateName, 0, true, true);

			return true;
		}

		protected bool PlayAttackOutState(int _layer, bool _crossFade = false)
		{
			var curState = curStateDict[_layer];

			var atkinoutStateMgr = stateMgr as IAtkInOutAnimatorStateMgr;

			if(atkinoutStateMgr == null)
			{
				Debug.LogWarning("can not cast AnimatorStateMgr to AtkInOutMgr");	
				return false;
			}

			var attackOutStateName = atkinoutStateMgr.GetProceedAttackOutState(curState.Name);
			
			if(attackOutStateName == string.Empty)
			{
				//	have attacking already?
				return false;
			}

			PlayState(attackOutStateName, 0, true, true);

			return true;
		}

		private void A_AttackOut(object _o)
		{
			var idleState = string.Empty;

			switch(rolePose)
			{
				// A Stand pose matches no case, so an empty name reaches PlayState even though
				// canAttack is still set back to true.
				case RolePose.AgainstL: idleState = "Primary.WallLeft.Idle"; break;
				case RolePose.AgainstR: idleState = "Primary.WallRight.Idle";break;
				case RolePose.CrouchL: idleState = "Primary.CrouchLeft.Idle"; break;
				case RolePose.CrouchR: idleState = "Primary.CrouchRight.Idle"; break;
			}

			canAttack = true;

			PlayState(idleState, 0, true, false);
			
		}

        protected virtual void A_AttackIn(object _o)
        {
			var atkState = string.Empty;

			switch (rolePose)
			{
				case RolePose.AgainstL: atkState = "Primary.WallLeft.AttackIdle";break;
				case RolePose.AgainstR: atkState = "Primary.WallRight.AttackIdle";break;
				case RolePose.CrouchL: atkState = "Primary.CrouchLeft.AttackIdle";break;
				case RolePose.CrouchR: atkState = "Primary.CrouchRight.AttackIdle";break;
			}

			PlayState(atkState, 0, true, true);
		}
    }
}
