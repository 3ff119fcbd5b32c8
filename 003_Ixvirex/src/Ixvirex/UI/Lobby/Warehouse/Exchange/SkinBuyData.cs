/*
 * Holds the role and skin names serialized into the skin_exchange request.
 */
using System;

namespace Ixvirex.UI.Lobby.Warehouse.Exchange
{
    [Serializable]
    public class SkinBuyData
    {
        public string role;
        public string skin;
    }
}
