/*
 * Leaderboard field kinds, Rank through Example, numbered explicitly 0 to 3.
 */
namespace Ixvirex.UI.Lobby.Leaderboard {
    public enum FieldType {
        Rank = 0,
        Help = 1,     // 顯示獎勵
        Help2 = 2,     // 顯示說明
        Example = 3
    }
}
