// Stand-in for the game server's mission progress after a single-player stage (not available): a stage finished counts
// for the missions of one battle done (mission table, 任務判定條件1 "1"), up to their target.
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal sealed partial class Commands
    {
        partial void AddSinglePlayPages()
        {
            System.Action<Session, JsonNode, string> finish = mHandlers["game_finish"];
            mHandlers["game_finish"] = (s, a, raw) =>
            {
                bool inStage = s.Room != null;
                finish(s, a, raw);
                // the stage's room is left once its end is paid
                if (!inStage || s.Room != null) return;
                mServer.Players.Change(s.Player, p =>
                {
                    foreach (var row in Table("mission").Where(m => Str(m.Value, "任務判定條件1") == "1"))
                    {
                        JsonNode mission = p["mission"][row.Key];
                        if (mission != null && Int(mission, "progress") < Int(mission, "target")) mission["progress"] = Int(mission, "progress") + 1;
                    }
                    return 0;
                });
            };
        }
    }
}
