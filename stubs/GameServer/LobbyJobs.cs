// Stand-in for the game server's handlers of more lobby jobs (not available): groceries, opening lucky bags and using vouchers, the
// monthly card, mission rewards, the leaderboard, the head icon reset, the app-update reward,
// invite codes, weapon renewal, skin exchange, the level-up notice after a game and the backpack refresh after a
// serial code, answered from the
// player's record in the shapes of ClientData's com_* handlers (ClientData.LobbyJobs.cs).
using System.Collections.Generic;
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
            mHandlers["weapon_cbuy_info"] = (s, a, raw) => { var r = Ok(); r["continue_info"] = RenewOffers(s.Player, Str(a, "id")); s.Send("weapon_cbuy_info", r.ToJsonString()); };
            mHandlers["weapon_cbuy"] = RenewWeapon;
            mHandlers["skin_exchange"] = SkinExchange;
            mHandlers["invite_download"] = InviteDownload;
            mHandlers["input_invite_code"] = InputInviteCode;
            foreach (string paid in new[] { "game_finish", "game_sweep" }) mHandlers[paid] = WithLevelUp(mHandlers[paid]);
            mHandlers["serial_code_to_reward"] = WithBackpackRefresh(mHandlers["serial_code_to_reward"]);
        }

        /// <summary>The renewal offers of a gun: the mall's sell plans of that weapon (days, -1 = for good), else for good at the table's price.</summary>
        private JsonArray RenewOffers(JsonObject _player, string _key)
        {
            if (mItems == null) mItems = Table("item");
            string id = Str(_player["backpack"][_key], "item_id");
            var offers = new JsonArray();
            foreach (JsonNode sell in _player["mall"].AsObject().SelectMany(c => c.Value.AsObject()).Where(m => Str(m.Value, "item_id") == id).SelectMany(m => m.Value["sell"].AsArray()))
                for (int t = 0; t < 2; t++)
                    if ((int)sell["price"][t] > 0) offers.Add(new JsonObject { ["money_type"] = t == 0 ? 2 : 1, ["price"] = (int)sell["price"][t], ["time_limit"] = Int(sell, "day") == 0 ? -1 : Int(sell, "day") });
            JsonObject row = mItems.GetValueOrDefault(id);
            if (offers.Count == 0 && row != null && Int(row, "購買單價1") > 0)
                offers.Add(new JsonObject { ["money_type"] = Int(row, "購買幣值1"), ["price"] = Int(row, "購買單價1"), ["time_limit"] = -1 });
            return offers;
        }

        /// <summary>weapon_cbuy {id, money_type (Currency), price, time_limit}: one of the offers; the gun's time grows, or it becomes for good.</summary>
        private void RenewWeapon(Session _s, JsonNode _arg, string _raw)
        {
            string key = Str(_arg, "id");
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                JsonNode offer = RenewOffers(p, key).FirstOrDefault(o => Int(o, "money_type") == Int(_arg, "money_type") && Int(o, "price") == Int(_arg, "price") && Int(o, "time_limit") == Int(_arg, "time_limit"));
                if (offer == null) return Fail("E0002");
                bool diamond = Int(offer, "money_type") == 2;
                if (!Pay(p, diamond ? 0 : 1, Int(offer, "price"))) return Fail(diamond ? "E0014" : "E0146");
                JsonNode gun = p["backpack"][key];
                int days = Int(offer, "time_limit");
                gun["left_type"] = days < 0 ? 0 : 1;
                // the gun ends at ctime + left_time: the days run on from that end, or from now once it has passed
                gun["left_time"] = days < 0 ? 0 : System.Math.Max(Int(gun, "ctime") + Int(gun, "left_time"), (int)Now()) + days * 86400 - Int(gun, "ctime");
                var r = Ok();
                r["backpack"] = new JsonObject { [key] = gun.DeepClone() };
                r["money"] = p["user"]["money"].DeepClone();
                return r;
            });
            _s.Send("weapon_cbuy", reply.ToJsonString());
        }

        /// <summary>skin_exchange {role, skin}: the skin's material (character_skin RequireMaterial, RequireCount) becomes the role's skin.</summary>
        private void SkinExchange(Session _s, JsonNode _arg, string _raw)
        {
            string role = Str(_arg, "role"), skin = Str(_arg, "skin");
            JsonObject row = Table("character_skin").Values.FirstOrDefault(r => Str(r, "RoleName") == role && Str(r, "SkinModel") == skin);
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                JsonObject skins = p["roles"][role] == null ? null : p["roles"][role]["skin"] as JsonObject;
                var changed = new JsonObject();
                if (row == null || skins == null || skins[skin] != null || !TakeItem(p, Str(row, "RequireMaterial"), Int(row, "RequireCount"), changed)) return Fail("E0002");
                skins[skin] = 0;
                var r = Ok();
                r["roles"] = new JsonObject { [role] = p["roles"][role].DeepClone() };
                r["backpack"] = changed;
                return r;
            });
            _s.Send("skin_exchange", reply.ToJsonString());
        }

        /// <summary>
        /// A reply that names the items but not their backpack entries (serial_code_to_reward) is followed by
        /// backpack_refresh {"backpack":[entry with its key as "id"]} of the entries it changed.
        /// </summary>
        private System.Action<Session, JsonNode, string> WithBackpackRefresh(System.Action<Session, JsonNode, string> _give)
        {
            return (s, a, raw) =>
            {
                string before = s.Player["backpack"].ToJsonString();
                _give(s, a, raw);
                JsonObject old = (JsonObject)JsonNode.Parse(before);
                var units = new JsonArray(s.Player["backpack"].AsObject().Where(kv => old[kv.Key] == null || old[kv.Key].ToJsonString() != kv.Value.ToJsonString())
                    .Select(kv => Unit(kv.Key, kv.Value)).ToArray());
                if (units.Count > 0) s.Send("backpack_refresh", new JsonObject { ["result"] = 1, ["backpack"] = units }.ToJsonString());
            };
        }

        /// <summary>A backpack entry as SBackpack_refresh reads it: its key as "id", item_type as whole numbers.</summary>
        private static JsonNode Unit(string _key, JsonNode _entry)
        {
            JsonNode u = _entry.DeepClone();
            u["id"] = _key;
            u["item_type"] = new JsonArray(u["item_type"].AsArray().Select(t => (JsonNode)(int.TryParse(t.ToString(), out int n) ? n : 0)).ToArray());
            return u;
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

        private const int INVITE_REWARD_DIAMONDS = 20, INVITE_MAX_TIMES = 10;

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
                if (owner == null || owner == p || Int(p["user"], "invite_code_used") == 1) return Fail("E0002");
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
                if (price <= 0 || amount < 1) return Fail("E0002");
                if (!Pay(p, moneyType, price)) return Fail(moneyType == 0 ? "E0014" : "E0146");
                var r = Ok();
                r["backpack"] = AddItem(p, Str(row, "Id"), amount, 0);
                r["money"] = p["user"]["money"].DeepClone();
                return r;
            });
            _s.Send("buy_grocery", reply.ToJsonString());
        }

        /// <summary>
        /// use_item {"id": backpack key[, "weapon_id"]}: one is used up. A chest or lucky bag (item_type [5, lucky bag id], the
        /// item's first constant) gives the luckybag table's content; a weapon voucher (category 14) gives the weapon named,
        /// one of the voucher's grade.
        /// </summary>
        private void UseItem(Session _s, JsonNode _arg, string _raw)
        {
            string key = Str(_arg, "id");
            if (mItems == null) mItems = Table("item");
            var bags = Table("luckybag");
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                JsonNode item = p["backpack"][key];
                JsonObject row, bag = null, weapon = null;
                if (item == null || Int(item, "item_num") < 1 || !mItems.TryGetValue(Str(item, "item_id"), out row)) return Fail("E0002");
                if (Int(row, "道具類別") == 5) bags.TryGetValue(Str(row, "道具常數1"), out bag);
                if (Int(row, "道具類別") == 14 && mItems.TryGetValue(Str(_arg, "weapon_id"), out weapon) && (Int(weapon, "道具類別") != 11 || Int(weapon, "品級") != Int(row, "品級"))) weapon = null;
                if (bag == null && weapon == null) return Fail("E0002");
                item["item_num"] = Int(item, "item_num") - 1;
                var changed = new JsonObject { [key] = item.DeepClone() };
                JsonArray content = bag != null ? bag["content"].AsArray() : new JsonArray(new JsonObject { ["Value"] = Str(weapon, "Id") });
                var items = new JsonArray();
                foreach (JsonNode c in content)
                {
                    AddItem(p, Str(c, "Value"), Int(c, "Amount", 1), Int(c, "ValidDays"), changed);
                    items.Add(new JsonArray(Str(c, "Value"), Int(c, "Amount", 1), Int(c, "ValidDays") * 86400));
                }
                if (Int(item, "item_num") == 0) p["backpack"].AsObject().Remove(key); // after the content took new keys, not this one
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
                if (mission == null || row == null || Int(mission, "reward") == 1 || Int(mission, "progress") < Int(mission, "target")) return Fail("E0002");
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
