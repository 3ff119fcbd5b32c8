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
                { "user_setting", (s, a, raw) => Keep(s, "setting", a) },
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
                { "client_log", (s, a, raw) => mServer.Record("client log " + s.Account + ": " + raw) },
                { "log", (s, a, raw) => mServer.Record("client log " + s.Account + ": " + raw) },
                { "appGoBackground", (s, a, raw) => { } },
                { "appGoForeground", (s, a, raw) => { } },
                { "evaluation_done", (s, a, raw) => { } },
                { "get_friend_list", (s, a, raw) => Friends(s, "get_friend_list", null) },
                { "recommend_friend", Recommend },
                { "invite_friend", (s, a, raw) => Friends(s, "invite_friend", mServer.Players.ByFuid(Str(a, "fuid")), (me, other, rel) => rel == 0 ? 2 : rel < 0 ? 1 : -9) },
                { "invite_friend_by_name", (s, a, raw) => Friends(s, "invite_friend_by_name", mServer.Players.ByName(Str(a, "fname")), (me, other, rel) => rel == 0 ? 2 : rel < 0 ? 1 : -9) },
                { "accept_friend", (s, a, raw) => Friends(s, "accept_friend", mServer.Players.ByFuid(Str(a, "fuid")), (me, other, rel) => rel == 0 ? 2 : -9) },
                { "reject_friend", (s, a, raw) => Friends(s, "reject_friend", mServer.Players.ByFuid(Str(a, "fuid")), (me, other, rel) => rel == 0 ? -1 : -9) },
                { "del_friend", (s, a, raw) => Friends(s, "del_friend", mServer.Players.ByFuid(Str(a, "fuid")), (me, other, rel) => rel == 2 ? -1 : -9) },
                { "accept_all_friend", (s, a, raw) => AllInvites(s, "accept_all_friend", 2) },
                { "reject_all_friend", (s, a, raw) => AllInvites(s, "reject_all_friend", -1) },
                { "buy_stamina_ask", BuyStaminaAsk },
                { "buy_stamina", BuyStamina },
                { "sell_item", SellItem },
                { "equip_weapon", EquipWeapon },
                { "change_skin", ChangeSkin },
                { "do_guestID_info", (s, a, raw) => s.Send("do_guestID_info", new JsonArray(1, new JsonObject { ["google"] = "", ["fb"] = "" }).ToJsonString()) },
                { "mall_buy", MallBuy },
                { "get_mail_detail", MailDetail },
                { "get_mail_reward", MailReward },
                { "del_mail", DeleteMail },
                { "daily_check_in", DailyCheckIn },
                { "request_bill_options", (s, a, raw) => s.Send("set_bill_options", new JsonArray(Table("iap").Keys.Select(k => (JsonNode)k).ToArray()).ToJsonString()) },
                { "begin_bill", Unpaid },
                { "iapp_bill_plan", Unpaid },
                { "finish_bill", Unpaid },
                { "ios_bill_pre", Unpaid },
                { "team_create", TeamCreate },
                { "team_start", TeamStart },
                { "member_invite", (s, a, raw) => MemberInvite(s, "member_invite", o => Str(o.Player["user"], "fuid") == Str(a, "fuid")) },
                { "member_invite_by_name", (s, a, raw) => MemberInvite(s, "member_invite_by_name", o => Str(o.Player["user"], "name") == Str(a, "name")) },
                { "team_join", (s, a, raw) => TeamJoin(s, a, "team_join") },
                { "join_team_by_invite_code", (s, a, raw) => TeamJoin(s, a, "join_team_by_invite_code") },
                { "waiting_cancel", (s, a, raw) => CancelWait(s, "waiting_cancel") },
                { "match_cancel", (s, a, raw) => CancelWait(s, "match_cancel") },
                { "team_leave", (s, a, raw) => { if (s.Room != null) s.Room.Leave(s); s.Send("team_leave", Ok().ToJsonString()); } },
                { "player_set", (s, a, raw) => { if (s.Room != null) { s.Room.Set(s, a); SendTeamInfo(s.Room); } } },
                { "ready_start", ReadyStart },
                { "start_loading", StartLoading },
                { "loading_progress", (s, a, raw) => { if (s.Room != null) s.Room.Others(s, "loading_progress", new JsonObject { [s.Room.RidOf(s).ToString()] = Int(a, "progress") }); } },
                { "loading_complete", (s, a, raw) => AllThen(s, "loaded", m => m.Send("scene_transition", Ok().ToJsonString())) },
                { "scene_transition", (s, a, raw) => { } },
                { "player_info", PlayerInfo },
                { "backToLobby", (s, a, raw) => { if (s.Room != null) s.Room.Leave(s); s.Send("backToLobby", Ok().ToJsonString()); } },
                { "game_finish", GameFinish },
                { "game_sweep", GameSweep },
            };
            AddLobbyJobs();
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
            JsonObject reply = mServer.Players.Change(_s.Player, p => (JsonObject)p.DeepClone());
            reply["result"] = 1;
            reply["server_time"] = Now();
            reply["friend"] = mServer.Players.Change(_s.Player, p => FriendList(p));
            _s.Send("get_player_initial_data", reply.ToJsonString());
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
                _s.Send("set_tutorial", Fail("E0001").ToJsonString());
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
                if (name.Length == 0 || name.Length > 12) return Fail("E0047");
                if (!first && (int)user["money"][2] < 1) return Fail("E0146");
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
                names.Add(NAME_PARTS[Random.Shared.Next(6)] + NAME_PARTS[6 + Random.Shared.Next(6)] + Random.Shared.Next(100));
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
                _s.Send("player_data", Fail("E0001").ToJsonString());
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
                    if (_other == null || _other == p) return Fail("E0001");
                    int mine = _rule(p, _other, Relation(p, Str(_other["user"], "fuid")));
                    if (mine == -9) return Fail("E0001");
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
                if (item == null || count < 1 || Int(item, "item_num") < count || equipped) return Fail("E0001");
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
                if (r == null || gun == null || (int)gun["item_type"][0] != 11) return Fail("E0001");
                var o = Ok();
                o["unequip"] = Str(r, "gun");
                o["equiped"] = key;
                o["role"] = role;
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
                if (skins == null || skins[skin] == null) return Fail("E0001");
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
                _s.Send(name, Fail("E0001").ToJsonString());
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
                _s.Send("send_mail", Fail("E0001").ToJsonString());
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
                if (slot == null || (times != 1 && times != 10)) return Fail("E0001");
                JsonObject cds = (JsonObject)(p["gacha_free"] = p["gacha_free"] ?? new JsonObject());
                if (free && Now() < Int(cds, group) + Int(slot, "FreeDrawCD")) return Fail("E0001");
                if (!free && !Pay(p, Str(slot, "Currency") == "鑽石" ? 0 : 1, Int(slot, "Cost"))) return Fail("E0014");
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
                if (gun == null || (int)gun["item_type"][0] != 11) return Fail("E0001");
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

        private static int ItemSubType(JsonObject _row)
        {
            string[] weapons = { "步槍", "狙擊槍", "雙槍", "獵弓", "雙刀", "撲克牌", "火焰槍", "重機槍", "粒子槍", "巨型砲", "連狙槍", "拳套", "霰彈槍", "連弩", "飛行器" };
            return Array.IndexOf(weapons, Str(_row, "物品類型")) + 1;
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
                if (item == null || Str(item, "item_id") != itemId) return Fail("E0001");
                JsonNode sell = item["sell"].AsArray().FirstOrDefault(o => Int(o, "amount") == amount);
                int price = sell == null ? -1 : (int)sell["price"][moneyType];
                if (price <= 0) return Fail("E0001");
                if (!Pay(p, moneyType, price)) return Fail("E0014");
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
                if (mail == null) return Fail("E0001");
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
                if (items == null || items.Count == 0) return Fail("E0001");
                JsonObject changed = new JsonObject();
                foreach (JsonNode i in items) AddItem(p, (string)i[0], (int)i[1], (int)i[2] / 86400, changed); // [id, num, livetime] as MailData.RewardInfo reads it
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
            JsonObject reply = removed ? Ok() : Fail("E0001");
            reply["mail_id"] = Int(_arg, "mail_id");
            _s.Send("del_mail", reply.ToJsonString());
        }

        /// <summary>daily_check_in: today's attendance reward, once a day.</summary>
        private void DailyCheckIn(Session _s, JsonNode _arg, string _raw)
        {
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                JsonNode att = p["attendance"];
                if (Int(att, "got") == 1) return Fail("E0001");
                int day = Int(att, "index") + 1;
                JsonArray reward = att["days"][day.ToString()] as JsonArray;
                if (reward == null) return Fail("E0001");
                att["got"] = 1;
                JsonObject r = Ok();
                r["day"] = day;
                r["backpack"] = AddItem(p, reward[0].ToString(), (int)reward[1], 0);
                r["money"] = p["user"]["money"].DeepClone();
                return r;
            });
            _s.Send("daily_check_in", reply.ToJsonString());
        }

        private void Unpaid(Session _s, JsonNode _arg, string _raw)
        {
            Server.Log("payment refused (unpaid): " + _raw);
            _s.Send("begin_bill", new JsonArray(0, "unpaid").ToJsonString());
        }

        // ---- rooms ----

        /// <summary>team_create {mode, weapon, role, skin, map, chapter, section, region, ...}: a room with this player.</summary>
        private void TeamCreate(Session _s, JsonNode _arg, string _raw)
        {
            if (_s.Room != null) _s.Room.Leave(_s);
            string role = Str(_arg, "role");
            if (_s.Player["roles"][role] == null)
            {
                _s.Send("team_create", Fail("E0001").ToJsonString());
                return;
            }
            Room room = new Room(Int(_arg, "mode"), Str(_arg, "map", "mp_1002"), role, Int(_arg, "chapter"), Int(_arg, "section"));
            room.Join(_s);
            room.Set(_s, _arg);
            JsonObject reply = Ok();
            reply["mode"] = room.Mode;
            reply["weapon_id"] = Str(_arg, "weapon");
            reply["team_id"] = room.Id;
            reply["role"] = role;
            reply["skin"] = Str(_arg, "skin");
            reply["nteam"] = Int(_arg, "nteam", 1);
            reply["team_size"] = Int(_arg, "team_size", 1);
            reply["region"] = Int(_arg, "region", 1);
            reply["teamNO"] = Int(_arg, "teamNO");
            _s.Send("team_create", reply.ToJsonString());
            if (room.Mode != 4 && room.Mode != 7) SendTeamInfo(room);
        }

        /// <summary>team_info: the members with their roles and ready marks, all in the first team.</summary>
        private void SendTeamInfo(Room _room)
        {
            var members = new JsonArray();
            var fuids = new JsonArray();
            foreach (Session m in _room.All())
            {
                members.Add(new JsonObject { ["fuid"] = Str(m.Player["user"], "fuid"), ["name"] = Str(m.Player["user"], "name"), ["role"] = _room.Pick(m, "role"),
                    ["skin"] = _room.Pick(m, "skin"), ["ready"] = _room.Pick(m, "ready") == "1" ? 1 : 0 });
                fuids.Add(Str(m.Player["user"], "fuid"));
            }
            var info = Ok();
            info["members"] = members;
            info["map"] = _room.Map;
            info["team"] = new JsonArray(fuids);
            _room.Others(null, "team_info", info);
        }

        /// <summary>ready_start {weapon, role, skin}: the member is ready with a role it has.</summary>
        private void ReadyStart(Session _s, JsonNode _arg, string _raw)
        {
            string role = Str(_arg, "role");
            JsonNode gun = _s.Player["backpack"][Str(_arg, "weapon")];
            if (_s.Room == null || _s.Player["roles"][role] == null)
            {
                _s.Send("ready_start", Fail("E0001").ToJsonString());
                return;
            }
            _s.Room.Set(_s, _arg);
            _s.Room.Set(_s, new JsonObject { ["ready"] = "1" });
            var r = Ok();
            r["weapon"] = Str(_arg, "weapon");
            r["role"] = role;
            r["skin"] = Str(_arg, "skin");
            r["weapon_id"] = Str(gun, "item_id");
            r["name"] = Str(_s.Player["user"], "name");
            _s.Room.Others(null, "ready_start", r);
            SendTeamInfo(_s.Room);
        }

        /// <summary>Marks this member; once every member of the room has the mark, runs the action for each.</summary>
        private static void AllThen(Session _s, string _mark, Action<Session> _then)
        {
            Room room = _s.Room;
            if (room == null) return;
            room.Set(_s, new JsonObject { [_mark] = "1" });
            if (room.All().All(m => room.Pick(m, _mark) == "1"))
                foreach (Session m in room.All()) _then(m);
        }

        /// <summary>A member's battle card: role, skin, weapon and the role's table values.</summary>
        private JsonObject Fighter(Room _room, Session _m)
        {
            JsonObject c = Table("character").Values.FirstOrDefault(r => Str(r, "名稱") == _room.Pick(_m, "role"));
            JsonNode user = _m.Player["user"], role = _m.Player["roles"][_room.Pick(_m, "role")], gun = _m.Player["backpack"][Str(role, "gun")];
            return new JsonObject
            {
                ["rid"] = _room.RidOf(_m), ["name"] = Str(user, "name"), ["level"] = Int(role, "level", 1), ["arm"] = Int(role, "arm"),
                ["role"] = _room.Pick(_m, "role"), ["skin"] = _room.Pick(_m, "skin"), ["picUrl"] = Str(user["mugshot"], "url"),
                ["hp"] = Int(c, "HP值"), ["maxHP"] = Int(c, "HP值"), ["sp"] = Int(c, "SP值"), ["maxSP"] = Int(c, "SP值"), ["gp"] = Int(c, "GP值"), ["maxGP"] = Int(c, "GP值上限"),
                ["weapon"] = new JsonObject { ["itemID"] = Str(gun, "item_id"), ["firePower"] = 0, ["extra"] = new JsonObject { ["level"] = Int(gun == null ? null : gun["item_extra"], "level", 1) } },
                ["skill"] = new JsonArray(),
            };
        }

        private JsonObject Battle(Room _room)
        {
            var players = new JsonObject();
            var teams = new JsonArray(new JsonArray(), new JsonArray());
            foreach (Session m in _room.All())
            {
                players[_room.RidOf(m).ToString()] = Fighter(_room, m);
                teams[_room.Pick(m, "team") == "1" ? 1 : 0].AsArray().Add(_room.RidOf(m));
            }
            return new JsonObject { ["players"] = players, ["team"] = teams };
        }

        /// <summary>start_loading: the battle's map, time and players (the answer to OLEH).</summary>
        private void StartLoading(Session _s, JsonNode _arg, string _raw)
        {
            Room room = _s.Room;
            if (room == null) return;
            JsonObject r = Battle(room);
            r["gameTime"] = Room.GAME_SECONDS;
            r["map"] = room.Map;
            r["mode"] = room.Mode;
            r["gid"] = room.Id;
            _s.Send("start_loading", r.ToJsonString());
        }

        /// <summary>player_info: the fighters and a countdown, then game_begin when every member has asked, and game_over when the time is up.</summary>
        private void PlayerInfo(Session _s, JsonNode _arg, string _raw)
        {
            Room room = _s.Room;
            if (room == null) return;
            JsonObject r = Battle(room);
            r["ccs"] = 0;
            r["poke"] = 0;
            r["muteVoiceChat"] = 0;
            r["target"] = 0;
            r["rq"] = string.Empty;
            r["countdown"] = 3;
            r["friend"] = new JsonObject();
            _s.Send("player_info", r.ToJsonString());
            AllThen(_s, "info", m => System.Threading.Tasks.Task.Delay(3000).ContinueWith(t =>
            {
                m.Send("game_begin", new JsonObject { ["result"] = 1, ["mode"] = room.Mode, ["reconnected"] = 0, ["multi_play_times"] = 1,
                    ["winningScore"] = 10, ["remainingTime"] = Room.GAME_SECONDS }.ToJsonString());
                System.Threading.Tasks.Task.Delay(Room.GAME_SECONDS * 1000).ContinueWith(u => { if (m.Room == room) m.Send("game_over", Ok().ToJsonString()); });
            }));
        }

        /// <summary>team_start: a single-player stage costs its energy and starts at once (match_start).</summary>
        private void TeamStart(Session _s, JsonNode _arg, string _raw)
        {
            Room room = _s.Room;
            if (room == null)
            {
                _s.Send("team_start", Fail("E0001").ToJsonString());
                return;
            }
            JsonObject stage = room.Mode == 4 ? Stage(room) : null;
            if (room.Mode == 4 && (stage == null || !mServer.Players.Change(_s.Player, p => UseStamina(p, Int(stage, "消耗能量")))))
            {
                _s.Send("team_start", Fail(stage == null ? "E0001" : "E0014").ToJsonString());
                return;
            }
            JsonObject reply = Ok();
            reply["map"] = stage != null ? Str(stage, "關卡地圖") : room.Map;
            reply["region"] = 1;
            reply["mode"] = room.Mode;
            reply["team_id"] = room.Id;
            room.Others(null, "team_start", reply);
            if (room.Mode == 4 || room.Mode == 7)
            {
                Match(room);
                return;
            }
            // PvP: an opponent room of the same mode that waits joins as the second team; else this room waits for one
            Room other = Room.TakeWaiting(room);
            if (other != null)
            {
                foreach (Session m in other.All())
                {
                    other.Leave(m);
                    room.Join(m);
                    room.Set(m, new JsonObject { ["team"] = "1" });
                }
                Match(room);
                return;
            }
            foreach (Session m in room.All()) m.Send("waiting_start", new JsonObject { ["result"] = 1, ["countdown"] = Room.WAIT_SECONDS }.ToJsonString());
            System.Threading.Tasks.Task.Delay(Room.WAIT_SECONDS * 1000).ContinueWith(t => { if (Room.StopWaiting(room)) Match(room); });
        }

        /// <summary>match_start for every member; a battle with other players also gets each one's rid (OLEH).</summary>
        private static void Match(Room _room)
        {
            JsonObject match = Ok();
            match["mode"] = _room.Mode;
            match["region"] = 1;
            match["item"] = new JsonArray();
            match["multi_play_times"] = 1;
            foreach (Session m in _room.All())
            {
                if (_room.Mode == 4) match["stamina"] = m.Player["user"]["stamina"].DeepClone();
                m.Send("match_start", match.ToJsonString());
                if (_room.Mode != 4 && _room.Mode != 7) m.Send("OLEH", new JsonObject { ["rid"] = _room.RidOf(m) }.ToJsonString());
            }
        }

        /// <summary>waiting_cancel / match_cancel: the room stops waiting for an opponent.</summary>
        private static void CancelWait(Session _s, string _name)
        {
            bool stopped = _s.Room != null && Room.StopWaiting(_s.Room);
            foreach (Session m in _s.Room == null ? new[] { _s } : _s.Room.All()) m.Send(_name, (stopped ? Ok() : Fail("E0001")).ToJsonString());
        }

        /// <summary>member_invite {fuid} / member_invite_by_name {name}: an online player is asked to join this room.</summary>
        private void MemberInvite(Session _s, string _name, Func<Session, bool> _who)
        {
            Session target = mServer.Online().FirstOrDefault(o => o.Player != null && o != _s && _who(o));
            if (_s.Room == null || target == null)
            {
                _s.Send(_name, Fail("E0001").ToJsonString());
                return;
            }
            target.Send("team_invite", new JsonObject { ["result"] = 1, ["mode"] = _s.Room.Mode, ["team_id"] = _s.Room.Id, ["region"] = 1,
                ["name"] = Str(_s.Player["user"], "name") }.ToJsonString());
            _s.Send(_name, Ok().ToJsonString());
        }

        /// <summary>team_join {team_id, weapon, role, skin} (join_team_by_invite_code {code, ...}: the code is the room id).</summary>
        private void TeamJoin(Session _s, JsonNode _arg, string _name)
        {
            Room room = Room.Find(Str(_arg, _name == "team_join" ? "team_id" : "code"));
            string role = Str(_arg, "role");
            if (room == null || room.Mode == 4 || room.Mode == 7 || _s.Player["roles"][role] == null || room.All().Length >= 4)
            {
                _s.Send(_name, Fail("E0001").ToJsonString());
                return;
            }
            if (_s.Room != null) _s.Room.Leave(_s);
            room.Join(_s);
            room.Set(_s, _arg);
            var r = Ok();
            r["mode"] = room.Mode;
            r["team_id"] = room.Id;
            r["weapon_id"] = Str(_s.Player["backpack"][Str(_arg, "weapon")], "item_id");
            r["role"] = role;
            r["skin"] = Str(_arg, "skin");
            r["party_size"] = 4;
            r["region"] = 1;
            _s.Send(_name, r.ToJsonString());
            SendTeamInfo(room);
        }

        private JsonObject Stage(Room _room)
        {
            return Stage(_room.Role, _room.Chapter, _room.Section);
        }

        private JsonObject Stage(string _role, int _chapter, int _section)
        {
            var rows = Table("single_section_2").Values.Where(r => Int(r, "關卡章") == _chapter && Int(r, "關卡節") == _section);
            return rows.FirstOrDefault(r => Str(r, "誰的關卡") == _role) ?? rows.FirstOrDefault();
        }

        private static bool UseStamina(JsonObject _player, int _cost)
        {
            JsonArray stamina = (JsonArray)_player["user"]["stamina"];
            if ((int)stamina[0] < _cost) return false;
            stamina[0] = (int)stamina[0] - _cost;
            return true;
        }

        /// <summary>
        /// game_finish {mode, score:[mine, foe], gameStatus:{death_count, hp_keeping, ...}}: a won stage pays its gold,
        /// experience and drops, and keeps its best medals (bit 1 per star condition met: clear, death, hp).
        /// </summary>
        private void GameFinish(Session _s, JsonNode _arg, string _raw)
        {
            Room room = _s.Room;
            JsonObject stage = room == null ? null : Stage(room);
            if (stage == null)
            {
                _s.Send("game_finish", Fail("E0001").ToJsonString());
                return;
            }
            JsonNode score = _arg == null ? null : _arg["score"], status = _arg == null ? null : _arg["gameStatus"];
            bool win = score is JsonArray && score.AsArray().Count > 1 && (int)score[0] > (int)score[1];
            int medal = 0;
            for (int i = 1; win && i <= 3; i++)
            {
                string condition = Str(stage, "星" + i + "條件"), value = Str(stage, "星" + i + "值");
                int.TryParse(value, out int limit);
                bool met = condition == "clear" || (condition == "death" && Int(status, "death_count") <= limit) || (condition == "hp" && Int(status, "hp_keeping") >= limit);
                if (met) medal |= 1 << (i - 1);
            }
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                JsonObject r = Ok();
                r["role"] = room.Role;
                r["chapter"] = room.Chapter;
                r["section"] = room.Section;
                r["victory"] = win ? 1 : 0;
                r["medal"] = medal;
                JsonArray drops = new JsonArray();
                if (win)
                {
                    drops = PayStage(p, stage, new JsonObject());
                    r["gamoney"] = Int(stage, "獎勵戰幣");
                    r["exp"] = Int(stage, "獎勵經驗");
                }
                r["drop"] = drops;
                string owner = Str(stage, "誰的關卡"), chapter = room.Chapter.ToString(), section = room.Section.ToString();
                JsonObject stages = (JsonObject)p["stage"];
                stages[owner] = stages[owner] ?? new JsonObject();
                stages[owner][chapter] = stages[owner][chapter] ?? new JsonObject();
                JsonNode old = stages[owner][chapter][section];
                stages[owner][chapter][section] = new JsonObject { ["medal"] = Int(old, "medal") | medal, ["times"] = Int(old, "times") + 1 };
                return r;
            });
            room.Leave(_s);
            _s.Send("game_finish", reply.ToJsonString());
        }

        /// <summary>Stage rewards: gold, experience and each listed drop with an even chance, into the record.</summary>
        private JsonArray PayStage(JsonObject _player, JsonObject _stage, JsonObject _changed)
        {
            JsonObject user = (JsonObject)_player["user"];
            user["money"][1] = (int)user["money"][1] + Int(_stage, "獎勵戰幣");
            user["exp"] = (int)user["exp"] + Int(_stage, "獎勵經驗");
            // the account level is the highest rank whose experience is reached; it sets the stamina cap
            JsonObject rank = Table("account_rank").Values.Where(r => Int(r, "累積經驗值") <= (int)user["exp"]).OrderBy(r => Int(r, "累積經驗值")).LastOrDefault();
            if (rank != null && int.Parse(Str(rank, "Id")) > (int)user["level"])
            {
                user["level"] = int.Parse(Str(rank, "Id"));
                user["stamina"][2] = Int(rank, "行動體力");
            }
            var drops = new JsonArray();
            for (int i = 1; i <= 4; i++)
            {
                string item = Str(_stage, "隨機掉落" + i);
                if (item.Length == 0 || Random.Shared.Next(2) == 0) continue;
                AddItem(_player, item, Int(_stage, "隨機掉落" + i + "數量", 1), 0, _changed);
                drops.Add(new JsonObject { ["item_id"] = item, ["item_num"] = Int(_stage, "隨機掉落" + i + "數量", 1), ["left_time"] = "0" });
            }
            return drops;
        }

        /// <summary>
        /// game_sweep {mode, role, chapter, section}: a stage cleared with every medal is passed at once for its energy
        /// and sweep tickets (item 80005), paying as a won game.
        /// </summary>
        private void GameSweep(Session _s, JsonNode _arg, string _raw)
        {
            JsonObject stage = Stage(Str(_arg, "role"), Int(_arg, "chapter"), Int(_arg, "section"));
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                if (stage == null) return Fail("E0001");
                string owner = Str(stage, "誰的關卡"), chapter = Str(_arg, "chapter"), section = Str(_arg, "section");
                JsonNode record = p["stage"][owner] == null || p["stage"][owner][chapter] == null ? null : p["stage"][owner][chapter][section];
                int tickets = Int(stage, "消耗掃蕩券");
                var backpack = p["backpack"].AsObject();
                string ticketKey = backpack.Where(kv => Str(kv.Value, "item_id") == "80005").Select(kv => kv.Key).FirstOrDefault();
                if (Int(record, "medal") != 7) return Fail("E0001");
                if (ticketKey == null || Int(backpack[ticketKey], "item_num") < tickets) return Fail("E0001");
                if (!UseStamina(p, Int(stage, "消耗能量"))) return Fail("E0014");
                var changed = new JsonObject();
                backpack[ticketKey]["item_num"] = Int(backpack[ticketKey], "item_num") - tickets;
                changed[ticketKey] = backpack[ticketKey].DeepClone();
                if (Int(backpack[ticketKey], "item_num") == 0) backpack.Remove(ticketKey);
                var r = Ok();
                r["drop"] = PayStage(p, stage, changed);
                record["times"] = Int(record, "times") + 1;
                JsonObject user = (JsonObject)p["user"];
                r["user"] = new JsonObject { ["money"] = user["money"].DeepClone(), ["exp"] = user["exp"].DeepClone(), ["stamina"] = user["stamina"].DeepClone() };
                r["backpack"] = changed;
                r["stage"] = new JsonObject { [owner] = new JsonObject { [chapter] = new JsonObject { [section] = record.DeepClone() } } };
                r["roles"] = new JsonObject();
                r["exp"] = Int(stage, "獎勵經驗");
                r["gamoney"] = Int(stage, "獎勵戰幣");
                return r;
            });
            _s.Send("game_sweep", reply.ToJsonString());
        }
    }

    /// <summary>A team: its members get each other's battle frames.</summary>
    internal sealed class Room
    {
        private static int sNextId = 1000;
        public readonly string Id;
        public readonly int Mode, Chapter, Section;
        public readonly string Map, Role;
        public readonly List<Session> Members = new List<Session>();

        public const int WAIT_SECONDS = 10;
        private static readonly Dictionary<string, Room> sRooms = new Dictionary<string, Room>();
        private static readonly List<Room> sWaiting = new List<Room>();

        public static Room Find(string _id)
        {
            Room r;
            lock (sRooms) return sRooms.TryGetValue(_id ?? string.Empty, out r) ? r : null;
        }

        /// <summary>Takes a waiting room of the same mode as the opponent, or puts this one on the waiting list (null).</summary>
        public static Room TakeWaiting(Room _room)
        {
            lock (sRooms)
            {
                Room other = sWaiting.FirstOrDefault(w => w != _room && w.Mode == _room.Mode);
                if (other != null) sWaiting.Remove(other);
                else if (!sWaiting.Contains(_room)) sWaiting.Add(_room);
                return other;
            }
        }

        public static bool StopWaiting(Room _room)
        {
            lock (sRooms) return sWaiting.Remove(_room);
        }

        public Room(int _mode, string _map, string _role, int _chapter, int _section)
        {
            Role = _role;
            Id = System.Threading.Interlocked.Increment(ref sNextId).ToString();
            Mode = _mode;
            Map = _map;
            Chapter = _chapter;
            Section = _section;
            lock (sRooms) sRooms[Id] = this;
        }

        public void Join(Session _s)
        {
            lock (Members) Members.Add(_s);
            _s.Room = this;
        }

        public void Leave(Session _s)
        {
            lock (Members)
            {
                Members.Remove(_s);
                mPicks.Remove(_s);
                if (Members.Count == 0)
                    lock (sRooms)
                    {
                        sRooms.Remove(Id);
                        sWaiting.Remove(this);
                    }
            }
            if (_s.Room == this) _s.Room = null;
        }

        public const int GAME_SECONDS = 300;
        // each member's choices and marks (role, skin, weapon, ready, loaded, info)
        private readonly Dictionary<Session, Dictionary<string, string>> mPicks = new Dictionary<Session, Dictionary<string, string>>();

        public Session[] All()
        {
            lock (Members) return Members.ToArray();
        }

        /// <summary>A member's number in the battle, from 1.</summary>
        public int RidOf(Session _s)
        {
            lock (Members) return Members.IndexOf(_s) + 1;
        }

        public void Set(Session _s, JsonNode _values)
        {
            if (!(_values is JsonObject)) return;
            lock (Members)
            {
                if (!mPicks.ContainsKey(_s)) mPicks[_s] = new Dictionary<string, string>();
                foreach (var kv in _values.AsObject())
                    if (kv.Value is JsonValue) mPicks[_s][kv.Key] = kv.Value.ToString();
            }
        }

        public string Pick(Session _s, string _key)
        {
            lock (Members)
            {
                Dictionary<string, string> picks;
                string v;
                return mPicks.TryGetValue(_s, out picks) && picks.TryGetValue(_key, out v) ? v : string.Empty;
            }
        }

        /// <summary>Sends a line to every member but one (null: to all).</summary>
        public void Others(Session _but, string _name, JsonObject _payload)
        {
            foreach (Session m in All())
                if (m != _but) m.Send(_name, _payload.ToJsonString());
        }

        public void Relay(Session _from, byte[] _frame)
        {
            Session[] others;
            lock (Members) others = Members.Where(m => m != _from).ToArray();
            foreach (Session m in others) m.Write(_frame);
        }
    }
}
