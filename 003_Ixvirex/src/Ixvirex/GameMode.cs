namespace Ixvirex
{
    /// <summary>
    /// Game modes. The numbers are the server's mode ids (team_create, start_loading, exerciseMap
    /// keys) and match GoogleAnalyticsHelper.GetGameModeName.
    /// </summary>
    public enum GameMode
    {
        None = 0,
        Assault = 1,
        MixingFighting = 2,
        DoA = 3,
        Single = 4,
        Assassin = 5,
        Alliance = 6,
        Tutorial = 7,
        Occupy = 8,
        Escort = 9,
        DeathMatch = 10,
        Max
    }
}
