namespace Ixvirex
{
    /// <summary>Told by a GSNetwork when a peer (or this client itself, by its rid) joins or leaves.</summary>
    public interface GSNetworkMonitor
    {
        void OnPeerConnected(int rid);
        void OnPeerDisconnected(int rid);
    }
}
