// Stand-in for the game server's handlers of the lobby's smaller jobs (not available): the timed free chest (mall_buy
// of a free-chest category item at no price), the rating prompt after a won stage and its answer (evaluation_done),
// and what the client reports without waiting for a reply (user_setting, client_log, log), kept in the player's record.
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal sealed partial class Commands
    {
        private const string FREE_CHEST_CATEGORY = "4";
        private const int MAX_CLIENT_LOGS = 20;

        private void AddMisc()
        {
            var buy = mHandlers["mall_buy"];
            mHandlers["mall_buy"] = (s, a, raw) => { if (Int(a, "money_type") == -1) FreeChest(s, a); else buy(s, a, raw); };
            mHandlers["user_setting"] = UserSetting;
            mHandlers["evaluation_done"] = (s, a, raw) => mServer.Players.Change(s.Player, p => p["evaluated"] = 1);
            mHandlers["client_log"] = (s, a, raw) => ClientLog(s, "client_log", raw);
            mHandlers["log"] = (s, a, raw) => ClientLog(s, "log", raw);
            mHandlers["game_finish"] = WithRatingPrompt(mHandlers["game_finish"]);
        }

        /// <summary>
        /// mall_buy {"idx","item_id","money_type":-1,"price":0}: a free chest whose time (free_time) has come goes into the
        /// backpack and waits the mall table's cooldown (FreeCD seconds) again; the reply carries the mall with the new time.
        /// </summary>
        private void FreeChest(Session _s, JsonNode _arg)
        {
            string mallId = Str(_arg, "idx"), itemId = Str(_arg, "item_id");
            JsonObject row;
            Table("mall").TryGetValue(mallId, out row);
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                JsonNode chest = p["mall"][FREE_CHEST_CATEGORY] == null ? null : p["mall"][FREE_CHEST_CATEGORY][mallId];
                long free = chest == null ? 0 : (long)chest["free_time"];
                if (chest == null || row == null || Str(chest, "item_id") != itemId || free == 0 || free > Now()) return Fail("E0002");
                chest["free_time"] = Now() + Int(row, "FreeCD");
                JsonObject r = Ok();
                r["money_type"] = -1;
                r["price"] = 0;
                r["backpack"] = AddItem(p, itemId, 1, 0);
                r["money"] = p["user"]["money"].DeepClone();
                r["mall"] = p["mall"].DeepClone();
                return r;
            });
            _s.Send("mall_buy", reply.ToJsonString());
        }

        /// <summary>user_setting {name: value}: each setting the client reports is kept (no reply).</summary>
        private void UserSetting(Session _s, JsonNode _arg, string _raw)
        {
            if (!(_arg is JsonObject)) return;
            mServer.Players.Change(_s.Player, p =>
            {
                JsonObject settings = (JsonObject)(p["setting"] = p["setting"] ?? new JsonObject());
                foreach (var kv in (JsonObject)_arg) settings[kv.Key] = kv.Value == null ? null : kv.Value.DeepClone();
                return 0;
            });
        }

        /// <summary>client_log / log: the client's report is kept with the player's last few (no reply).</summary>
        private void ClientLog(Session _s, string _name, string _raw)
        {
            mServer.Record(_name + " " + _s.Account + ": " + _raw);
            mServer.Players.Change(_s.Player, p =>
            {
                JsonArray logs = (JsonArray)(p["client_logs"] = p["client_logs"] ?? new JsonArray());
                logs.Add(new JsonObject { ["time"] = Now(), ["command"] = _name, ["text"] = _raw });
                while (logs.Count > MAX_CLIENT_LOGS) logs.RemoveAt(0);
                return 0;
            });
        }

        /// <summary>A won stage asks a player who has not rated the game yet for a rating (evaluation_notify).</summary>
        private Action<Session, JsonNode, string> WithRatingPrompt(Action<Session, JsonNode, string> _finish)
        {
            return (s, a, raw) =>
            {
                JsonNode score = a == null ? null : a["score"];
                bool won = s.Room != null && score is JsonArray && score.AsArray().Count > 1 && (int)score[0] > (int)score[1];
                _finish(s, a, raw);
                if (won && Int(s.Player, "evaluated") == 0) s.Send("evaluation_notify", Ok().ToJsonString());
            };
        }
    }
}
