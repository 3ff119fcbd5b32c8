/*
 * A leaderboard reward cell that is updated from a LeaderboardRewardData.
 */
namespace Ixvirex.UI.Lobby.Leaderboard {
    public interface IRewardCellView {
        void UpdateData(LeaderboardRewardData _data);
    }
}
