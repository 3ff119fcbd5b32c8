/*
 * A callback contract for a TCP connection. Every method passes the TcpClient it concerns, so one
 * receiver can tell connections apart, and disconnection comes as two notices, before and after,
 * each carrying an Exception.
 */
using System;
using System.Net.Sockets;

namespace Ixvirex.Networking
{
    /// <summary>What GSSocket's worker thread reports to its owner.</summary>
    public interface ISocketCallback
    {
        void DidConnectToHost(TcpClient tcpClient);
        void DidReceiveData(TcpClient tcpClient, int bytesRead, byte[] data);
        void DidSendData(TcpClient tcpClient, int bytesWrite, byte[] data);
        void WillDisconnect(TcpClient tcpClient, Exception exception);
        void DidDisconnect(TcpClient tcpClient, Exception exception);
    }
}
