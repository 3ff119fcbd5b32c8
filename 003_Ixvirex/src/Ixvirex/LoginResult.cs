namespace Ixvirex
{
    /// <summary>Login state of ClientData: Unknown until login, Done after it, PlayerDataReceived once get_player_initial_data arrived.</summary>
    public enum LoginResult
    {
        Unknown,
        Done,
        PlayerDataReceived
    }
}
