/*
 * Behaves exactly like SystemChannelModel and adds no members of its own.
 */
namespace Ixvirex.UI.Lobby.Chat
{
    public class DisposableSystemChannelModel : SystemChannelModel, IChannel
    {
    }
}
