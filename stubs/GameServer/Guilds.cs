// Stand-in for the game server's guilds (not available): create, list, search, detail, members, applications,
// approval, refusal, kicking, jobs and leaving, kept with the players. Jobs: 1 member, 2 vice leader, 3 leader (a
// promotion is the job plus one, as EditGuildJobPanel sends it); a guild whose apply_for is above 0 takes applicants
// at once.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal sealed partial class Commands
    {
        private const int MEMBER = 1, VICE = 2, LEADER = 3, GUILD_SIZE = 30;

        private void AddGuildHandlers()
        {
            mHandlers["guild_create"] = GuildCreate;
            mHandlers["guild_list"] = (s, a, raw) => GuildReply(s, "guild_list", g => new JsonObject { ["guilds"] = new JsonArray(GuildCards(x => true)) });
            mHandlers["guild_search"] = (s, a, raw) => GuildReply(s, "guild_search", g => new JsonObject { ["guilds"] = new JsonArray(GuildCards(x => Str(x, "name").Contains(Str(a, "name")))) });
            // no id (the guild page opened without one): the player's own guild
            mHandlers["guild_detail"] = (s, a, raw) => GuildReply(s, "guild_detail", g => (Str(a, "guild_id") == "" ? g : Guild(Str(a, "guild_id"))) is JsonObject x ? new JsonObject { ["guild"] = GuildUnit(x) } : null);
            mHandlers["guild_member_list"] = (s, a, raw) => GuildReply(s, "guild_member_list", g => Guild(Str(a, "guild_id")) == null ? null : new JsonObject { ["members"] = GuildMembers(Guild(Str(a, "guild_id"))) });
            mHandlers["guild_apply_for"] = GuildApplyFor;
            mHandlers["guild_apply_list"] = (s, a, raw) => GuildReply(s, "guild_apply_list", g => g == null || Job(g, s) < VICE ? null : new JsonObject { ["members"] = Applicants(g) });
            mHandlers["guild_member_apply"] = (s, a, raw) => Applicant(s, "guild_member_apply", Str(a, "fuid"), true);
            mHandlers["guild_member_refuse"] = (s, a, raw) => Applicant(s, "guild_member_refuse", Str(a, "fuid"), false);
            mHandlers["guild_member_kick"] = (s, a, raw) => GuildReply(s, "guild_member_kick", g =>
            {
                string fuid = Str(a, "fuid");
                if (g == null || g["members"][fuid] == null || Job(g, s) < VICE || Job(g, s) <= (int)g["members"][fuid]) return null;
                g["members"].AsObject().Remove(fuid);
                return new JsonObject { ["members"] = GuildMembers(g) };
            });
            mHandlers["guild_job"] = (s, a, raw) => GuildReply(s, "guild_job", g =>
            {
                string fuid = Str(a, "fuid");
                int job = Int(a, "job");
                if (g == null || g["members"][fuid] == null || Job(g, s) != LEADER || job < MEMBER || job >= LEADER) return null;
                g["members"][fuid] = job;
                return new JsonObject { ["members"] = GuildMembers(g) };
            });
            mHandlers["guild_leave"] = (s, a, raw) => GuildReply(s, "guild_leave", g =>
            {
                if (g == null) return null;
                bool leader = Job(g, s) == LEADER;
                JsonObject members = (JsonObject)g["members"];
                members.Remove(Fuid(s.Player));
                var next = members.OrderByDescending(m => (int)m.Value).Select(m => m.Key).FirstOrDefault();
                if (next == null) mServer.Players.Guilds.Remove(Str(g, "guild_id"));
                else if (leader) members[next] = LEADER;
                return new JsonObject();
            });
        }

        private static string Fuid(JsonNode _player)
        {
            return Str(_player["user"], "fuid");
        }

        private JsonObject Guild(string _id)
        {
            return mServer.Players.Guilds[_id ?? string.Empty] as JsonObject;
        }

        private JsonObject GuildOf(JsonNode _player)
        {
            string fuid = Fuid(_player);
            return mServer.Players.Guilds.Select(g => (JsonObject)g.Value).FirstOrDefault(g => g["members"][fuid] != null);
        }

        private static int Job(JsonObject _guild, Session _s)
        {
            JsonNode job = _guild["members"][Fuid(_s.Player)];
            return job == null ? 0 : (int)job;
        }

        /// <summary>Runs a guild command on the player's own guild (null when none) under the record lock; a null answer is a refusal, a failed one its own.</summary>
        private void GuildReply(Session _s, string _name, Func<JsonObject, JsonObject> _answer)
        {
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                JsonObject r = _answer(GuildOf(p));
                if (r == null) return Fail("E0002");
                r["result"] ??= 1;
                return r;
            });
            _s.Send(_name, reply.ToJsonString());
        }

        private JsonNode[] GuildCards(Func<JsonObject, bool> _which)
        {
            return mServer.Players.Guilds.Select(g => (JsonObject)g.Value).Where(_which).Select(g => (JsonNode)new JsonObject
            {
                ["level"] = Int(g, "level", 1), ["guild_id"] = Str(g, "guild_id"), ["name"] = Str(g, "name"), ["master"] = Str(GuildUnit(g), "master"),
                ["member"] = new JsonArray(g["members"].AsObject().Count, GUILD_SIZE), ["icon"] = g["icon"].DeepClone(),
            }).ToArray();
        }

        private JsonObject GuildUnit(JsonObject _guild)
        {
            string leader = _guild["members"].AsObject().Where(m => (int)m.Value == LEADER).Select(m => m.Key).FirstOrDefault();
            JsonObject master = mServer.Players.ByFuid(leader ?? string.Empty);
            return new JsonObject
            {
                ["guild_id"] = Str(_guild, "guild_id"), ["name"] = Str(_guild, "name"), ["master"] = master == null ? "" : Str(master["user"], "name"),
                ["level"] = Int(_guild, "level", 1), ["exp"] = new JsonArray(0, 100), ["member"] = new JsonArray(_guild["members"].AsObject().Count, GUILD_SIZE),
                ["icon"] = _guild["icon"].DeepClone(), ["introduce"] = Str(_guild, "introduce"), ["msg"] = Str(_guild, "msg"),
            };
        }

        private JsonArray GuildMembers(JsonObject _guild)
        {
            var list = new JsonArray();
            foreach (var m in _guild["members"].AsObject())
            {
                JsonObject p = mServer.Players.ByFuid(m.Key);
                if (p != null)
                    list.Add(new JsonObject { ["fuid"] = m.Key, ["pic_url"] = Str(p["user"]["mugshot"], "url"), ["name"] = Str(p["user"], "name"),
                        ["level"] = Int(p["user"], "level", 1), ["medal"] = 0, ["job"] = (int)m.Value });
            }
            return list;
        }

        private JsonArray Applicants(JsonObject _guild)
        {
            var list = new JsonArray();
            foreach (JsonNode fuid in _guild["applicants"].AsArray())
            {
                JsonObject p = mServer.Players.ByFuid(fuid.ToString());
                if (p != null)
                    list.Add(new JsonObject { ["pic_url"] = Str(p["user"]["mugshot"], "url"), ["name"] = Str(p["user"], "name"),
                        ["main_role"] = p["roles"].AsObject().Select(r => r.Key).FirstOrDefault() ?? "", ["fuid"] = fuid.ToString() });
            }
            return list;
        }

        /// <summary>guild_create {name, icon, introduce, msg, apply_for, member_invite}: a named player outside any guild founds one
        /// and leads it, paying the gold of the pay table's 創立公會 row (the new wallet follows).</summary>
        private void GuildCreate(Session _s, JsonNode _arg, string _raw)
        {
            string name = Str(_arg, "name").Trim();
            JsonObject price;
            Table("pay_ui").TryGetValue("創立公會", out price);
            JsonArray money = (JsonArray)_s.Player["user"]["money"];
            GuildReply(_s, "guild_create", g =>
            {
                if (g != null || name.Length == 0 || mServer.Players.Guilds.Any(x => Str(x.Value, "name") == name)) return null;
                if ((int)money[1] < Int(price, "總價")) return Fail("E0146");
                money[1] = (int)money[1] - Int(price, "總價");
                string id = (mServer.Players.Guilds.Select(x => int.Parse(x.Key)).DefaultIfEmpty(500).Max() + 1).ToString();
                var guild = new JsonObject
                {
                    ["guild_id"] = id, ["name"] = name, ["level"] = 1, ["icon"] = _arg["icon"] is JsonArray ? _arg["icon"].DeepClone() : new JsonArray("", "", "", "", "", ""),
                    ["introduce"] = Str(_arg, "introduce"), ["msg"] = Str(_arg, "msg"), ["apply_for"] = Int(_arg, "apply_for"), ["member_invite"] = Int(_arg, "member_invite"),
                    ["members"] = new JsonObject { [Fuid(_s.Player)] = LEADER }, ["applicants"] = new JsonArray(),
                };
                mServer.Players.Guilds[id] = guild;
                return new JsonObject { ["guild"] = GuildUnit(guild) };
            });
            _s.Send("wallet", new JsonObject { ["result"] = 1, ["money"] = money.DeepClone() }.ToJsonString());
        }

        /// <summary>guild_apply_for {guild_id}: joins at once where the guild takes everyone, else waits for approval.</summary>
        private void GuildApplyFor(Session _s, JsonNode _arg, string _raw)
        {
            JsonObject target = Guild(Str(_arg, "guild_id"));
            GuildReply(_s, "guild_apply_for", g =>
            {
                string fuid = Fuid(_s.Player);
                if (g != null || target == null || target["members"].AsObject().Count >= GUILD_SIZE) return null;
                if (Int(target, "apply_for") > 0) target["members"][fuid] = MEMBER;
                else if (!target["applicants"].AsArray().Any(f => f.ToString() == fuid)) target["applicants"].AsArray().Add(fuid);
                return new JsonObject();
            });
        }

        /// <summary>guild_member_apply / guild_member_refuse {fuid}: a leader or vice leader takes or turns away an applicant.</summary>
        private void Applicant(Session _s, string _name, string _fuid, bool _take)
        {
            GuildReply(_s, _name, g =>
            {
                JsonArray applicants = g == null ? null : g["applicants"].AsArray();
                JsonNode entry = applicants == null ? null : applicants.FirstOrDefault(f => f.ToString() == _fuid);
                if (entry == null || Job(g, _s) < VICE) return null;
                applicants.Remove(entry);
                JsonObject player = mServer.Players.ByFuid(_fuid);
                if (_take && player != null && GuildOf(player) == null && g["members"].AsObject().Count < GUILD_SIZE) g["members"][_fuid] = MEMBER;
                return new JsonObject { ["members"] = Applicants(g) };
            });
        }
    }
}
