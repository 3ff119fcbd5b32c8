// Stand-in for the game server's battle rules (not available): a won single-player stage opens the next one.
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal sealed partial class Commands
    {
        /// <summary>Opens the stage after this one (next section, else the next chapter's first) with its full attempts.</summary>
        private void Unlock(JsonObject _player, JsonObject _stage)
        {
            string owner = Str(_stage, "誰的關卡");
            int chapter = Int(_stage, "關卡章"), section = Int(_stage, "關卡節");
            JsonObject next = Stage(owner, chapter, section + 1) ?? Stage(owner, chapter + 1, 1);
            if (next == null || Str(next, "誰的關卡") != owner) return;
            JsonObject stages = (JsonObject)_player["stage"];
            string c = Str(next, "關卡章"), s = Str(next, "關卡節");
            stages[owner][c] = stages[owner][c] ?? new JsonObject();
            if (stages[owner][c][s] == null) stages[owner][c][s] = new JsonObject { ["medal"] = 0, ["times"] = Int(next, "挑戰次數上限") };
        }
    }
}
