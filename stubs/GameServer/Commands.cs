// Stand-in for the game server's command handlers (not available): the client's socket commands (ClientData,
// Login2, the lobby pages) answered from the player's record (PlayerState.cs) and the design tables the client
// loads too (data/data/*.gs). Replies have the shapes of ClientData's com_* handlers. Payment answers "unpaid";
// unknown commands are logged and get no answer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal sealed partial class Commands
    {
        private readonly Server mServer;
        private readonly Dictionary<string, Action<Session, JsonNode, string>> mHandlers;
        private Dictionary<string, JsonObject> mItems;

        // the handlers of each group of the lobby's pages, in files of their own
        partial void AddMembersPages();
        partial void AddCommunityPages();
        partial void AddSettingsPages();
        partial void AddGuildPages();
        partial void AddBattlePages();
        partial void AddSinglePlayPages();

        public Commands(Server _server)
        {
            mServer = _server;
            mHandlers = new Dictionary<string, Action<Session, JsonNode, string>>
            {
                { "_ping", (s, a, raw) => s.Send("_pong") },
                { "_PONG", (s, a, raw) => { } },
                { "!ping", (s, a, raw) => { } },
                { "login", Login },
                { "get_player_initial_data", (s, a, raw) => InitialData(s) },
                { "delete_user", DeleteUser },
                { "set_tutorial", SetTutorial },
                { "rename", Rename },
                { "news", (s, a, raw) => s.Send("news", News()) },
                { "news_v2", (s, a, raw) => s.Send("news_v2", News()) },
                { "get_fb_notify_invite", (s, a, raw) => s.Send("get_fb_notify_invite", new JsonObject { ["canInvite"] = 0, ["maxInvite"] = 0, ["gmoney"] = 0, ["show"] = 0 }.ToJsonString()) },
                { "update_location", (s, a, raw) => Keep(s, "location", a) },
                { "set_guide", (s, a, raw) => mServer.Players.Change(s.Player, p => p["user"]["guide"][Str(a, "step")] = 1) },
                { "random_name", RandomName },
                { "mission_list", (s, a, raw) => { var r = Ok(); r["mission_list"] = new JsonArray(s.Player["mission"].AsObject().Select(m => m.Value.DeepClone()).ToArray()); s.Send("mission_list", r.ToJsonString()); } },
                { "player_data", PlayerData },
                { "ch_public", (s, a, raw) => Chat(s, a, 1) },
                { "ch_private", (s, a, raw) => Chat(s, a, 2) },
                { "ch_team", (s, a, raw) => Chat(s, a, 3) },
                { "send_mail", SendMail },
                { "wallet", (s, a, raw) => { var r = Ok(); r["money"] = s.Player["user"]["money"].DeepClone(); s.Send("wallet", r.ToJsonString()); } },
                { "buy_gamoney_ask", (s, a, raw) => s.Send("buy_gamoney_ask", new JsonObject { ["result"] = 1, ["get_gamoney"] = GOLD_FOR_DIAMONDS, ["diamond_cost"] = DIAMONDS_FOR_GOLD }.ToJsonString()) },
                { "buy_gamoney", BuyGold },
                { "play_gasha", PlayGacha },
                { "trigger_weapon_lock", WeaponLock },
                { "do_guestID_bind", (s, a, raw) => NotSignedIn(s, "do_guestID_bind", a, 4) },
                { "do_guestID_switch", (s, a, raw) => NotSignedIn(s, "do_guestID_switch", a, 4) },
                { "update_birthday", (s, a, raw) => { Keep(s, "birthday", a); s.Send("update_birthday", (Str(a, "date").Length > 0 ? Ok() : Fail("E0002")).ToJsonString()); } },
                { "invite_list", (s, a, raw) => { var r = Ok(); r["friend"] = new JsonArray(FriendList(s.Player).Where(f => (int)f["relationship"] == 2 && (int)f["online"] == 1).Select(f => f.DeepClone()).ToArray()); s.Send("invite_list", r.ToJsonString()); } },
                { "hinetPing", (s, a, raw) => { } },
                { "proxyPing", (s, a, raw) => { } },
                { "appGoBackground", (s, a, raw) => { } },
                { "appGoForeground", (s, a, raw) => { } },
                { "get_friend_list", (s, a, raw) => Friends(s, "get_friend_list", null) },
                { "recommend_friend", Recommend },
                { "invite_friend", (s, a, raw) => Friends(s, "invite_friend", mServer.Players.ByFuid(Str(a, "fuid")), (me, other, rel) => rel == 0 ? 2 : rel < 0 ? 1 : -9) },
                { "invite_friend_by_name", (s, a, raw) => Friends(s, "invite_friend_by_name", mServer.Players.ByName(Str(a, "fname")), (me, other, rel) => rel == 0 ? 2 : rel < 0 ? 1 : -9) },
                { "accept_friend", (s, a, raw) => Friends(s, "accept_friend", mServer.Players.ByFuid(Str(a, "fuid")), (me, other, rel) => rel == 0 ? 2 : -9) },
                { "reject_friend", (s, a, raw) => Friends(s, "reject_friend", mServer.Players.ByFuid(Str(a, "fuid")), (me, other, rel) => rel == 0 ? -1 : -9) },
                { "del_friend", (s, a, raw) => Friends(s, "del_friend", mServer.Players.ByFuid(Str(a, "fuid")), (me, other, rel) => rel == 2 ? -1 : -9) },
                { "accept_all_friend", (s, a, raw) => AllInvites(s, "accept_all_friend", 2) },
                { "reject_all_friend", (s, a, raw) => AllInvites(s, "reject_all_friend", -1) },
                { "enhance", Enhance },
                { "reinforce", Reinforce },
                { "weapon_exchange", WeaponExchange },
                { "serial_code_to_reward", SerialCode },
                { "upgrade_skill", UpgradeSkill },
                { "buy_stamina_ask", BuyStaminaAsk },
                { "buy_stamina", BuyStamina },
                { "sell_item", SellItem },
                { "equip_weapon", EquipWeapon },
                { "change_skin", ChangeSkin },
                { "mall_buy", MallBuy },
                { "get_mail_detail", MailDetail },
                { "get_mail_reward", MailReward },
                { "del_mail", DeleteMail },
                { "daily_check_in", DailyCheckIn },
                { "request_bill_options", (s, a, raw) => s.Send("set_bill_options", new JsonArray(Table("iap").Keys.Select(k => (JsonNode)k).ToArray()).ToJsonString()) },
                { "team_create", TeamCreate },
                { "team_start", TeamStart },
                { "member_invite", (s, a, raw) => MemberInvite(s, "member_invite", o => Str(o.Player["user"], "fuid") == Str(a, "fuid")) },
                { "member_invite_by_name", (s, a, raw) => MemberInvite(s, "member_invite_by_name", o => Str(o.Player["user"], "name") == Str(a, "name")) },
                { "team_join", (s, a, raw) => TeamJoin(s, a, "team_join") },
                { "join_team_by_invite_code", (s, a, raw) => TeamJoin(s, a, "join_team_by_invite_code") },
                { "waiting_cancel", (s, a, raw) => CancelWait(s, "waiting_cancel") },
                { "match_cancel", (s, a, raw) => CancelWait(s, "match_cancel") },
                { "player_set", (s, a, raw) => { if (s.Room != null) { s.Room.Set(s, a); SendTeamInfo(s.Room); } } },
                { "ready_start", ReadyStart },
                { "start_loading", StartLoading },
                { "loading_progress", (s, a, raw) => { if (s.Room != null) s.Room.Others(s, "loading_progress", new JsonObject { [s.Room.RidOf(s).ToString()] = a == null || a["progress"] == null ? 0 : a["progress"].DeepClone() }); } },
                { "loading_complete", (s, a, raw) => AllThen(s, "loaded", m => m.Send("scene_transition", Ok().ToJsonString())) },
                { "scene_transition", (s, a, raw) => { } },
                { "player_info", PlayerInfo },
                { "backToLobby", (s, a, raw) => { if (s.Room != null) s.Room.Leave(s); s.Send("backToLobby", Ok().ToJsonString()); } },
                { "game_finish", GameFinish },
                { "game_sweep", GameSweep },
            };
            AddGuildHandlers();
            AddLobbyJobs();
            AddSocialJobs();
            AddStore();
            AddBattles();
            AddMisc();
            AddRoomJobs();
            AddBattleEvents();
            AddMembersPages();
            AddCommunityPages();
            AddSettingsPages();
            AddGuildPages();
            AddBattlePages();
            AddSinglePlayPages();
        }

        public void Handle(Session _session, string _name, string _arg)
        {
            Action<Session, JsonNode, string> handler;
            if (!mHandlers.TryGetValue(_name, out handler))
            {
                Server.Log("unknown command " + _name + " " + _arg);
                return;
            }
            if (_session.Player == null && _name != "login" && _name[0] != '_' && _name[0] != '!')
            {
                Server.Log("not logged in: " + _name);
                return;
            }
            JsonNode arg = null;
            try { arg = _arg.Length > 0 && (_arg[0] == '{' || _arg[0] == '[') ? JsonNode.Parse(_arg) : null; }
            catch (Exception) { }
            try { handler(_session, arg, _arg); }
            catch (Exception e) { Server.Log(_name + " failed: " + e.Message); }
        }

        private static JsonObject Ok()
        {
            return new JsonObject { ["result"] = 1 };
        }

        private static JsonObject Fail(string _err)
        {
            return new JsonObject { ["result"] = 0, ["err"] = _err };
        }

        private static string Str(JsonNode _node, string _key, string _default = "")
        {
            JsonNode v = _node == null ? null : _node[_key];
            return v == null ? _default : v.ToString();
        }

        private static int Int(JsonNode _node, string _key, int _default = 0)
        {
            int v;
            return int.TryParse(Str(_node, _key, null), out v) ? v : _default;
        }

        private static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>A design table's rows by Id, read from the same bundle file the client loads.</summary>
        private Dictionary<string, JsonObject> Table(string _name)
        {
            string file = Path.Combine(mServer.DataDir, "data", _name.ToLowerInvariant() + ".gs");
            var rows = new Dictionary<string, JsonObject>();
            if (!File.Exists(file)) return rows;
            JsonObject bundle = (JsonObject)JsonNode.Parse(File.ReadAllText(file));
            foreach (var asset in bundle)
                foreach (JsonNode row in (JsonArray)asset.Value["Content"])
                    rows[(string)row["Id"]] = (JsonObject)row;
            return rows;
        }

        // ---- login ----

        /// <summary>login {type, uuid, account, session_key, ver, args}: the device id names the account.</summary>
        private void Login(Session _s, JsonNode _arg, string _raw)
        {
            string account = Str(_arg, "uuid");
            if (account == string.Empty) account = Str(_arg, "account");
            if (account == string.Empty) account = Guid.NewGuid().ToString("N");
            if (mServer.RefuseLogin || account == "refused")
            {
                Server.Log("login refused: " + account);
                _s.Send("login", Fail("C0005").ToJsonString());
                return;
            }
            _s.Account = account;
            _s.Player = mServer.Players.Find(account, NewPlayer());
            var reply = Ok();
            reply["account"] = account;
            reply["session_key"] = mServer.Players.NewSession(account);
            reply["review"] = 0;
            _s.Send("login", reply.ToJsonString());
            _s.Tcp.SetReconnectKey(_s);
            Server.Log("login " + account + " as " + _s.Player["user"]["name"]);
        }

        /// <summary>A new player's record (data/new_player.json), starting at the tutorial step the server setting names.</summary>
        private string NewPlayer()
        {
            JsonNode player = JsonNode.Parse(File.ReadAllText(Path.Combine(mServer.DataDir, "new_player.json")));
            if (mServer.NewPlayerTutorial >= 0) player["user"]["tutorial"] = mServer.NewPlayerTutorial;
            return player.ToJsonString();
        }

        private void InitialData(Session _s)
        {
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                Regain(p);
                return (JsonObject)p.DeepClone();
            });
            reply["result"] = 1;
            reply["server_time"] = Now();
            reply["friend"] = mServer.Players.Change(_s.Player, p => FriendList(p));
            _s.Send("get_player_initial_data", reply.ToJsonString());
        }

        private const int STAMINA_SECONDS = 360;

        /// <summary>
        /// What time gives back: a point of stamina every STAMINA_SECONDS up to the cap (stamina is [now, seconds to the
        /// next point, cap]), and a new day's attendance reward once the last one was taken on an earlier day.
        /// </summary>
        private static void Regain(JsonObject _player)
        {
            JsonArray stamina = (JsonArray)_player["user"]["stamina"];
            long now = Now(), since = _player["stamina_at"] == null ? now : (long)_player["stamina_at"];
            int points = (int)((now - since) / STAMINA_SECONDS);
            if ((int)stamina[0] >= (int)stamina[2]) since = now;
            else
            {
                stamina[0] = Math.Min((int)stamina[2], (int)stamina[0] + points);
                since += points * STAMINA_SECONDS;
            }
            _player["stamina_at"] = since;
            stamina[1] = (int)stamina[0] >= (int)stamina[2] ? 0 : (int)(STAMINA_SECONDS - (now - since));
            JsonNode att = _player["attendance"];
            string today = DateTime.UtcNow.ToString("yyyyMMdd");
            if (Int(att, "got") == 1 && Str(att, "day") != today)
            {
                int days = att["days"].AsObject().Count;
                att["index"] = days == 0 ? 0 : (Int(att, "index") + 1) % days;
                att["got"] = 0;
            }
        }

        /// <summary>delete_user: the record starts over; the login flow then gets the new player's data.</summary>
        private void DeleteUser(Session _s, JsonNode _arg, string _raw)
        {
            mServer.Players.Delete(_s.Account);
            _s.Player = mServer.Players.Find(_s.Account, NewPlayer());
            InitialData(_s);
        }

        private void SetTutorial(Session _s, JsonNode _arg, string _raw)
        {
            int step = Int(_arg, "step", -1);
            if (step < 0)
            {
                _s.Send("set_tutorial", Fail("E0002").ToJsonString());
                return;
            }
            mServer.Players.Change(_s.Player, p => p["user"]["tutorial"] = step);
            var reply = Ok();
            reply["step"] = step;
            _s.Send("set_tutorial", reply.ToJsonString());
        }

        /// <summary>rename {"name"}: the first name is free (it is chosen in the tutorial), a later one takes a rename ticket.</summary>
        private void Rename(Session _s, JsonNode _arg, string _raw)
        {
            string name = Str(_arg, "name").Trim();
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                JsonObject user = (JsonObject)p["user"];
                bool first = Str(user, "name").Length == 0;
                if (name.Length == 0 || name.Length > 12) return Fail("E0048");
                if (!first && (int)user["money"][2] < 1) return Fail("E0147");
                if (!first) user["money"][2] = (int)user["money"][2] - 1;
                user["name"] = name;
                var r = Ok();
                r["name"] = name;
                r["money"] = user["money"].DeepClone();
                return r;
            });
            _s.Send("rename", reply.ToJsonString());
        }

        /// <summary>The news list of data/news.json (news and news_v2 share it).</summary>
        private string News()
        {
            var r = Ok();
            r["list"] = JsonNode.Parse(File.ReadAllText(Path.Combine(mServer.DataDir, "news.json")));
            return r.ToJsonString();
        }

        /// <summary>Keeps what the client reports (settings, location) in the player's record; no reply.</summary>
        private void Keep(Session _s, string _key, JsonNode _arg)
        {
            if (_arg != null) mServer.Players.Change(_s.Player, p => p[_key] = _arg.DeepClone());
        }

        private static readonly string[] NAME_PARTS = { "Swift", "Iron", "Silent", "Red", "Lucky", "Night", "Fox", "Hawk", "Wolf", "Bear", "Storm", "Blade" };

        private void RandomName(Session _s, JsonNode _arg, string _raw)
        {
            var names = new JsonArray();
            for (int i = 0; i < 3; i++)
                names.Add(NAME_PARTS[Random.Shared.Next(6)] + NAME_PARTS[6 + Random.Shared.Next(6)] + Random.Shared.Next(10)); // at most 12 letters, as rename takes them
            var r = Ok();
            r["name"] = names;
            _s.Send("random_name", r.ToJsonString());
        }

        /// <summary>player_data {"fuid"}: another player's card, from that player's record.</summary>
        private void PlayerData(Session _s, JsonNode _arg, string _raw)
        {
            JsonObject other = mServer.Players.ByFuid(Str(_arg, "fuid"));
            if (other == null)
            {
                _s.Send("player_data", Fail("E0002").ToJsonString());
                return;
            }
            JsonObject r = mServer.Players.Change(other, p =>
            {
                JsonNode user = p["user"];
                var roles = new JsonArray();
                foreach (var kv in p["roles"].AsObject())
                {
                    JsonNode gun = p["backpack"][Str(kv.Value, "gun")];
                    string skin = kv.Value["skin"].AsObject().Where(k => (int)k.Value == 1).Select(k => k.Key).FirstOrDefault() ?? "";
                    roles.Add(new JsonObject { ["role"] = kv.Key, ["id"] = Str(kv.Value, "role_id"), ["level"] = Int(kv.Value, "level"), ["exp"] = Int(kv.Value, "exp"),
                        ["arm"] = Int(kv.Value, "arm"), ["skin"] = skin, ["weapon_id"] = Str(gun, "item_id"), ["weapon_level"] = Int(gun == null ? null : gun["item_extra"], "level", 1) });
                }
                var o = Ok();
                foreach (string k in new[] { "fuid", "name", "level", "exp", "mugshot", "record" }) o[k] = user[k] == null ? null : user[k].DeepClone();
                o["rank"] = p["rank"].DeepClone();
                o["roles"] = roles;
                return o;
            });
            _s.Send("player_data", r.ToJsonString());
        }

        // ---- friends: each record keeps "relations" {fuid: 0 invited by them, 1 invited by me, 2 friends} ----

        private static int Relation(JsonObject _player, string _fuid)
        {
            JsonNode rel = _player["relations"] == null ? null : _player["relations"][_fuid];
            return rel == null ? -1 : (int)rel;
        }

        /// <summary>Sets the relation both ways (the other side sees an invitation from the inviter); -1 removes it.</summary>
        private void Relate(JsonObject _me, JsonObject _other, int _mine)
        {
            string myFuid = Str(_me["user"], "fuid"), otherFuid = Str(_other["user"], "fuid");
            int theirs = _mine == 1 ? 0 : _mine;
            foreach (var (p, fuid, rel) in new[] { (_me, otherFuid, _mine), (_other, myFuid, theirs) })
            {
                JsonObject rels = (JsonObject)(p["relations"] = p["relations"] ?? new JsonObject());
                if (rel < 0) rels.Remove(fuid);
                else rels[fuid] = rel;
            }
        }

        /// <summary>The friend list of a record, as get_player_initial_data's "friend" and the friend replies carry it.</summary>
        private JsonArray FriendList(JsonObject _player)
        {
            var list = new JsonArray();
            JsonObject rels = _player["relations"] as JsonObject;
            if (rels == null) return list;
            foreach (var kv in rels)
            {
                JsonObject other = mServer.Players.ByFuid(kv.Key);
                if (other != null) list.Add(FriendCard(other, (int)kv.Value));
            }
            return list;
        }

        private JsonObject FriendCard(JsonObject _other, int _relation)
        {
            JsonNode user = _other["user"];
            string fuid = Str(user, "fuid");
            return new JsonObject
            {
                ["fuid"] = fuid, ["name"] = Str(user, "name"), ["level"] = Int(user, "level", 1), ["arm"] = 0,
                ["role"] = _other["roles"].AsObject().Select(r => r.Key).FirstOrDefault() ?? "", ["distance"] = 0,
                ["online"] = mServer.Online().Any(o => o.Player != null && Str(o.Player["user"], "fuid") == fuid) ? 1 : 0,
                ["relationship"] = _relation, ["last_login_time"] = 0,
            };
        }

        /// <summary>A friend command on another player: the rule maps (me, them, my relation) to my new relation, -9 = not allowed.</summary>
        private void Friends(Session _s, string _name, JsonObject _other, Func<JsonObject, JsonObject, int, int> _rule = null)
        {
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                if (_rule != null)
                {
                    if (_other == null || _other == p) return Fail("E0002");
                    int mine = _rule(p, _other, Relation(p, Str(_other["user"], "fuid")));
                    if (mine == -9) return Fail("E0002");
                    Relate(p, _other, mine);
                }
                var r = Ok();
                r["friend"] = FriendList(p);
                return r;
            });
            _s.Send(_name, reply.ToJsonString());
        }

        private void AllInvites(Session _s, string _name, int _to)
        {
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                JsonObject rels = p["relations"] as JsonObject;
                foreach (string fuid in rels == null ? new List<string>() : rels.Where(kv => (int)kv.Value == 0).Select(kv => kv.Key).ToList())
                {
                    JsonObject other = mServer.Players.ByFuid(fuid);
                    if (other != null) Relate(p, other, _to);
                }
                var r = Ok();
                r["friend"] = FriendList(p);
                return r;
            });
            _s.Send(_name, reply.ToJsonString());
        }

        /// <summary>recommend_friend: other players this one has no relation with, online ones first.</summary>
        private void Recommend(Session _s, JsonNode _arg, string _raw)
        {
            var r = Ok();
            r["friend"] = new JsonArray(mServer.Players.All().Where(o => o != _s.Player && Relation(_s.Player, Str(o["user"], "fuid")) < 0 && Str(o["user"], "name").Length > 0)
                .Select(o => FriendCard(o, -1)).OrderByDescending(c => (int)c["online"]).Take(10).Cast<JsonNode>().ToArray());
            _s.Send("recommend_friend", r.ToJsonString());
        }

        /// <summary>
        /// enhance {"id": gun's backpack key, "ability": {material key: count}}: each weapon material gives its
        /// experience (the item's second constant) for the gun's upgrade price in gold apiece; levels follow the
        /// weapon_level table up to the cap.
        /// </summary>
        private void Enhance(Session _s, JsonNode _arg, string _raw)
        {
            string key = Str(_arg, "id");
            if (mItems == null) mItems = Table("item");
            JsonObject levels = Table("weapon_level").Values.FirstOrDefault();
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                JsonObject backpack = (JsonObject)p["backpack"];
                JsonNode gun = backpack[key];
                JsonObject use = _arg == null ? null : _arg["ability"] as JsonObject;
                JsonObject gunRow;
                if (gun == null || (int)gun["item_type"][0] != 11 || use == null || use.Count == 0 || !mItems.TryGetValue(Str(gun, "item_id"), out gunRow)) return Fail("E0002");
                int exp = 0, count = 0;
                foreach (var kv in use)
                {
                    JsonNode part = backpack[kv.Key];
                    JsonObject row;
                    int n = (int)kv.Value;
                    if (part == null || n < 1 || Int(part, "item_num") < n || !mItems.TryGetValue(Str(part, "item_id"), out row) || Int(row, "道具類別") != 2) return Fail("E0002");
                    exp += Int(row, "道具常數2") * n;
                    count += n;
                }
                if (!Pay(p, 1, Int(gunRow, "升級價格") * count)) return Fail("E0146");
                var changed = new JsonObject();
                foreach (var kv in use)
                {
                    backpack[kv.Key]["item_num"] = Int(backpack[kv.Key], "item_num") - (int)kv.Value;
                    changed[kv.Key] = backpack[kv.Key].DeepClone();
                    if (Int(backpack[kv.Key], "item_num") == 0) backpack.Remove(kv.Key);
                }
                // as the upgrade page counts it: Levels[n].exp is what level n takes, the gun keeps the rest of its
                // experience, and the cap is the rank's (star table) and the gun's
                JsonObject extra = (JsonObject)(gun["item_extra"] = gun["item_extra"] as JsonObject ?? new JsonObject());
                JsonArray steps = levels == null ? new JsonArray() : levels["Levels"].AsArray();
                int level = Int(extra, "level", 1), left = Int(extra, "exp") + exp, cap = Math.Max(Int(gunRow, "等級上限"), 1);
                JsonObject star;
                if (Table("star").TryGetValue(Str(gun, "item_id"), out star))
                    cap = Math.Min(cap, star["Info"].AsArray().Select(i => Int(i, "Level")).Where(l => l >= level).DefaultIfEmpty(cap).Min());
                while (level + 1 < steps.Count && level < cap && left >= Int(steps[level + 1], "exp"))
                {
                    left -= Int(steps[level + 1], "exp");
                    level++;
                }
                extra["level"] = level;
                extra["exp"] = left;
                changed[key] = gun.DeepClone();
                var r = Ok();
                r["backpack"] = changed;
                r["money"] = p["user"]["money"].DeepClone();
                return r;
            });
            _s.Send("enhance", reply.ToJsonString());
        }

        /// <summary>Takes a count of an item from the backpack into the changed entries; false when there are not enough.</summary>
        private static bool TakeItem(JsonObject _player, string _itemId, int _count, JsonObject _changed)
        {
            JsonObject backpack = (JsonObject)_player["backpack"];
            string key = backpack.Where(kv => Str(kv.Value, "item_id") == _itemId && Int(kv.Value, "item_num") >= _count).Select(kv => kv.Key).FirstOrDefault();
            if (key == null) return false;
            backpack[key]["item_num"] = Int(backpack[key], "item_num") - _count;
            _changed[key] = backpack[key].DeepClone();
            if (Int(backpack[key], "item_num") == 0) backpack.Remove(key);
            return true;
        }

        /// <summary>
        /// reinforce {"id": gun's backpack key}: a rank up for the gold and materials of the star table's entry for the
        /// gun's level (the smallest entry level that reaches it, as the upgrade page reads it).
        /// </summary>
        private void Reinforce(Session _s, JsonNode _arg, string _raw)
        {
            string key = Str(_arg, "id");
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                JsonNode gun = p["backpack"][key];
                JsonObject star;
                if (gun == null || (int)gun["item_type"][0] != 11 || !Table("star").TryGetValue(Str(gun, "item_id"), out star)) return Fail("E0002");
                JsonObject extra = (JsonObject)(gun["item_extra"] = gun["item_extra"] as JsonObject ?? new JsonObject());
                int level = Int(extra, "level", 1);
                JsonNode info = star["Info"].AsArray().Where(i => Int(i, "Level") >= level).OrderBy(i => Int(i, "Level")).FirstOrDefault();
                if (info == null) return Fail("E0002");
                JsonObject before = (JsonObject)p.DeepClone(), changed = new JsonObject();
                bool ok = Pay(p, 1, Int(info, "Gold"));
                foreach (JsonNode m in info["RequireMaterials"].AsArray())
                    ok = ok && TakeItem(p, Str(m, "Id"), Int(m, "Require"), changed);
                if (!ok)
                {
                    foreach (var kv in before) p[kv.Key] = kv.Value.DeepClone();
                    return Fail((int)p["user"]["money"][1] < Int(info, "Gold") ? "E0146" : "E0002");
                }
                gun = p["backpack"][key];
                gun["item_extra"]["reinforce"] = Int(gun["item_extra"], "reinforce") + 1;
                changed[key] = gun.DeepClone();
                var r = Ok();
                r["backpack"] = changed;
                r["money"] = p["user"]["money"].DeepClone();
                return r;
            });
            _s.Send("reinforce", reply.ToJsonString());
            if (Int(reply, "result") == 1) _s.Send("wallet", new JsonObject { ["result"] = 1, ["money"] = reply["money"].DeepClone() }.ToJsonString()); // com_reinforce reads the backpack only
        }

        /// <summary>weapon_exchange {"item_id": weapon}: a weapon open to exchange, for the count of its pieces the item table names.</summary>
        private void WeaponExchange(Session _s, JsonNode _arg, string _raw)
        {
            if (mItems == null) mItems = Table("item");
            JsonObject row;
            mItems.TryGetValue(Str(_arg, "item_id"), out row);
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                var changed = new JsonObject();
                if (row == null || Int(row, "是否開放兌換") != 1 || !TakeItem(p, Str(row, "兌換道具編號"), Int(row, "所需數量"), changed)) return Fail("E0002");
                var r = Ok();
                r["backpack"] = AddItem(p, Str(row, "Id"), 1, 0, changed);
                return r;
            });
            _s.Send("weapon_exchange", reply.ToJsonString());
        }

        /// <summary>serial_code_to_reward {"serial_code"}: a code of data/serial_codes.json gives its items, once for each player.</summary>
        private void SerialCode(Session _s, JsonNode _arg, string _raw)
        {
            string code = Str(_arg, "serial_code").Trim().ToUpperInvariant();
            JsonNode codes = JsonNode.Parse(File.ReadAllText(Path.Combine(mServer.DataDir, "serial_codes.json")));
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                JsonArray used = (JsonArray)(p["codes_used"] = p["codes_used"] ?? new JsonArray());
                JsonArray items = codes[code] as JsonArray;
                if (items == null || used.Any(u => u.ToString() == code)) return Fail("E0002");
                used.Add(code);
                var given = new JsonArray();
                foreach (JsonNode i in items)
                {
                    AddItem(p, i[0].ToString(), (int)i[1], (int)i[2] / 86400);
                    given.Add(new JsonObject { ["item_id"] = i[0].ToString(), ["item_num"] = (int)i[1], ["left_time"] = (int)i[2] });
                }
                var r = Ok();
                r["item"] = given;
                return r;
            });
            _s.Send("serial_code_to_reward", reply.ToJsonString());
        }

        /// <summary>
        /// upgrade_skill {role, skill_id, money_type}: the next skill of an order in the role's skill tree, for its gold
        /// (or, with money_type "diamond", diamond) price, once the role's level allows; it replaces the order's lower skill.
        /// </summary>
        private void UpgradeSkill(Session _s, JsonNode _arg, string _raw)
        {
            string roleName = Str(_arg, "role"), pk = Str(_arg, "skill_id");
            JsonObject tree;
            Table("character_skill_tree").TryGetValue(roleName, out tree);
            JsonArray orders = tree == null ? new JsonArray() : tree["orders"].AsArray();
            JsonNode skill = orders.SelectMany(o => o["skills"].AsArray()).FirstOrDefault(k => Str(k, "pk") == pk);
            JsonArray order = skill == null ? null : orders.Select(o => o["skills"].AsArray()).First(o => o.Contains(skill));
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                JsonNode role = p["roles"][roleName];
                if (role == null || skill == null || Int(skill, "enabled") != 1 || Int(role, "level", 1) < Int(skill, "require_level")) return Fail("E0002");
                JsonArray learnt = role["skill"] as JsonArray ?? new JsonArray();
                var sameOrder = order.Select(k => Str(k, "pk")).ToList();
                int had = learnt.Where(k => sameOrder.Contains(Str(k, "skill_id"))).Select(k => Int(order.First(o => Str(o, "pk") == Str(k, "skill_id")), "level")).DefaultIfEmpty(0).Max();
                if (Int(skill, "level") != had + 1) return Fail("E0002");
                bool diamond = Str(_arg, "money_type") == "diamond"; // as the skill page sends it: "diamond" or "gamoney"
                if (!Pay(p, diamond ? 0 : 1, Int(skill, diamond ? "require_diamond" : "require_gold"))) return Fail(diamond ? "E0014" : "E0146");
                var skills = new JsonArray(learnt.Where(k => !sameOrder.Contains(Str(k, "skill_id"))).Select(k => k.DeepClone()).ToArray());
                skills.Add(new JsonObject { ["skill_id"] = pk });
                role["skill"] = skills;
                JsonNode next = order.FirstOrDefault(k => Int(k, "level") == Int(skill, "level") + 1);
                role["next_skill"] = next == null ? "" : Str(next, "pk");
                var r = Ok();
                r["money"] = p["user"]["money"].DeepClone();
                r["roles"] = new JsonObject { [roleName] = new JsonObject { ["skill"] = skills.DeepClone(), ["next_skill"] = Str(role, "next_skill") } };
                return r;
            });
            _s.Send("upgrade_skill", reply.ToJsonString());
        }

        /// <summary>Stamina costs 10 diamonds more each time it is bought on the same day; it refills to the maximum.</summary>
        private static int StaminaCost(JsonObject _player)
        {
            JsonNode buys = _player["stamina_buys"];
            return buys != null && Str(buys, "day") == DateTime.UtcNow.ToString("yyyyMMdd") ? 10 * (Int(buys, "count") + 1) : 10;
        }

        private void BuyStaminaAsk(Session _s, JsonNode _arg, string _raw)
        {
            var r = Ok();
            r["cost"] = mServer.Players.Change(_s.Player, p => StaminaCost(p));
            r["recover"] = (int)_s.Player["user"]["stamina"][2];
            _s.Send("buy_stamina_ask", r.ToJsonString());
        }

        private void BuyStamina(Session _s, JsonNode _arg, string _raw)
        {
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                int cost = StaminaCost(p);
                if (!Pay(p, 0, cost)) return Fail("E0014");
                JsonArray stamina = (JsonArray)p["user"]["stamina"];
                stamina[0] = (int)stamina[0] + (int)stamina[2];
                p["stamina_buys"] = new JsonObject { ["day"] = DateTime.UtcNow.ToString("yyyyMMdd"), ["count"] = cost / 10 };
                var r = Ok();
                r["stamina"] = stamina.DeepClone();
                r["money"] = p["user"]["money"].DeepClone();
                return r;
            });
            _s.Send("buy_stamina", reply.ToJsonString());
        }

        /// <summary>sell_item {"id": backpack key, "item_num"}: the item's buy-back price in gold; an equipped gun stays.</summary>
        private void SellItem(Session _s, JsonNode _arg, string _raw)
        {
            string key = Str(_arg, "id");
            int count = Int(_arg, "item_num", 1);
            if (mItems == null) mItems = Table("item");
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                JsonNode item = p["backpack"][key];
                bool equipped = p["roles"].AsObject().Any(r => Str(r.Value, "gun") == key) || Int(item == null ? null : item["item_extra"], "lock") == 1;
                if (item == null || count < 1 || Int(item, "item_num") < count || equipped) return Fail("E0002");
                JsonObject row;
                mItems.TryGetValue(Str(item, "item_id"), out row);
                p["user"]["money"][1] = (int)p["user"]["money"][1] + Int(row, "回收價格") * count;
                item["item_num"] = Int(item, "item_num") - count;
                var r = Ok();
                r["backpack"] = new JsonObject { [key] = item.DeepClone() };
                if (Int(item, "item_num") == 0) p["backpack"].AsObject().Remove(key);
                r["money"] = p["user"]["money"].DeepClone();
                return r;
            });
            _s.Send("sell_item", reply.ToJsonString());
        }

        /// <summary>equip_weapon {"role", "id": backpack key}: the role's gun changes.</summary>
        private void EquipWeapon(Session _s, JsonNode _arg, string _raw)
        {
            string role = Str(_arg, "role"), key = Str(_arg, "id");
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                JsonNode r = p["roles"][role], gun = p["backpack"][key];
                if (r == null || gun == null || (int)gun["item_type"][0] != 11) return Fail("E0002");
                var o = Ok();
                o["unequip"] = Str(r, "gun");
                o["equiped"] = key;
                o["role"] = role;
                // the backpack entry names the role holding it, as the client reads it
                if (p["backpack"][Str(r, "gun")] is JsonObject old) old["equiped"] = "";
                gun["equiped"] = role;
                r["gun"] = key;
                return o;
            });
            _s.Send("equip_weapon", reply.ToJsonString());
        }

        /// <summary>change_skin {"role", "skin"}: only a skin the role has.</summary>
        private void ChangeSkin(Session _s, JsonNode _arg, string _raw)
        {
            string role = Str(_arg, "role"), skin = Str(_arg, "skin");
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                JsonObject skins = p["roles"][role] == null ? null : p["roles"][role]["skin"] as JsonObject;
                if (skins == null || skins[skin] == null) return Fail("E0002");
                foreach (string k in skins.Select(kv => kv.Key).ToList()) skins[k] = k == skin ? 1 : 0;
                var o = Ok();
                o["role"] = role;
                o["id"] = skin;
                return o;
            });
            _s.Send("change_skin", reply.ToJsonString());
        }

        /// <summary>Chat: 1 public (everyone online), 2 private (one player by name), 3 team (the room).</summary>
        private void Chat(Session _s, JsonNode _arg, int _channel)
        {
            string name = _channel == 1 ? "ch_public" : _channel == 2 ? "ch_private" : "ch_team";
            string msg = Str(_arg, "msg"), to = Str(_arg, "to"), talker = Str(_s.Player["user"], "name");
            Session[] targets = _channel == 1 ? mServer.Online() : _channel == 3 ? (_s.Room == null ? new Session[0] : _s.Room.All())
                : mServer.Online().Where(o => o.Player != null && Str(o.Player["user"], "name") == to).ToArray();
            if (msg.Trim().Length == 0 || (_channel == 2 && targets.Length == 0))
            {
                _s.Send(name, Fail("E0002").ToJsonString());
                return;
            }
            var line = new JsonObject { ["talker"] = talker, ["to"] = to, ["msg"] = msg, ["chan"] = _channel };
            foreach (Session o in targets)
                if (o != _s) o.Send("ch_talk", line.ToJsonString());
            var r = Ok();
            r["talker"] = talker;
            r["to"] = to;
            r["msg"] = msg;
            _s.Send(name, r.ToJsonString());
        }

        /// <summary>send_mail {subject, content, to_fuid}: the mail lands in the other player's record.</summary>
        private void SendMail(Session _s, JsonNode _arg, string _raw)
        {
            JsonObject to = mServer.Players.ByFuid(Str(_arg, "to_fuid"));
            if (to == null || Str(_arg, "subject").Trim().Length == 0)
            {
                _s.Send("send_mail", Fail("E0002").ToJsonString());
                return;
            }
            string sender = Str(_s.Player["user"], "name");
            mServer.Players.Change(to, p =>
            {
                JsonObject mails = (JsonObject)p["mail"];
                int id = mails.Select(kv => int.TryParse(kv.Key, out int n) ? n : 0).DefaultIfEmpty(0).Max() + 1;
                mails[id.ToString()] = new JsonObject { ["subject"] = Str(_arg, "subject"), ["sender"] = sender, ["content"] = Str(_arg, "content"),
                    ["ctime"] = Now(), ["rtime"] = 0, ["item"] = new JsonArray() };
                return id;
            });
            _s.Send("send_mail", Ok().ToJsonString());
        }

        private const int DIAMONDS_FOR_GOLD = 10, GOLD_FOR_DIAMONDS = 1000;

        private void BuyGold(Session _s, JsonNode _arg, string _raw)
        {
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                if (!Pay(p, 0, DIAMONDS_FOR_GOLD)) return Fail("E0014");
                p["user"]["money"][1] = (int)p["user"]["money"][1] + GOLD_FOR_DIAMONDS;
                var r = Ok();
                r["money"] = p["user"]["money"].DeepClone();
                return r;
            });
            _s.Send("buy_gamoney", reply.ToJsonString());
        }

        /// <summary>
        /// play_gasha {times, money_type, slot, free}: the machine group's free slot (once per its cooldown), else its
        /// first slot for one draw and its second for ten, at the slot's cost; each draw is an item of the item table.
        /// </summary>
        private void PlayGacha(Session _s, JsonNode _arg, string _raw)
        {
            string group = Str(_arg, "slot");
            bool free = Int(_arg, "free") == 1;
            int times = Int(_arg, "times", 1);
            var slots = Table("capsule_type").Values.Where(r => Str(r, "MachineGroup") == group).ToList();
            JsonObject slot = free ? slots.FirstOrDefault(r => Int(r, "FreeDraw") > 0) : slots.Where(r => Int(r, "FreeDraw") == 0).ElementAtOrDefault(times == 10 ? 1 : 0);
            if (mItems == null) mItems = Table("item");
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                if (slot == null || (times != 1 && times != 10)) return Fail("E0002");
                JsonObject cds = (JsonObject)(p["gacha_free"] = p["gacha_free"] ?? new JsonObject());
                if (free && Now() < Int(cds, group) + Int(slot, "FreeDrawCD")) return Fail("E0002");
                if (!free && !Pay(p, Str(slot, "Currency") == "鑽石" ? 0 : 1, Int(slot, "Cost"))) return Fail(Str(slot, "Currency") == "鑽石" ? "E0014" : "E0146");
                if (free) cds[group] = Now();
                var ids = new JsonArray();
                var changed = new JsonObject();
                string[] pool = mItems.Keys.ToArray();
                for (int i = 0; i < times; i++)
                {
                    string id = pool[Random.Shared.Next(pool.Length)];
                    AddItem(p, id, 1, 0, changed);
                    ids.Add(id);
                }
                var r = Ok();
                r["items"] = ids;
                r["backpack"] = changed;
                r["money"] = p["user"]["money"].DeepClone();
                return r;
            });
            _s.Send("play_gasha", reply.ToJsonString());
        }

        /// <summary>trigger_weapon_lock {"id": backpack key}: a locked gun cannot be sold.</summary>
        private void WeaponLock(Session _s, JsonNode _arg, string _raw)
        {
            string key = Str(_arg, "id");
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                JsonNode gun = p["backpack"][key];
                if (gun == null || (int)gun["item_type"][0] != 11) return Fail("E0002");
                JsonObject extra = (JsonObject)(gun["item_extra"] = gun["item_extra"] as JsonObject ?? new JsonObject());
                extra["lock"] = Int(extra, "lock") == 1 ? 0 : 1;
                var r = Ok();
                r["backpack"] = new JsonObject { [key] = gun.DeepClone() };
                return r;
            });
            _s.Send("trigger_weapon_lock", reply.ToJsonString());
        }

        // ---- backpack and money ----

        /// <summary>Puts items into the backpack (a stack of the same item grows) and returns the changed entries.</summary>
        private JsonObject AddItem(JsonObject _player, string _itemId, int _count, int _days, JsonObject _changed = null)
        {
            _changed = _changed ?? new JsonObject();
            if (mItems == null) mItems = Table("item");
            JsonObject backpack = (JsonObject)_player["backpack"];
            JsonObject row;
            mItems.TryGetValue(_itemId, out row);
            int category = Int(row, "道具類別");
            string key = category == 11 ? null : backpack.Where(kv => Str(kv.Value, "item_id") == _itemId).Select(kv => kv.Key).FirstOrDefault();
            if (key == null)
            {
                int next = backpack.Select(kv => int.TryParse(kv.Key, out int n) ? n : 0).DefaultIfEmpty(0).Max() + 1;
                key = next.ToString();
                backpack[key] = new JsonObject
                {
                    ["item_type"] = new JsonArray(category, ItemSubType(row)),
                    ["item_id"] = _itemId,
                    ["item_num"] = 0,
                    ["ctime"] = Now(),
                    ["left_type"] = _days > 0 ? 1 : 0,
                    ["left_time"] = _days * 86400,
                };
            }
            backpack[key]["item_num"] = (int)backpack[key]["item_num"] + _count;
            _changed[key] = backpack[key].DeepClone();
            return _changed;
        }

        /// <summary>
        /// The second item_type value the backpack classes read: a gun's weapon kind, the experience of a weapon material
        /// or role experience item (the item's second constant), else the item's first constant (effect, lucky bag, skin).
        /// </summary>
        private static JsonNode ItemSubType(JsonObject _row)
        {
            string[] weapons = { "步槍", "狙擊槍", "雙槍", "獵弓", "雙刀", "撲克牌", "火焰槍", "重機槍", "粒子槍", "巨型砲", "連狙槍", "拳套", "霰彈槍", "連弩", "飛行器" };
            int category = Int(_row, "道具類別");
            if (category == 11) return Array.IndexOf(weapons, Str(_row, "物品類型")) + 1;
            if (category == 1 || category == 2) return Int(_row, "道具常數2");
            return Str(_row, "道具常數1");
        }

        /// <summary>Takes money (0 diamond, 1 gold); false when there is not enough.</summary>
        private static bool Pay(JsonObject _player, int _moneyType, int _price)
        {
            JsonArray money = (JsonArray)_player["user"]["money"];
            if (_price < 0 || (int)money[_moneyType] < _price) return false;
            money[_moneyType] = (int)money[_moneyType] - _price;
            return true;
        }

        /// <summary>mall_buy {idx, item_id, money_type 0/1, price, item_num, item_livetime}: the price is the mall's, not the client's.</summary>
        private void MallBuy(Session _s, JsonNode _arg, string _raw)
        {
            string mallId = Str(_arg, "idx"), itemId = Str(_arg, "item_id");
            int moneyType = Int(_arg, "money_type"), amount = Int(_arg, "item_num", 1);
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                JsonNode item = p["mall"].AsObject().Select(c => c.Value[mallId]).FirstOrDefault(i => i != null);
                if (item == null || Str(item, "item_id") != itemId) return Fail("E0002");
                JsonNode sell = item["sell"].AsArray().FirstOrDefault(o => Int(o, "amount") == amount);
                int price = sell == null ? -1 : (int)sell["price"][moneyType];
                if (price <= 0) return Fail("E0002");
                if (!Pay(p, moneyType, price)) return Fail(moneyType == 0 ? "E0014" : "E0146");
                JsonObject r = Ok();
                r["money_type"] = moneyType == 0 ? 2 : 1; // the reply names the Currency (2 diamond, 1 gold)
                r["price"] = price;
                r["backpack"] = AddItem(p, itemId, amount, Int(sell, "day"));
                r["money"] = p["user"]["money"].DeepClone();
                return r;
            });
            _s.Send("mall_buy", reply.ToJsonString());
        }

        // ---- mail ----

        private void MailDetail(Session _s, JsonNode _arg, string _raw)
        {
            string id = Str(_arg, "mail_id");
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                JsonNode mail = p["mail"][id];
                if (mail == null) return Fail("E0002");
                if (Int(mail, "rtime") == 0) mail["rtime"] = Now();
                JsonObject r = Ok();
                r["mail"] = mail.DeepClone();
                return r;
            });
            _s.Send("get_mail_detail", reply.ToJsonString());
        }

        /// <summary>get_mail_reward {"mail_id":n}: the attached items go into the backpack once.</summary>
        private void MailReward(Session _s, JsonNode _arg, string _raw)
        {
            string id = Str(_arg, "mail_id");
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                JsonNode mail = p["mail"][id];
                JsonArray items = mail == null ? null : mail["item"] as JsonArray;
                if (items == null || items.Count == 0) return Fail("E0002");
                JsonObject changed = new JsonObject();
                // each attachment is [item id, count, live time in seconds]
                foreach (JsonNode i in items) AddItem(p, i[0].ToString(), (int)i[1], (int)i[2] / 86400, changed);
                mail["item"] = new JsonArray();
                if (Int(mail, "rtime") == 0) mail["rtime"] = Now();
                JsonObject r = Ok();
                r["mail_id"] = int.Parse(id);
                r["backpack"] = changed;
                return r;
            });
            _s.Send("get_mail_reward", reply.ToJsonString());
        }

        private void DeleteMail(Session _s, JsonNode _arg, string _raw)
        {
            string id = Str(_arg, "mail_id");
            bool removed = mServer.Players.Change(_s.Player, p => p["mail"].AsObject().Remove(id));
            JsonObject reply = removed ? Ok() : Fail("E0002");
            reply["mail_id"] = Int(_arg, "mail_id");
            _s.Send("del_mail", reply.ToJsonString());
        }

        /// <summary>daily_check_in: today's attendance reward, once a day.</summary>
        private void DailyCheckIn(Session _s, JsonNode _arg, string _raw)
        {
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                JsonNode att = p["attendance"];
                if (Int(att, "got") == 1) return Fail("E0002");
                int day = Int(att, "index") + 1;
                JsonArray reward = att["days"][day.ToString()] as JsonArray;
                if (reward == null) return Fail("E0002");
                att["got"] = 1;
                att["day"] = DateTime.UtcNow.ToString("yyyyMMdd");
                JsonObject r = Ok();
                r["day"] = day;
                r["backpack"] = AddItem(p, reward[0].ToString(), (int)reward[1], 0);
                r["money"] = p["user"]["money"].DeepClone();
                return r;
            });
            _s.Send("daily_check_in", reply.ToJsonString());
        }

        /// <summary>
        /// Binding the guest account to Facebook or Google: the sign-in stand-ins are never signed in. The reply is
        /// [0, platform, ..., message], the message last (index 2 or 3, as the client reads it).
        /// </summary>
        private static void NotSignedIn(Session _s, string _name, JsonNode _arg, int _length)
        {
            string platform = _arg is JsonArray && _arg.AsArray().Count > 0 ? _arg[0].ToString() : string.Empty;
            var reply = new JsonArray(0, platform);
            while (reply.Count < _length - 1) reply.Add(string.Empty);
            reply.Add("not signed in");
            _s.Send(_name, reply.ToJsonString());
        }
    }
}
