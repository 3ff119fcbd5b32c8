/*
 * Chat notification kinds numbered 0 to 4, from None through BeginnerTip.
 */
namespace Ixvirex.UI.Lobby.Chat
{
	public enum NotifyMessageType
	{
		None,
		TeamInvite,
		MatchingBroadcast,
		MissionBroadcast,
		BeginnerTip,
	}
}
