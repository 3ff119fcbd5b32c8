namespace Ixvirex
{
    /// <summary>How a battle room talks to its peers (RoomData.NetworkType).</summary>
    public enum ClientType
    {
        OnlineGame,
        SinglePlayer
    }
}
