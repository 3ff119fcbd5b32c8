/*
 * Right-screen control modes: None, role or camera rotation alone, or one driving the other.
 */
namespace Ixvirex{

	/// <summary>
	/// 角色組合
	/// </summary>
	public enum RightScreenControl{
		None,
		RoleRotOnly,
		CamRotOnly,
		RoleControlCam,
		CamControlRole
	}

}
