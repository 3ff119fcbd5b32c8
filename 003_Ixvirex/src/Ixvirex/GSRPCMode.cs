namespace Ixvirex
{
    /// <summary>Who receives an RPC. All and AllBuffered also run it locally; Server and One go as RPCTo, Vote as RPCVote.</summary>
    public enum GSRPCMode : byte
    {
        All,
        Others,
        AllBuffered,
        One,
        Vote,
        Server
    }
}
