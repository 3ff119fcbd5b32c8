/*
 * A plain enum of disconnect causes; Unknow comes first, so it is the zero default.
 */
namespace Ixvirex.Networking
{
    /// <summary>Why NetworkManager reports IClientCallback.OnDisconnect.</summary>
    public enum DisconnectReason
    {
        Unknow,
        ServerList,
        Broken,
        Reconnect,
    }
}
