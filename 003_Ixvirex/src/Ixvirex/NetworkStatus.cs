/*
 * Picks the GSNetwork for a client type: SinglePlayer gets a local SingleClient, and every other
 * type gets a socket client.
 */
using System;

namespace Ixvirex
{
  public static class NetworkStatus
  {
    public static GSNetwork GetNetwork(ClientType _type, int _localRid, int _updateInterval)
    {
      switch (_type)
      {
        case ClientType.SinglePlayer:
          return new SingleClient(_localRid);
        default:
          return new GSNetworkClientSocket(_localRid, _updateInterval);
      }
    }
  }
}
