/*
 * Static helpers that send leaderboard requests over the game socket as a command name, optionally
 * followed by a JSON body.
 */
namespace Ixvirex.UI.Lobby.Leaderboard
{
    public class LeaderboardSocketRequest
    {
        public static void GetRankingList()
        {
            // ranking_list
            string msg = "ranking_list";
            SocketRequestFactory.Create(SocketReqMode.Default, msg).Send();
        }

        public static void GetRankingListByGroup(int _groupIndex)
        {
            // Stores the requested group on the client leaderboard data before sending. The
            // doubled braces are format escapes for literal braces, the group is sent as a quoted
            // string, and this request uses a 3-second timeout that GetRankingList does not set.
            global::ClientData.Instance.Leaderboard.SetRequiredRankGroup((RankGroupType)_groupIndex);
            // ranking_list_by_group {"group":"2"}
            string msg = string.Format("ranking_list_by_group {{\"group\":\"{0}\"}}", _groupIndex);
            SocketRequestFactory.Create(SocketReqMode.Default, msg).SetTimeout(3f).Send();
        }
    }
}
