/*
 * Speaker scopes with explicit values 0, 3 and 6; the values in between have no name.
 */
namespace Ixvirex.UI.Lobby.Chat
{
    public enum SpeakerType
    {
		All = 0,
		Whisper = 3,			// 對象為玩家
		Team = 6,				// 僅限組隊成員
    }
}
