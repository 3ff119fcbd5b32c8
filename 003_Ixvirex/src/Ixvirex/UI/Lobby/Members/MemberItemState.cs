/*
 * Member item ownership states, NotOwned through Equiped, numbered 0 to 3.
 */
namespace Ixvirex.UI.Lobby.Members
{
    public enum MemberItemState
    {
		NotOwned ,
		EnoughToExchange ,		// 足夠兌換
		Owned ,					// 已擁有
		Equiped ,				// 已裝備
    }
}
