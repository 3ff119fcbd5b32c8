// Stand-in for the game server's handlers of more lobby jobs (not available): groceries, opening lucky bags, the
// monthly card, mission rewards, the leaderboard, the head icon reset, the app-update reward, birthday, serial and
// invite codes, guest account binding (not logged in) and the level-up notice after a game, answered from the
// player's record in the shapes of ClientData's com_* handlers (ClientData.LobbyJobs.cs).
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal sealed partial class Commands
    {
        private void AddLobbyJobs()
        {
            mHandlers["buy_grocery"] = BuyGrocery;
            mHandlers["use_item"] = UseItem;
            mHandlers["vip_card"] = VipCard;
            mHandlers["get_mission_reward"] = MissionReward;
            mHandlers["ranking_list"] = (s, a, raw) => Ranking(s, "ranking_list", 0);
            mHandlers["ranking_list_by_group"] = (s, a, raw) => Ranking(s, "ranking_list_by_group", Int(a, "group"));
            mHandlers["reset_mugshot"] = ResetMugshot;
            mHandlers["update_app_reward"] = AppReward;
            mHandlers["ios_bill_done64"] = (s, a, raw) => s.Send("ios_bill_done64", Fail("E0001").ToJsonString());
            mHandlers["update_birthday"] = Birthday;
            mHandlers["serial_code_to_reward"] = SerialCode;
            mHandlers["invite_download"] = InviteDownload;
            mHandlers["input_invite_code"] = InputInviteCode;
            // the accounts to bind come from social sign-in, which is not logged in here
            mHandlers["do_guestID_bind"] = (s, a, raw) => s.Send("do_guestID_bind", new JsonArray(0, First(a), "", "not logged in").ToJsonString());
            mHandlers["do_guestID_switch"] = (s, a, raw) => s.Send("do_guestID_switch", new JsonArray(0, First(a), "", "not logged in").ToJsonString());
            foreach (string paid in new[] { "game_finish", "game_sweep" }) mHandlers[paid] = WithLevelUp(mHandlers[paid]);
            mHandlers["do_guestID_unbind"] = (s, a, raw) => s.Send("do_guestID_unbind", new JsonArray(0, First(a), "not bound").ToJsonString());
        }

        /// <summary>A game's pay that lifts the account level is followed by level_up {user:{level:[old,new], stamina:[old max, new max]}}.</summary>
        private System.Action<Session, JsonNode, string> WithLevelUp(System.Action<Session, JsonNode, string> _pay)
        {
            return (s, a, raw) =>
            {
                JsonNode user = s.Player["user"];
                int level = Int(user, "level", 1), stamina = (int)user["stamina"][2];
                _pay(s, a, raw);
                if (Int(user, "level", 1) == level) return;
                var up = new JsonObject { ["level"] = new JsonArray(level, Int(user, "level", 1)), ["stamina"] = new JsonArray(stamina, (int)user["stamina"][2]), ["unlock_mode"] = 0 };
                s.Send("level_up", new JsonObject { ["result"] = 1, ["user"] = up }.ToJsonString());
            };
        }

        private static string First(JsonNode _args)
        {
            return _args is JsonArray list && list.Count > 0 ? list[0].ToString() : "";
        }

        private const int INVITE_REWARD_DIAMONDS = 20, INVITE_MAX_TIMES = 10;

        /// <summary>update_birthday {"date":"yyyy/MM/dd"}: kept once; a second date is refused.</summary>
        private void Birthday(Session _s, JsonNode _arg, string _raw)
        {
            string date = Str(_arg, "date");
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                if (!System.DateTime.TryParse(date, out _) || Str(p["user"], "birthday").Length > 0) return Fail("E0001");
                p["user"]["birthday"] = date;
                return Ok();
            });
            _s.Send("update_birthday", reply.ToJsonString());
        }

        /// <summary>serial_code_to_reward {"serial_code"}: a code of data/serial_codes.json gives its items once a player.</summary>
        private void SerialCode(Session _s, JsonNode _arg, string _raw)
        {
            string code = Str(_arg, "serial_code").Trim().ToUpperInvariant();
            JsonNode codes = JsonNode.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(mServer.DataDir, "serial_codes.json")));
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                JsonObject used = (JsonObject)(p["serial_codes"] = p["serial_codes"] ?? new JsonObject());
                if (codes[code] == null || used[code] != null) return Fail("E0001");
                used[code] = Now();
                var changed = new JsonObject();
                var items = new JsonArray();
                foreach (JsonNode i in codes[code].AsArray())
                {
                    AddItem(p, i[0].ToString(), (int)i[1], 0, changed);
                    items.Add(new JsonObject { ["item_id"] = i[0].ToString(), ["item_num"] = (int)i[1], ["left_time"] = 0 });
                }
                // backpack_refresh lists the changed entries with their keys as "id" (SBackpack_refresh)
                var units = new JsonArray(changed.Select(kv => { var u = kv.Value.DeepClone(); u["id"] = kv.Key; return u; }).ToArray());
                _s.Send("backpack_refresh", new JsonObject { ["result"] = 1, ["backpack"] = units }.ToJsonString());
                var r = Ok();
                r["item"] = items;
                return r;
            });
            _s.Send("serial_code_to_reward", reply.ToJsonString());
        }

        /// <summary>invite_download: this player's invite code (made from the player id) and how often it was used.</summary>
        private void InviteDownload(Session _s, JsonNode _arg, string _raw)
        {
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                if (Str(p["user"], "invite_code").Length == 0) p["user"]["invite_code"] = "IX" + Str(p["user"], "fuid");
                var r = Ok();
                r["invite_code"] = Str(p["user"], "invite_code");
                r["used_times"] = Int(p, "invited");
                r["max_times"] = INVITE_MAX_TIMES;
                r["reward"] = new JsonArray(new JsonObject { ["item_id"] = "diamond", ["num"] = INVITE_REWARD_DIAMONDS, ["times"] = 1 });
                r["str"] = "";
                r["html"] = "";
                return r;
            });
            _s.Send("invite_download", reply.ToJsonString());
        }

        /// <summary>input_invite_code {"invite_code"}: another player's code, once; both get diamonds (the inviter up to its limit).</summary>
        private void InputInviteCode(Session _s, JsonNode _arg, string _raw)
        {
            string code = Str(_arg, "invite_code").Trim();
            JsonObject owner = mServer.Players.All().FirstOrDefault(o => code.Length > 0 && Str(o["user"], "invite_code") == code);
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                if (owner == null || owner == p || Int(p["user"], "invite_code_used") == 1) return Fail("E0001");
                p["user"]["invite_code_used"] = 1;
                p["user"]["money"][0] = (int)p["user"]["money"][0] + INVITE_REWARD_DIAMONDS;
                if (Int(owner, "invited") < INVITE_MAX_TIMES)
                {
                    owner["invited"] = Int(owner, "invited") + 1;
                    owner["user"]["money"][0] = (int)owner["user"]["money"][0] + INVITE_REWARD_DIAMONDS;
                }
                var r = Ok();
                r["money"] = p["user"]["money"].DeepClone();
                r["item"] = new JsonArray();
                return r;
            });
            _s.Send("input_invite_code", reply.ToJsonString());
        }

        private const int APP_UPDATE_DIAMONDS = 50;

        /// <summary>buy_grocery {item_id, money_type 0 diamond/1 gold, amount}: at the item table's price in its currency.</summary>
        private void BuyGrocery(Session _s, JsonNode _arg, string _raw)
        {
            if (mItems == null) mItems = Table("item");
            JsonObject row;
            mItems.TryGetValue(Str(_arg, "item_id"), out row);
            int amount = Int(_arg, "amount", 1), moneyType = Int(_arg, "money_type");
            // 購買幣值 names the Currency (1 gold, 2 diamond)
            int price = row == null || Int(row, "購買幣值1") != (moneyType == 0 ? 2 : 1) ? -1 : Int(row, "購買單價1") * amount;
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                if (price <= 0 || amount < 1) return Fail("E0001");
                if (!Pay(p, moneyType, price)) return Fail(moneyType == 0 ? "E0014" : "E0146");
                var r = Ok();
                r["backpack"] = AddItem(p, Str(row, "Id"), amount, 0);
                r["money"] = p["user"]["money"].DeepClone();
                return r;
            });
            _s.Send("buy_grocery", reply.ToJsonString());
        }

        /// <summary>use_item {"id": backpack key}: a lucky bag (luckybag table) is used up and its content goes into the backpack.</summary>
        private void UseItem(Session _s, JsonNode _arg, string _raw)
        {
            string key = Str(_arg, "id");
            var bags = Table("luckybag");
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                JsonNode item = p["backpack"][key];
                JsonObject bag;
                if (item == null || Int(item, "item_num") < 1 || !bags.TryGetValue(Str(item, "item_id"), out bag)) return Fail("E0001");
                item["item_num"] = Int(item, "item_num") - 1;
                var changed = new JsonObject { [key] = item.DeepClone() };
                if (Int(item, "item_num") == 0) p["backpack"].AsObject().Remove(key);
                var items = new JsonArray();
                foreach (JsonNode c in bag["content"].AsArray())
                {
                    AddItem(p, Str(c, "Value"), Int(c, "Amount", 1), Int(c, "ValidDays"), changed);
                    items.Add(new JsonArray(Str(c, "Value"), Int(c, "Amount", 1), Int(c, "ValidDays") * 86400));
                }
                var r = Ok();
                r["item_id"] = Str(item, "item_id");
                r["items"] = items;
                r["backpack"] = changed;
                r["money"] = p["user"]["money"].DeepClone();
                return r;
            });
            _s.Send("use_item", reply.ToJsonString());
        }

        /// <summary>vip_card: the monthly card the record holds; one that has ended is taken off.</summary>
        private void VipCard(Session _s, JsonNode _arg, string _raw)
        {
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                JsonObject card = p["user"]["vipcard"] as JsonObject;
                if (card != null && Int(card, "until_time") <= Now()) p["user"].AsObject().Remove("vipcard");
                card = p["user"]["vipcard"] as JsonObject;
                var r = Ok();
                r["card"] = Str(card, "card");
                r["product_id"] = Str(card, "product_id");
                r["until_time"] = Int(card, "until_time");
                return r;
            });
            _s.Send("vip_card", reply.ToJsonString());
        }

        /// <summary>get_mission_reward {"mission_id"}: a finished mission's rewards (mission table) once; an unfinished one is refused.</summary>
        private void MissionReward(Session _s, JsonNode _arg, string _raw)
        {
            string id = Str(_arg, "mission_id");
            JsonObject row;
            Table("mission").TryGetValue(id, out row);
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                JsonNode mission = p["mission"][id];
                if (mission == null || row == null || Int(mission, "reward") == 1 || Int(mission, "progress") < Int(mission, "target")) return Fail("E0001");
                var items = new JsonArray();
                var changed = new JsonObject();
                for (int i = 1; i <= 3; i++)
                {
                    int type = Int(row, "獎勵類型" + i), count = Int(row, "數量" + i);
                    if (type == 1 || type == 2) p["user"]["money"][type - 1] = (int)p["user"]["money"][type - 1] + count; // RewardType: 1 diamond, 2 gold
                    if (type == 3 || type == 4) AddItem(p, Str(row, "獎勵參數" + i), count, 0, changed);
                    if (type != 0) items.Add(new JsonArray(type > 2 ? Str(row, "獎勵參數" + i) : type.ToString(), count, 0));
                }
                mission["reward"] = 1;
                var r = Ok();
                r["mission"] = mission.DeepClone();
                r["items"] = items;
                r["backpack"] = changed;
                r["money"] = p["user"]["money"].DeepClone();
                return r;
            });
            _s.Send("get_mission_reward", reply.ToJsonString());
        }

        /// <summary>The named players ranked by score within their tier (rank.group); ranking_list adds the season and this player's entry.</summary>
        private void Ranking(Session _s, string _name, int _group)
        {
            var entries = mServer.Players.All().Where(o => Str(o["user"], "name").Length > 0 || o == _s.Player)
                .Select(o => new JsonObject
                {
                    ["fuid"] = Str(o["user"], "fuid"), ["name"] = Str(o["user"], "name"), ["level"] = Int(o["user"], "level", 1),
                    ["role"] = o["roles"].AsObject().Select(r => r.Key).FirstOrDefault() ?? "", ["group"] = Int(o["rank"], "group", 1),
                    ["score"] = Int(o["rank"], "score"), ["higher"] = 0, ["lower"] = 0,
                }).ToList();
            var lists = new JsonObject();
            foreach (var tier in entries.GroupBy(e => (int)e["group"]).Where(g => _group == 0 || g.Key == _group))
            {
                int rank = 0;
                var list = new JsonArray();
                foreach (JsonObject e in tier.OrderByDescending(e => (int)e["score"])) { e["rank"] = ++rank; list.Add(e.DeepClone()); }
                lists[tier.Key.ToString()] = list;
            }
            var r = Ok();
            long week = Now() - Now() % (7 * 86400);
            r["start_time"] = week;
            r["end_time"] = week + 7 * 86400;
            r["update_time"] = Now();
            r["list"] = lists;
            if (_group == 0)
            {
                string me = Str(_s.Player["user"], "fuid");
                r["season"] = 1;
                r["promote_score"] = Int(_s.Player["rank"], "next_score");
                r["me"] = lists.SelectMany(l => l.Value.AsArray()).First(e => Str(e, "fuid") == me).DeepClone();
            }
            _s.Send(_name, r.ToJsonString());
        }

        private void ResetMugshot(Session _s, JsonNode _arg, string _raw)
        {
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                p["user"]["mugshot"] = new JsonObject { ["customized"] = 0, ["url"] = "" };
                var r = Ok();
                r["mugshot"] = p["user"]["mugshot"].DeepClone();
                return r;
            });
            _s.Send("reset_mugshot", reply.ToJsonString());
        }

        /// <summary>update_app_reward {"version"}: diamonds once per app version (E0280 once taken).</summary>
        private void AppReward(Session _s, JsonNode _arg, string _raw)
        {
            string version = Str(_arg, "version");
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                if (version.Length == 0 || Str(p, "app_reward") == version) return Fail("E0280");
                p["app_reward"] = version;
                p["user"]["money"][0] = (int)p["user"]["money"][0] + APP_UPDATE_DIAMONDS;
                var r = Ok();
                r["money"] = p["user"]["money"].DeepClone();
                return r;
            });
            _s.Send("update_app_reward", reply.ToJsonString());
        }
    }
}
