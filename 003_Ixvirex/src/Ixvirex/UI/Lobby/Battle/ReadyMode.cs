namespace Ixvirex.UI.Lobby.Battle
{
    /// <summary>
    /// The raw `ready` value of a team member (JfxMember.ready); RoomMemberData.IsReady reads 1 as ready.
    /// </summary>
    public enum ReadyMode
    {
        Ready = 1,
    }
}
