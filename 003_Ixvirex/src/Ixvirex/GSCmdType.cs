namespace Ixvirex
{
    /// <summary>Type byte of a binary frame (NetworkManager: a first byte of 0x80 or more starts a binary frame).</summary>
    public enum GSCmdType : byte
    {
        RPC = 0x80,
        RPCTo = 0x81,
        Sync = 0x82,
        Control = 0x83,
        RPCVote = 0x84,
        poke = 0x85
    }

    /// <summary>First byte of a Control frame's body; the peer's rid follows.</summary>
    public enum GSControl : byte
    {
        PeerConnected = 1,
        PeerDisconnected = 2
    }
}
