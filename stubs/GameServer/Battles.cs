// Stand-in for the game server's battle rules (not available): a won single-player stage opens the next one; the
// battle's clock can be moved (gameTime), and a battle whose time runs out ends at once (game_over, final).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal sealed partial class Commands
    {
        private static readonly Dictionary<Room, DateTime> sEnds = new Dictionary<Room, DateTime>();

        private void AddBattles()
        {
            mHandlers["gameTime"] = GameTime;
            // a member in the map scene (scene_transition) gets the fighters (player_info) and the battle begins once all are in;
            // the client's own player_info after that only says it has built them
            mHandlers["scene_transition"] = PlayerInfo;
            mHandlers["player_info"] = (s, a, raw) => { };
            mHandlers["ready_start"] = (s, a, raw) =>
            {
                // a PvP team whose members are all ready goes to matching
                ReadyStart(s, a, raw);
                Room room = s.Room;
                if (room != null && room.Mode != 4 && room.Mode != 7 && room.All().All(m => room.Pick(m, "ready") == "1")) TeamStart(s, a, raw);
            };
        }

        /// <summary>gameTime {"patch": seconds}: moves the end of this room's battle; one moved into the past ends it now.</summary>
        private void GameTime(Session _s, JsonNode _arg, string _raw)
        {
            Room room = _s.Room;
            if (room == null) return;
            DateTime end;
            lock (sEnds)
            {
                if (!sEnds.TryGetValue(room, out end)) end = DateTime.UtcNow.AddSeconds(Room.GAME_SECONDS);
                end = end.AddSeconds(Math.Max(Int(_arg, "patch"), -Room.GAME_SECONDS * 2));
                sEnds[room] = end;
            }
            if (end <= DateTime.UtcNow)
            {
                lock (sEnds) sEnds.Remove(room);
                foreach (Session m in room.All()) Final(room, m);
            }
        }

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
