// Stand-in for the game server's weapon-material requests between friends (not available). A player asks friends
// for one weapon material (an item of category 2) once a day; each friend gives up to PIECE_SUPPORT_CAP pieces of
// it from their own backpack, until PIECE_NEED have come, and earns gold for each. The pieces wait in the asker's
// record ("piece_gifts") and go into the backpack when the asker opens the list. The record keeps "piece_ask" (the
// request) and "piece_request" ([pieces waiting, 1 when asking is open]), which get_player_initial_data carries too.
// Nearby players: the online players whose last update_location ([longitude, latitude]) lies within NEARBY_METERS.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal sealed partial class Commands
    {
        private const double NEARBY_METERS = 5000, EARTH_METERS = 6371000;
        private const int PIECE_NEED = 5, PIECE_SUPPORT_CAP = 2, PIECE_SUPPORT_GOLD = 50, PIECE_ASK_SECONDS = 86400;

        private void AddSocialJobs()
        {
            mHandlers["piece_request_amount"] = (s, a, raw) => PieceReply(s, "piece_request_amount", p => new JsonObject { ["piece_request"] = PieceState(p).DeepClone() });
            mHandlers["piece_request_list"] = (s, a, raw) => PieceReply(s, "piece_request_list", p =>
            {
                JsonArray gifts = p["piece_gifts"] as JsonArray ?? new JsonArray();
                var changed = new JsonObject();
                foreach (JsonNode g in gifts) AddItem(p, Str(g, "item_id"), Int(g, "amount"), 0, changed);
                p["piece_gifts"] = new JsonArray();
                PieceState(p);
                var r = PieceLists(p);
                r["supporter"] = gifts;
                if (changed.Count > 0) r["backpack"] = changed;
                return r;
            });
            mHandlers["ask_piece_request"] = AskPieces;
            mHandlers["support_piece_request"] = SupportPieces;
            mHandlers["nearby_friends"] = NearbyPlayers;
        }

        /// <summary>nearby_friends: the online players near this one's last location, nearest first, with the distance in metres.</summary>
        private void NearbyPlayers(Session _s, JsonNode _arg, string _raw)
        {
            var r = Ok();
            r["friend"] = mServer.Players.Change(_s.Player, p =>
            {
                var near = new JsonArray();
                JsonNode here = p["location"] == null ? null : p["location"]["location"];
                if (here == null) return near;
                foreach (var o in mServer.Online().Where(o => o.Player != null && o.Player != p && o.Player["location"] != null))
                {
                    JsonNode there = o.Player["location"]["location"];
                    double lat1 = (double)here[1] * Math.PI / 180, lat2 = (double)there[1] * Math.PI / 180, dLon = ((double)there[0] - (double)here[0]) * Math.PI / 180;
                    double h = Math.Pow(Math.Sin((lat2 - lat1) / 2), 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Pow(Math.Sin(dLon / 2), 2);
                    int metres = (int)(2 * EARTH_METERS * Math.Asin(Math.Sqrt(h)));
                    if (metres > NEARBY_METERS) continue;
                    JsonObject card = FriendCard(o.Player, Relation(p, Fuid(o.Player)));
                    card["distance"] = metres;
                    near.Add(card);
                }
                return new JsonArray(near.OrderBy(c => (int)c["distance"]).Select(c => c.DeepClone()).ToArray());
            });
            _s.Send("nearby_friends", r.ToJsonString());
        }

        /// <summary>Runs a request command on the player's record under the lock; a null answer is a refusal, a string one names the error.</summary>
        private void PieceReply(Session _s, string _name, Func<JsonObject, object> _answer)
        {
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                object r = _answer(p);
                if (!(r is JsonObject)) return Fail(r as string ?? "E0002");
                ((JsonObject)r)["result"] = 1;
                return (JsonObject)r;
            });
            _s.Send(_name, reply.ToJsonString());
        }

        /// <summary>The player's request while it still takes pieces, else null.</summary>
        private static JsonObject OpenAsk(JsonObject _player)
        {
            JsonObject ask = _player["piece_ask"] as JsonObject;
            return ask != null && Int(ask, "got") < PIECE_NEED && Now() < (long)ask["until"] ? ask : null;
        }

        /// <summary>Brings "piece_request" up to date: [pieces waiting, 1 when a day has passed since the last ask].</summary>
        private static JsonArray PieceState(JsonObject _player)
        {
            JsonArray gifts = _player["piece_gifts"] as JsonArray;
            JsonObject ask = _player["piece_ask"] as JsonObject;
            var state = new JsonArray(gifts == null ? 0 : gifts.Sum(g => Int(g, "amount")), ask == null || Now() >= (long)ask["until"] ? 1 : 0);
            _player["piece_request"] = state;
            return state;
        }

        /// <summary>A request card: the asker's, with how much the viewer has given to it.</summary>
        private static JsonObject PieceCard(JsonObject _asker, string _viewer)
        {
            JsonObject ask = _asker["piece_ask"] as JsonObject, open = OpenAsk(_asker);
            JsonNode given = ask == null ? null : ask["supporters"][_viewer];
            return new JsonObject
            {
                ["fuid"] = Fuid(_asker), ["name"] = Str(_asker["user"], "name"), ["level"] = Int(_asker["user"], "level", 1),
                ["item_id"] = open == null ? "" : Str(open, "item_id"), ["amount"] = new JsonArray(Int(ask, "got"), PIECE_NEED),
                ["support"] = new JsonArray(given == null ? 0 : (int)given, PIECE_SUPPORT_CAP), ["ctime"] = Int(ask, "ctime"),
                ["until"] = ask == null || Now() >= (long)ask["until"] ? 0 : (long)ask["until"],
            };
        }

        /// <summary>"self" (the player's own request) and "list" (the open requests of the player's friends).</summary>
        private JsonObject PieceLists(JsonObject _player)
        {
            string me = Fuid(_player);
            JsonObject rels = _player["relations"] as JsonObject ?? new JsonObject();
            var list = rels.Where(kv => (int)kv.Value == 2).Select(kv => mServer.Players.ByFuid(kv.Key))
                .Where(f => f != null && OpenAsk(f) != null).Select(f => (JsonNode)PieceCard(f, me)).ToArray();
            return new JsonObject { ["self"] = PieceCard(_player, me), ["list"] = new JsonArray(list) };
        }

        /// <summary>ask_piece_request {item_id}: a weapon material, once a day.</summary>
        private void AskPieces(Session _s, JsonNode _arg, string _raw)
        {
            string itemId = Str(_arg, "item_id");
            if (mItems == null) mItems = Table("item");
            JsonObject row;
            PieceReply(_s, "ask_piece_request", p =>
            {
                if (!mItems.TryGetValue(itemId, out row) || Int(row, "道具類別") != 2 || PieceState(p)[1].GetValue<int>() != 1) return null;
                p["piece_ask"] = new JsonObject { ["item_id"] = itemId, ["got"] = 0, ["ctime"] = Now(), ["until"] = Now() + PIECE_ASK_SECONDS, ["supporters"] = new JsonObject() };
                PieceState(p);
                return PieceLists(p);
            });
        }

        /// <summary>support_piece_request {fuid}: gives a friend's open request one piece from the backpack, for gold.</summary>
        private void SupportPieces(Session _s, JsonNode _arg, string _raw)
        {
            string fuid = Str(_arg, "fuid");
            PieceReply(_s, "support_piece_request", p =>
            {
                JsonObject asker = mServer.Players.ByFuid(fuid);
                if (asker == null || Relation(p, fuid) != 2) return null;
                JsonObject ask = OpenAsk(asker);
                if (ask == null) return "E0209";
                string me = Fuid(p), itemId = Str(ask, "item_id");
                JsonNode given = ask["supporters"][me];
                if (given != null && (int)given >= PIECE_SUPPORT_CAP) return "E0212";
                JsonObject backpack = (JsonObject)p["backpack"];
                string key = backpack.Where(kv => Str(kv.Value, "item_id") == itemId && Int(kv.Value, "item_num") > 0).Select(kv => kv.Key).FirstOrDefault();
                if (key == null) return null;
                backpack[key]["item_num"] = Int(backpack[key], "item_num") - 1;
                var changed = new JsonObject { [key] = backpack[key].DeepClone() };
                if (Int(backpack[key], "item_num") == 0) backpack.Remove(key);
                ask["got"] = Int(ask, "got") + 1;
                ask["supporters"][me] = (given == null ? 0 : (int)given) + 1;
                JsonArray gifts = (JsonArray)(asker["piece_gifts"] = asker["piece_gifts"] as JsonArray ?? new JsonArray());
                gifts.Add(new JsonObject { ["name"] = Str(p["user"], "name"), ["item_id"] = itemId, ["amount"] = 1 });
                PieceState(asker);
                p["user"]["money"][1] = (int)p["user"]["money"][1] + PIECE_SUPPORT_GOLD;
                var r = PieceLists(p);
                r["fuid"] = fuid;
                r["reward"] = new JsonArray(new JsonArray("gamoney", PIECE_SUPPORT_GOLD));
                r["backpack"] = changed;
                r["money"] = p["user"]["money"].DeepClone();
                return r;
            });
        }
    }
}
