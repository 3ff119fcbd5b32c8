using System;
namespace Ixvirex.Role
{
	/// <summary>
	/// 動作義器歸與角色系統溝通的介面
	/// </summary>
	public interface ICallbackAdaptor
	{
	    /// <summary>
	    /// 設定攻擊回呼
	    /// </summary>
		/// <param name="_callback">回呼函式, true攻擊完畢;false可連續的攻擊</param>
		void SetAttackCallback( Action<bool> _callback );
        /// <summary>
	    /// 設定技能回呼
	    /// </summary>
	    /// <param name="_callback">回呼函式, 參數0角色施放技能完成;1角色可接著施放技能</param>
		void SetSkillCallback( Action<int> _callback );
	    /// <summary>
	    /// 設定投擲回呼
	    /// </summary>
		/// <param name="_callback">回呼函式, true 完全違停止狀態;false技能終結動作術結束了</param>
		void SetThrowCallback( Action<bool> _callback );
	    /// <summary>
	    /// 設定蹲下狀態
	    /// </summary>
		/// <param name="_callback">回呼函式, true進入蹲下狀態;false結束蹲下</param>
		void SetCrouchCallback( Action<bool> _callback );
	    /// <summary>
	    /// 設定貼牆狀態
	    /// </summary>
		/// <param name="_callback">回呼函式, true進入貼牆狀態;false離開貼牆</param>
		void SetWallCallback( Action<bool> _callback);
	    /// <summary>
	    /// 設定閃躲狀態
	    /// </summary>
		/// <param name="_callback">回呼函式, true進入閃躲狀態;false閃躲狀態結束</param>
		void SetDodgeCallback( Action<bool> _callback );
	    /// <summary>
	    /// 設定手痾/手榴彈飛行狀態
	    /// </summary>
		/// <param name="_callback">回呼函式, true進入手痾飛行狀態;false手痾飛行狀態結束</param>
		void SetCrossCallback( Action<bool> _callback);
	}
}
