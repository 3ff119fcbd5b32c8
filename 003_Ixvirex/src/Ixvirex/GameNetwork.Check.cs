/*
 * Declares a nested GSNetworkMonitor implementation whose peer connect and disconnect callbacks do
 * nothing.
 */
namespace Ixvirex
{
    internal partial class GameNetwork
    {
        #region RTT
        class csGetRidMonitor : GSNetworkMonitor
        {
            public void OnPeerConnected(int rid)
            {
            }

            public void OnPeerDisconnected(int rid)
            {
            }
        }

        #endregion RTT
    }
}
