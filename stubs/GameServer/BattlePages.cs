// Stand-in for the game server's handlers of the lobby's PvP room page (not available): a member's ready mark taken
// back (ready_cancel), and playing again after a battle (retry_game): the players of one side of the last battle meet
// again in a room of its mode and map.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal sealed partial class Commands
    {
        // each player's last battle (its room, side and picks), kept when the player goes back to the lobby
        private static readonly Dictionary<Session, (Room Room, string Side, JsonObject Picks)> sLastBattle = new Dictionary<Session, (Room, string, JsonObject)>();
        // the room each side of a battle meets in again
        private static readonly Dictionary<(Room, string), Room> sRetried = new Dictionary<(Room, string), Room>();

        partial void AddBattlePages()
        {
            mHandlers["ready_cancel"] = ReadyCancel;
            mHandlers["retry_game"] = RetryGame;
            var backToLobby = mHandlers["backToLobby"];
            mHandlers["backToLobby"] = (s, a, raw) =>
            {
                if (s.Room != null && FightOf(s.Room) != null)
                    lock (sLastBattle) sLastBattle[s] = (s.Room, s.Room.Pick(s, "team"), s.Room.PicksOf(s));
                backToLobby(s, a, raw);
            };
        }

        /// <summary>ready_cancel: the member is not ready any more; a room that waited for an opponent stops waiting.</summary>
        private void ReadyCancel(Session _s, JsonNode _arg, string _raw)
        {
            Room room = _s.Room;
            if (room == null || room.Pick(_s, "ready") != "1")
            {
                _s.Send("ready_cancel", Fail("E0002").ToJsonString());
                return;
            }
            room.Set(_s, new JsonObject { ["ready"] = "0" });
            Room.StopWaiting(room);
            _s.Send("ready_cancel", Ok().ToJsonString());
            SendTeamInfo(room);
        }

        /// <summary>retry_game: back in a room of the last battle's mode and map with the players of its side who came back too (the first one hosts it).</summary>
        private void RetryGame(Session _s, JsonNode _arg, string _raw)
        {
            (Room Room, string Side, JsonObject Picks) last;
            lock (sLastBattle)
                if (!sLastBattle.Remove(_s, out last) || _s.Room != null)
                {
                    _s.Send("retry_game", Fail("E0002").ToJsonString());
                    return;
                }
            Room room;
            lock (sRetried)
            {
                if (!sRetried.TryGetValue((last.Room, last.Side), out room) || room.All().Length == 0 || FightOf(room) != null)
                    sRetried[(last.Room, last.Side)] = room = new Room(last.Room.Mode, last.Room.Map, Str(last.Picks, "role"), 0, 0);
                room.Join(_s);
            }
            var picks = new JsonObject();
            foreach (string key in new[] { "role", "skin", "weapon", "region" }) picks[key] = Str(last.Picks, key);
            room.Set(_s, picks);
            _s.Send("retry_game", Ok().ToJsonString());
            SendTeamInfo(room);
        }
    }
}
