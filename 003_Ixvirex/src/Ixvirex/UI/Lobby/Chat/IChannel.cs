/*
 * A chat channel exposes its ChatCellData list and a separate count.
 */
using System.Collections.Generic;
namespace Ixvirex.UI.Lobby.Chat
{
    public interface IChannel 
    {
        int DataCount { get; }
        List<ChatCellData> Data { get; }
    }
}
