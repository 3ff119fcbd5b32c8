// Stand-in for the game server's rooms (not available): teams for a single-player stage, the tutorial and PvP, from
// team_create to the end of the battle (team_info, ready_start, team_start with matching, match_start, OLEH,
// start_loading, loading progress, scene_transition, player_info, game_begin, game_over, final, game_finish,
// game_sweep); a PvP room's host invites (member_invite, lobby_invite, the invite code and its join-team link), kicks,
// picks the custom room's map (team_set), members join, change sides and leave; battle frames are passed between the
// members of a room, each member's first and last reported place kept.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal sealed partial class Commands
    {
        /// <summary>team_create {mode, weapon, role, skin, map, chapter, section, region, ...}: a room with this player.</summary>
        private void TeamCreate(Session _s, JsonNode _arg, string _raw)
        {
            if (_s.Room != null) _s.Room.Leave(_s);
            string role = Str(_arg, "role");
            if (_s.Player["roles"][role] == null)
            {
                _s.Send("team_create", Fail("E0002").ToJsonString());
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
            // the room's places: one side's, both sides' in a custom room (region 0)
            reply["party_size"] = Int(_arg, "team_size", 1) * (Int(_arg, "region", 1) == 0 ? Int(_arg, "nteam", 1) : 1);
            reply["region"] = Int(_arg, "region", 1);
            reply["teamNO"] = Int(_arg, "teamNO");
            _s.Send("team_create", reply.ToJsonString());
            if (room.Mode != 4 && room.Mode != 7) SendTeamInfo(room);
        }

        private void AddRoomJobs()
        {
            mHandlers["team_leave"] = TeamLeave;
            mHandlers["team_kick"] = TeamKick;
            mHandlers["team_set"] = TeamSet;
            mHandlers["team_change"] = TeamChange;
            mHandlers["team_refuse"] = (s, a, raw) => s.Send("team_refuse", Ok().ToJsonString());
            mHandlers["get_team_invite_code"] = TeamInviteCode;
            mHandlers["lobby_invite"] = LobbyInvite;
        }

        /// <summary>lobby_invite: the host asks the players in the lobby (not in a room) to join (wall, type 4).</summary>
        private void LobbyInvite(Session _s, JsonNode _arg, string _raw)
        {
            Room room = _s.Room;
            if (room == null || room.All()[0] != _s || room.Mode == 4 || room.Mode == 7)
            {
                _s.Send("lobby_invite", Fail("E0002").ToJsonString());
                return;
            }
            var wall = new JsonObject { ["result"] = 1, ["type"] = 4, ["mode"] = room.Mode, ["name"] = Str(_s.Player["user"], "name"), ["team_id"] = room.Id, ["region"] = 1 };
            foreach (Session o in mServer.Online().Where(o => o.Player != null && o.Room == null && o != _s)) o.Send("wall", wall.ToJsonString());
            _s.Send("lobby_invite", Ok().ToJsonString());
        }

        /// <summary>team_leave: the member leaves; those who stay get the team without it.</summary>
        private void TeamLeave(Session _s, JsonNode _arg, string _raw)
        {
            Room room = _s.Room;
            if (room != null) room.Leave(_s);
            _s.Send("team_leave", Ok().ToJsonString());
            if (room != null && room.All().Length > 0) SendTeamInfo(room);
        }

        /// <summary>team_kick {fuid}: the host sends a member out (kicked_from_team); the others get the team without it.</summary>
        private void TeamKick(Session _s, JsonNode _arg, string _raw)
        {
            Room room = _s.Room;
            Session target = room == null ? null : room.All().FirstOrDefault(m => m != _s && Str(m.Player["user"], "fuid") == Str(_arg, "fuid"));
            if (target == null || room.All()[0] != _s)
            {
                _s.Send("team_kick", Fail("E0002").ToJsonString());
                return;
            }
            room.Leave(target);
            target.Send("kicked_from_team", Ok().ToJsonString());
            _s.Send("team_kick", Ok().ToJsonString());
            SendTeamInfo(room);
        }

        /// <summary>team_set {map}: the host picks the room's map; every member gets it in team_info.</summary>
        private void TeamSet(Session _s, JsonNode _arg, string _raw)
        {
            Room room = _s.Room;
            if (room == null || room.All()[0] != _s || Str(_arg, "map").Length == 0)
            {
                _s.Send("team_set", Fail("E0002").ToJsonString());
                return;
            }
            room.Map = Str(_arg, "map");
            _s.Send("team_set", Ok().ToJsonString());
            SendTeamInfo(room);
        }

        /// <summary>team_change: the member goes over to the other side of a custom room.</summary>
        private void TeamChange(Session _s, JsonNode _arg, string _raw)
        {
            Room room = _s.Room;
            if (room == null)
            {
                _s.Send("team_change", Fail("E0002").ToJsonString());
                return;
            }
            room.Set(_s, new JsonObject { ["team"] = room.Pick(_s, "team") == "1" ? "0" : "1" });
            _s.Send("team_change", Ok().ToJsonString());
            SendTeamInfo(room);
        }

        /// <summary>
        /// get_team_invite_code: the room's code and the join-team link that carries it (act 1, value the code), for the
        /// share text (localization key, "{{url}}" filled from args).
        /// </summary>
        private void TeamInviteCode(Session _s, JsonNode _arg, string _raw)
        {
            if (_s.Room == null)
            {
                _s.Send("get_team_invite_code", Fail("E0002").ToJsonString());
                return;
            }
            var r = Ok();
            r["localization"] = "sns邀請/網址";
            r["args"] = new JsonObject { ["code"] = _s.Room.Id, ["url"] = mServer.BaseUrl + "/team?act=1&value=" + _s.Room.Id };
            _s.Send("get_team_invite_code", r.ToJsonString());
        }

        /// <summary>team_info: the members (the host first) with their roles and ready marks, and the fuids of each side.</summary>
        private void SendTeamInfo(Room _room)
        {
            var members = new JsonArray();
            var teams = new JsonArray(new JsonArray(), new JsonArray());
            foreach (Session m in _room.All())
            {
                members.Add(new JsonObject { ["fuid"] = Str(m.Player["user"], "fuid"), ["name"] = Str(m.Player["user"], "name"), ["role"] = _room.Pick(m, "role"),
                    ["skin"] = _room.Pick(m, "skin"), ["ready"] = _room.Pick(m, "ready") == "1" ? 1 : 0 });
                teams[_room.Pick(m, "team") == "1" ? 1 : 0].AsArray().Add(Str(m.Player["user"], "fuid"));
            }
            var info = Ok();
            info["members"] = members;
            info["map"] = _room.Map;
            info["team"] = teams;
            _room.Others(null, "team_info", info);
        }

        /// <summary>ready_start {weapon, role, skin}: the member is ready with a role it has.</summary>
        private void ReadyStart(Session _s, JsonNode _arg, string _raw)
        {
            string role = Str(_arg, "role");
            JsonNode gun = _s.Player["backpack"][Str(_arg, "weapon")];
            if (_s.Room == null || _s.Player["roles"][role] == null)
            {
                _s.Send("ready_start", Fail("E0002").ToJsonString());
                return;
            }
            _s.Room.Set(_s, _arg);
            _s.Room.Set(_s, new JsonObject { ["ready"] = "1" });
            // the battle items brought along (item/<id>: the stock), as many as the backpack holds
            foreach (JsonNode item in _arg["item"] as JsonArray ?? new JsonArray())
                if (item != null)
                    _s.Room.Set(_s, new JsonObject { ["item/" + Str(item, "item_id")] = Math.Min(Int(item, "item_num"),
                        _s.Player["backpack"].AsObject().Where(kv => Str(kv.Value, "item_id") == Str(item, "item_id")).Sum(kv => Int(kv.Value, "item_num"))).ToString() });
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
            // the sides are teams 1 and 2 (the array's index; 0 is no side)
            var teams = new JsonArray(new JsonArray(), new JsonArray(), new JsonArray());
            foreach (Session m in _room.All())
            {
                players[_room.RidOf(m).ToString()] = Fighter(_room, m);
                teams[_room.Pick(m, "team") == "1" ? 2 : 1].AsArray().Add(_room.RidOf(m));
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
            r["ccs"] = 1;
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
                    ["winningScore"] = WINNING_SCORE, ["remainingTime"] = Room.GAME_SECONDS }.ToJsonString());
                BeginFight(room);
                System.Threading.Tasks.Task.Delay(Room.GAME_SECONDS * 1000).ContinueWith(u => { if (m.Room == room) Final(room, m); });
            }));
        }

        /// <summary>team_start: a single-player stage costs its energy and starts at once (match_start).</summary>
        private void TeamStart(Session _s, JsonNode _arg, string _raw)
        {
            Room room = _s.Room;
            if (room == null)
            {
                _s.Send("team_start", Fail("E0002").ToJsonString());
                return;
            }
            JsonObject stage = room.Mode == 4 ? Stage(room) : null;
            if (room.Mode == 4 && (stage == null || !mServer.Players.Change(_s.Player, p => UseStamina(p, Int(stage, "消耗能量")))))
            {
                _s.Send("team_start", Fail(stage == null ? "E0002" : "E0047").ToJsonString());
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
                    JsonObject picks = other.PicksOf(m);
                    other.Leave(m);
                    room.Join(m);
                    room.Set(m, picks);
                    room.Set(m, new JsonObject { ["team"] = "1" });
                }
                Match(room);
                return;
            }
            foreach (Session m in room.All()) m.Send("waiting_start", new JsonObject { ["result"] = 1, ["countdown"] = Room.WAIT_SECONDS }.ToJsonString());
            System.Threading.Tasks.Task.Delay(Room.WAIT_SECONDS * 1000).ContinueWith(t => { if (Room.StopWaiting(room)) Match(room); });
        }

        /// <summary>match_start for every member with the items it brought; a battle with other players also gets each one's rid (OLEH).</summary>
        private static void Match(Room _room)
        {
            JsonObject match = Ok();
            match["mode"] = _room.Mode;
            match["region"] = 1;
            match["multi_play_times"] = 1;
            foreach (Session m in _room.All())
            {
                match["item"] = new JsonArray(_room.PicksOf(m).Where(kv => kv.Key.StartsWith("item/") && (string)kv.Value != "0")
                    .Select(kv => (JsonNode)new JsonObject { ["item_id"] = kv.Key.Substring(5), ["item_num"] = int.Parse((string)kv.Value) }).ToArray());
                if (_room.Mode == 4) match["stamina"] = m.Player["user"]["stamina"].DeepClone();
                m.Send("match_start", match.ToJsonString());
                if (_room.Mode != 4 && _room.Mode != 7) m.Send("OLEH", new JsonObject { ["rid"] = _room.RidOf(m) }.ToJsonString());
            }
        }

        /// <summary>waiting_cancel / match_cancel: the room stops waiting for an opponent.</summary>
        private static void CancelWait(Session _s, string _name)
        {
            bool stopped = _s.Room != null && Room.StopWaiting(_s.Room);
            foreach (Session m in _s.Room == null ? new[] { _s } : _s.Room.All()) m.Send(_name, (stopped ? Ok() : Fail("E0002")).ToJsonString());
        }

        /// <summary>member_invite {fuid} / member_invite_by_name {name}: an online player is asked to join this room.</summary>
        private void MemberInvite(Session _s, string _name, Func<Session, bool> _who)
        {
            Session target = mServer.Online().FirstOrDefault(o => o.Player != null && o != _s && _who(o));
            if (_s.Room == null || target == null)
            {
                _s.Send(_name, Fail("E0002").ToJsonString());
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
                _s.Send(_name, Fail("E0002").ToJsonString());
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

        private bool UseStamina(JsonObject _player, int _cost)
        {
            Regain(_player);
            JsonArray stamina = (JsonArray)_player["user"]["stamina"];
            if ((int)stamina[0] < _cost) return false;
            stamina[0] = (int)stamina[0] - _cost;
            Regain(_player);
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
                _s.Send("game_finish", Fail("E0002").ToJsonString());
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
                stages[owner][chapter][section] = new JsonObject { ["medal"] = Int(old, "medal") | medal, ["times"] = (old == null ? Int(stage, "挑戰次數上限") : Int(old, "times")) - 1 };
                if (win) Unlock(p, stage);
                return r;
            });
            room.Leave(_s);
            _s.Send("game_finish", reply.ToJsonString());
        }

        private const int TAKE_PART_GOLD = 50, TAKE_PART_EXP = 10, TAKE_PART_ROLE_EXP = 20;

        /// <summary>
        /// game_over, then final: the side with the higher score wins (1), the other loses (-1), even scores tie (0), with
        /// each fighter's kills and deaths; each member is paid for taking part (gold, experience and the role's experience
        /// into the record), and told first of the levels that rose (level_up: user and role [old, new]).
        /// </summary>
        private void Final(Room _room, Session _m)
        {
            Fight fight = FightOf(_room);
            int[] score = new int[2];
            if (fight != null)
                lock (fight)
                {
                    if (!fight.Ended.Add(_m)) return;
                    fight.Over = true;
                    fight.Score.CopyTo(score, 0);
                }
            _m.Send("game_over", Ok().ToJsonString());
            var personal = fight != null ? (JsonArray)Personal(fight)["data"].DeepClone()
                : new JsonArray(_room.All().Select(o => (JsonNode)new JsonObject { ["who"] = _room.RidOf(o), ["kills"] = 0, ["deaths"] = 0, ["assist"] = 0, ["score"] = 0 }).ToArray());
            string role = _room.Pick(_m, "role");
            JsonObject up = mServer.Players.Change(_m.Player, p =>
            {
                JsonObject user = (JsonObject)p["user"], r = Ok();
                int level = Int(user, "level", 1), stamina = (int)user["stamina"][2];
                user["money"][1] = (int)user["money"][1] + TAKE_PART_GOLD;
                AddExp(user, TAKE_PART_EXP);
                if (Int(user, "level", 1) != level)
                    r["user"] = new JsonObject { ["level"] = new JsonArray(level, Int(user, "level", 1)), ["stamina"] = new JsonArray(stamina, (int)user["stamina"][2]), ["unlock_mode"] = 0 };
                JsonObject roleUp = AddRoleExp(p["roles"][role] as JsonObject, role, TAKE_PART_ROLE_EXP);
                if (roleUp != null) r["role"] = roleUp;
                return r;
            });
            if (up.Count > 1) _m.Send("level_up", up.ToJsonString());
            _m.Send("final", new JsonObject
            {
                ["region"] = Int(_room.All().Select(_room.PicksOf).FirstOrDefault(), "region", 1), ["partyRemainTime"] = Room.WAIT_SECONDS * 3, ["multi_play_times"] = 1, ["personal"] = new JsonObject { ["data"] = personal },
                ["teamResult"] = new JsonArray(new JsonObject { ["team"] = 1, ["result"] = Math.Sign(score[0] - score[1]) }, new JsonObject { ["team"] = 2, ["result"] = Math.Sign(score[1] - score[0]) }),
                ["reward"] = new JsonObject { ["gamoney"] = TAKE_PART_GOLD, ["roleExp"] = TAKE_PART_ROLE_EXP, ["userExp"] = TAKE_PART_EXP, ["rankingScore"] = 0, ["drop"] = new JsonArray() },
            }.ToJsonString());
        }

        /// <summary>Adds experience; the account level is the highest rank whose experience is reached, and sets the stamina cap.</summary>
        private void AddExp(JsonObject _user, int _exp)
        {
            _user["exp"] = (int)_user["exp"] + _exp;
            JsonObject rank = Table("account_rank").Values.Where(r => Int(r, "累積經驗值") <= (int)_user["exp"]).OrderBy(r => Int(r, "累積經驗值")).LastOrDefault();
            if (rank != null && int.Parse(Str(rank, "Id")) > (int)_user["level"])
            {
                _user["level"] = int.Parse(Str(rank, "Id"));
                _user["stamina"][2] = Int(rank, "行動體力");
            }
        }

        /// <summary>
        /// Adds a role's experience; its level is the highest role rank reached (to the role's cap). When it rose, the
        /// level_up's role part: level, arm and hp [old, new].
        /// </summary>
        private JsonObject AddRoleExp(JsonObject _role, string _name, int _exp)
        {
            if (_role == null) return null;
            JsonObject c = Table("character").Values.FirstOrDefault(r => Str(r, "名稱") == _name);
            int level = Int(_role, "level", 1);
            _role["exp"] = Int(_role, "exp") + _exp;
            JsonObject rank = Table("character_rank").Values.Where(r => Int(r, "累積經驗值") <= (int)_role["exp"]).OrderBy(r => Int(r, "累積經驗值")).LastOrDefault();
            int now = rank == null ? level : Math.Min(int.Parse(Str(rank, "Id")), Int(c, "角色等級上限", 1));
            if (now <= level) return null;
            _role["level"] = now;
            return new JsonObject { ["level"] = new JsonArray(level, now), ["arm"] = new JsonArray(Int(_role, "arm"), Int(_role, "arm")), ["hp"] = new JsonArray(RoleHp(c, level), RoleHp(c, now)) };
        }

        /// <summary>A role's hp at a level: from the table's base to its top, evenly over the levels to the cap.</summary>
        private static int RoleHp(JsonObject _character, int _level)
        {
            int cap = Int(_character, "角色等級上限", 1), hp = Int(_character, "HP值"), top = Int(_character, "HP值上限");
            return cap <= 1 ? hp : (int)Math.Round(hp + (double)(top - hp) * (Math.Min(_level, cap) - 1) / (cap - 1));
        }

        /// <summary>Stage rewards: gold, experience and each listed drop with an even chance, into the record.</summary>
        private JsonArray PayStage(JsonObject _player, JsonObject _stage, JsonObject _changed)
        {
            JsonObject user = (JsonObject)_player["user"];
            user["money"][1] = (int)user["money"][1] + Int(_stage, "獎勵戰幣");
            AddExp(user, Int(_stage, "獎勵經驗"));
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
                if (stage == null) return Fail("E0002");
                string owner = Str(stage, "誰的關卡"), chapter = Str(_arg, "chapter"), section = Str(_arg, "section");
                JsonNode record = p["stage"][owner] == null || p["stage"][owner][chapter] == null ? null : p["stage"][owner][chapter][section];
                int tickets = Int(stage, "消耗掃蕩券");
                var backpack = p["backpack"].AsObject();
                string ticketKey = backpack.Where(kv => Str(kv.Value, "item_id") == "80005").Select(kv => kv.Key).FirstOrDefault();
                if (Int(record, "medal") != 7) return Fail("E0087");
                if (Int(record, "times") < 1) return Fail("E0082");
                if (ticketKey == null || Int(backpack[ticketKey], "item_num") < tickets) return Fail("E0088");
                if (!UseStamina(p, Int(stage, "消耗能量"))) return Fail("E0047");
                var changed = new JsonObject();
                backpack[ticketKey]["item_num"] = Int(backpack[ticketKey], "item_num") - tickets;
                changed[ticketKey] = backpack[ticketKey].DeepClone();
                if (Int(backpack[ticketKey], "item_num") == 0) backpack.Remove(ticketKey);
                var r = Ok();
                r["drop"] = PayStage(p, stage, changed);
                record["times"] = Int(record, "times") - 1;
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
        public readonly string Role;
        public string Map;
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

        /// <summary>All of a member's choices and marks, to take along to another room.</summary>
        public JsonObject PicksOf(Session _s)
        {
            lock (Members)
            {
                Dictionary<string, string> picks;
                var o = new JsonObject();
                if (mPicks.TryGetValue(_s, out picks))
                    foreach (var kv in picks) o[kv.Key] = kv.Value;
                return o;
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

        /// <summary>Each member's place by rid (x, y, z, yaw in radians) from its client's position frames: the first and the last reported.</summary>
        public readonly Dictionary<int, float[]> FirstPlace = new Dictionary<int, float[]>(), LastPlace = new Dictionary<int, float[]>();

        /// <summary>Passes a battle frame to the other members; a position frame ([0x82][size][rid][x][y][z][yaw]) is kept as its rid's place.</summary>
        public void Relay(Session _from, byte[] _frame)
        {
            if (_frame[0] == 0x82 && _frame.Length == 25)
                lock (LastPlace)
                {
                    int rid = BitConverter.ToInt32(_frame, 5);
                    LastPlace[rid] = Enumerable.Range(0, 4).Select(i => BitConverter.ToSingle(_frame, 9 + 4 * i)).ToArray();
                    if (!FirstPlace.ContainsKey(rid)) FirstPlace[rid] = LastPlace[rid];
                }
            Session[] others;
            lock (Members) others = Members.Where(m => m != _from).ToArray();
            foreach (Session m in others) m.Write(_frame);
        }
    }
}
