// Stand-in for the game server's battle rules (not available): a won single-player stage opens the next one; the
// battle's clock can be moved (gameTime), and a battle whose time runs out ends at once (game_over, final); battle items
// are bought on the spot (buy_scene_item, into the battle's stock); those used up, and quick respawns, are paid at the
// end (game_finish).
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
            mHandlers["buy_scene_item"] = BuySceneItem;
            mHandlers["game_finish"] = WithItemConsume(mHandlers["game_finish"]);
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

        /// <summary>
        /// buy_scene_item {item_id, mode}: a battle item bought on the spot at its price (pay_ui "場物/id", diamonds or
        /// gold) goes into the backpack and the battle's stock, as the items the player brings along.
        /// </summary>
        private void BuySceneItem(Session _s, JsonNode _arg, string _raw)
        {
            string id = Str(_arg, "item_id");
            JsonObject price = Table("pay_ui").GetValueOrDefault("場物/" + id);
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                JsonArray money = (JsonArray)p["user"]["money"];
                int type = Str(price, "幣值") == "金幣" ? 1 : 0, cost = Int(price, "總價"), count = Int(price, "數量", 1);
                if (price == null || _s.Room == null) return Fail("E0002");
                if ((int)money[type] < cost) return Fail(type == 0 ? "E0014" : "E0001");
                money[type] = (int)money[type] - cost;
                AddItem(p, id, count, 0);
                JsonObject r = Ok();
                r["get_item"] = new JsonArray(new JsonObject { ["item_id"] = id, ["item_num"] = count });
                r["user"] = new JsonObject { ["money"] = money.DeepClone() };
                return r;
            });
            if (Int(reply, "result") == 1)
            {
                int.TryParse(_s.Room.Pick(_s, "item/" + id), out int stock);
                _s.Room.Set(_s, new JsonObject { ["item/" + id] = (stock + Int(price, "數量", 1)).ToString() });
                // a PvP battle's items are counted by the server: the client takes the new stock
                if (_s.Room.Mode != 4 && _s.Room.Mode != 7) ItemChange(_s, id, Int(price, "數量", 1), 0);
            }
            _s.Send("buy_scene_item", reply.ToJsonString());
        }

        /// <summary>
        /// game_finish {item_consume: [{item_id, item_num}], gameStatus: {shisha_sosei}}: the battle items used up leave
        /// the backpack; each quick respawn takes a respawn item (80006), else its price in diamonds (pay_ui 立即復活).
        /// </summary>
        private System.Action<Session, JsonNode, string> WithItemConsume(System.Action<Session, JsonNode, string> _finish)
        {
            return (s, a, raw) =>
            {
                JsonNode used = a == null ? null : a["item_consume"];
                int respawns = a == null ? 0 : Int(a["gameStatus"], "shisha_sosei");
                if (s.Room != null)
                    mServer.Players.Change(s.Player, p =>
                    {
                        foreach (JsonNode item in used is JsonArray ? used.AsArray() : new JsonArray())
                            Consume(p, Str(item, "item_id"), Int(item, "item_num"));
                        respawns -= Consume(p, "80006", respawns);
                        JsonArray money = (JsonArray)p["user"]["money"];
                        money[0] = Math.Max(0, (int)money[0] - respawns * Int(Table("pay_ui").GetValueOrDefault("立即復活"), "總價"));
                        return 0;
                    });
                _finish(s, a, raw);
            };
        }

        /// <summary>Takes up to the count of an item out of the backpack; answers how many were taken.</summary>
        private static int Consume(JsonObject _player, string _itemId, int _count)
        {
            JsonNode slot = _player["backpack"].AsObject().Select(kv => kv.Value).FirstOrDefault(v => Str(v, "item_id") == _itemId);
            int taken = Math.Min(Math.Max(_count, 0), Int(slot, "item_num"));
            if (taken > 0) slot["item_num"] = Int(slot, "item_num") - taken;
            return taken;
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
