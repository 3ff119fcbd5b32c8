namespace Ixvirex.Networking
{
    /// <summary>State of NetworkManager's game connection; ordered, NetworkManager compares with &gt; Disconnected.</summary>
    public enum ConnectionState
    {
        Disconnected,
        Connecting,
        Connected,
        Reconnecting,
    }
}
