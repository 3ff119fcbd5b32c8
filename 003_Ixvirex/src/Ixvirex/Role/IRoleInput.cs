namespace Ixvirex.Role
{
	/// <summary>
	/// 角色控制
	/// </summary>
	public interface IRoleInput
	{
	    /// <summary>
	    /// 角色是否可以轉動
	    /// </summary>
	    /// <returns>為真允
	    /// 許角色轉動;為假表示角色被限制住了暫時不能轉動</returns>
		bool CanRotate();
	    /// <summary>
	    /// 角色是否可以因為使用者輸入而轉動
	    /// </summary>
	    /// <returns>為真允許角色因為使用者輸入而轉動;為假表示角色被限制住了暫時不能轉動</returns>
		bool CanControl();
	    /// <summary>
	    /// 取得角色轉動靈敏度
	    /// </summary>
		float GetRotateSensitivity();
	    /// <summary>
	    /// 設定角色轉動
	    /// </summary>
		void SetRotation( UnityEngine.Quaternion _rot );
	    /// <summary>
	    /// 啟動角色移動
	    /// </summary>
		void StartRoleMove();
	    /// <summary>
	    /// 暫時停止角色移動
	    /// </summary>
		void StopRoleMove();
	}
}
