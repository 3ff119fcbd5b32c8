/*
 * Shows a regenerating-shield buff for a player. Begin activates the shield from the first two
 * parameters, attaches a floating counter to the owner's chest, and starts a coroutine that
 * displays the buff's remaining seconds. In single mode it also listens for shield changes and
 * asks BuffManager to close the buff once the owner's shield is no longer active. End clears the
 * two shield slots that UpdateParam writes, hides the counter, stops the coroutine and removes the
 * listener, so Begin and End are meant to be called as a pair.
 */
using UnityEngine;
using System.Collections;

namespace Ixvirex.Buff
{
	/// <summary>
    /// 指令:玩家再生護盾
    /// </summary>
    public class BuffCommand_RegenerateGP : BuffCommand
	{
		#region Tools
		/// <summary>
		/// 護盾計數UI
		/// </summary>
		private UINumberCounter mCounter;

		/// <summary>
		/// Update協程
		/// </summary>
		private Coroutine mUpdateCo;
		#endregion

		public BuffCommand_RegenerateGP(BuffEffectUnit _owner, int[] _param, int _cmd) : base(_owner, _param, _cmd) { }

	    #region Overrides
        /// <summary>
        /// 開始
        /// </summary>
	    public override void Begin()
	    {
            if (!CharacterStatus.IsExists || mOwner == null)
                return;

            if (!GameLogic.Inited)
                return;

            // The integer parameters are widened to float; index 0 is the shield amount and index
            // 1 is passed as the cd argument.
            float shield = mParams[0];
		    float cd = mParams[1];

			CharacterStatus.Instance.ActivePlayerShield(mOwner.Owner, shield, cd);//激活玩家護盾

            InitUiCounter();

			if (GameLogic.IsSingleMode)
            {
                CharacterStatus.Event_RoleShieldChanged += OnRoleShieldChanged;
            }
        }

        /// <summary>
        /// 結束
        /// </summary>
        public override void End()
        {
            if (CharacterStatus.IsExists)
            {
                CharacterStatus.Instance.SetPlayerShieldPoint(mOwner.Owner, 2, 0f, false);
                CharacterStatus.Instance.SetPlayerShieldPoint(mOwner.Owner, 3, 0f, false);
            }

			if (mCounter != null)
				mCounter.gameObject.SetActive(false);

            if (mUpdateCo != null)
            {
                mOwner.StopCoroutine(mUpdateCo);
                mUpdateCo = null;
            }

			if (GameLogic.IsSingleMode)
            {
                CharacterStatus.Event_RoleShieldChanged -= OnRoleShieldChanged;
			}
		}
	    #endregion

		#region Ui Counter tools
		private void InitUiCounter()
		{
			// The counter is created once and reused if Begin runs again on this command; End only
			// hides it.
			if (mCounter == null)
			{
				mCounter = UIManager.Instance.MarksUI.CreateCounterUI();
			}

			var op = CharacterStatus.Instance.GetPlayerOperator(mOwner.Owner);

			if (op != null)
			{
				mCounter.SetFollowTrans(op.RoleChestPt);
                mCounter.SetOffset(new Vector3(0f, 0.25f, 0f));
			}

			mCounter.gameObject.SetActive(true);
			// The coroutine runs on the owning BuffEffectUnit, so End stops it through mOwner.
			mUpdateCo = mOwner.StartCoroutine(UpdateUiCounter());
		}

		private IEnumerator UpdateUiCounter()
		{
			while (mOwner.Duration > 0)
			{
				if (mCounter == null)
					yield break;

				// Rounds up so the display does not show 0 while time remains, e.g. 2.3 seconds
				// left shows 3; it refreshes every 0.1 seconds.
				mCounter.SetNumber(Mathf.CeilToInt(mOwner.Duration));
				yield return new WaitForSeconds(0.1f);
			}

			// Cleared here so End does not try to stop a coroutine that has already finished.
			mUpdateCo = null;

			yield break;
		}
		#endregion

        #region Extend
        /// <summary>
        /// 當角色護盾值改變
        /// </summary>
        private void OnRoleShieldChanged(bool _isInit, int _playerID, int _type, float _value)
        {
            if (!CharacterStatus.IsExists)
            {
                return;
            }

			// The event fires for every player, so only the owner's shield state is checked.
			if (_playerID == mOwner.Owner && CharacterStatus.Instance.IsShieldActive(mOwner.Owner) == false)
			{
                BuffManager.Instance.ClosePlayerEffect(mOwner.Owner, mOwner.Sender, mOwner.BuffID);
            }
        }
        #endregion

        /// <summary>
        /// 更新參數
        /// </summary>
        public override void UpdateParam(int[] _param)
	    {
	        base.UpdateParam(_param);

	        if (CharacterStatus.IsExists)
	        {
				CharacterStatus.Instance.SetPlayerShieldPoint(mOwner.Owner, 2, mParams[0], false);
				CharacterStatus.Instance.SetPlayerShieldPoint(mOwner.Owner, 3, mParams[1], false);
            }
	    }
    }
}
