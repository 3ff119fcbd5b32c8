// Stand-in for the game server's PvP battle rules (not available): each fighter's hp, kills and deaths and the teams'
// scores, from game_begin to the final. A client's hit takes its weapon's attack (the item table) from each foe it
// names (hp); a fighter brought to 0 is killed (kill, personal), revived after a wait (revive), and scores for the
// killer's team where kills count (Assault, DoA: score, the battle ends at the winning score). In Death Match nobody
// is revived: a side with no one left loses the round (changeRound, score); all come back for the next, and the
// first to win ROUNDS_TO_WIN rounds wins the battle. A fighter comes back at the first place its client reported.
// Occupy's point (capturePoint) and Death Match's base points (basePoint) are given at the start; the battle's state
// (gameState) is sent on the server's clock, with each fighter's last reported place. A member picks the
// voice channel it talks on (voiceChannel). A battle item from the member's stock is used (useItem): it leaves the
// backpack, every member sees the use, and a healing item gives hp back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal sealed partial class Commands
    {
        public const int WINNING_SCORE = 10, ROUNDS_TO_WIN = 2, REVIVE_SECONDS = 3, STATE_SECONDS = 5;
        private static readonly Dictionary<Room, Fight> sFights = new Dictionary<Room, Fight>();

        /// <summary>A room's battle: every fighter's hp, team, kills and deaths (by rid), the two teams' scores.</summary>
        private sealed class Fight
        {
            public readonly Dictionary<int, int> Hp = new Dictionary<int, int>(), MaxHp = new Dictionary<int, int>(), Team = new Dictionary<int, int>(),
                Kills = new Dictionary<int, int>(), Deaths = new Dictionary<int, int>();
            public readonly int[] Score = new int[2];
            public DateTime End;
            public bool Over;
            /// <summary>The members told of the end: the game-length timer, the winning kill and the stage clock end it once each.</summary>
            public readonly HashSet<Session> Ended = new HashSet<Session>();
        }

        private void AddBattleEvents()
        {
            mHandlers["hit"] = Hit;
            mHandlers["voiceChannel"] = VoiceChannel;
            mHandlers["useItem"] = UseBattleItem;
        }

        /// <summary>
        /// useItem {position, orientation, itemID}: a living fighter uses one of the items it brought or bought (its stock,
        /// item/&lt;id&gt;): one fewer in the stock (itemChange) and the backpack, the use (with its rid) to every member, and
        /// what the item's buff heals at once (RecoverHP) back to its hp, up to the most.
        /// </summary>
        private void UseBattleItem(Session _s, JsonNode _arg, string _raw)
        {
            Room room = _s.Room;
            Fight fight = FightOf(room);
            string id = Str(_arg, "itemID");
            int rid = room == null ? 0 : room.RidOf(_s), left, hp;
            if (fight == null || !int.TryParse(room.Pick(_s, "item/" + id), out left) || left <= 0) return;
            lock (fight)
                if (fight.Over || !fight.Hp.ContainsKey(rid) || fight.Hp[rid] <= 0) return;
            room.Set(_s, new JsonObject { ["item/" + id] = (left - 1).ToString() });
            mServer.Players.Change(_s.Player, p => Consume(p, id, 1));
            JsonObject item;
            Table("item").TryGetValue(id, out item);
            ItemChange(_s, id, -1, Int(item, "冷卻時間"));
            room.Others(null, "useItem", new JsonObject { ["rid"] = rid, ["itemID"] = id, ["position"] = _arg["position"]?.DeepClone(),
                ["orientation"] = _arg["orientation"]?.DeepClone(), ["itemRID"] = 0 });
            int heal = Heal(id);
            if (heal <= 0) return;
            lock (fight) hp = fight.Hp[rid] = Math.Min(fight.MaxHp[rid], fight.Hp[rid] + heal);
            room.Others(null, "hp", new JsonObject { ["who"] = rid, ["hits"] = new JsonArray(new JsonObject { ["target"] = rid, ["patch"] = heal, ["result"] = hp }) });
        }

        /// <summary>itemChange {itemID, amount, acquired, patch, cooldown}: the member's stock of an item after a change, and the wait (ms) before its next use.</summary>
        private static void ItemChange(Session _s, string _id, int _patch, int _cooldown)
        {
            int left;
            int.TryParse(_s.Room.Pick(_s, "item/" + _id), out left);
            var r = Ok();
            r["itemID"] = _id;
            r["amount"] = left;
            r["acquired"] = 0;
            r["patch"] = _patch;
            r["cooldown"] = _cooldown;
            _s.Send("itemChange", r.ToJsonString());
        }

        /// <summary>What a supply item (type 10) heals at once: the RecoverHP commands (59001, first variable) of its buff (item constant 1).</summary>
        private int Heal(string _itemId)
        {
            JsonObject item, buff;
            if (!Table("item").TryGetValue(_itemId, out item) || Int(item, "道具類別") != 10 || !Table("buff").TryGetValue(Str(item, "道具常數1"), out buff)) return 0;
            int heal = 0;
            for (int i = 1; i <= 4; i++)
                if (Int(buff, "指令" + i + "編號") == 59001) heal += Int(buff, "指令" + i + "變數1");
            return heal;
        }

        /// <summary>voiceChannel {channel}: the member talks to its team (1) or to all (2) from now on.</summary>
        private void VoiceChannel(Session _s, JsonNode _arg, string _raw)
        {
            int channel = Int(_arg, "channel");
            if (_s.Room == null || channel < 1 || channel > 2)
            {
                _s.Send("voiceChannel", Fail("E0002").ToJsonString());
                return;
            }
            _s.Room.Set(_s, new JsonObject { ["voice"] = channel.ToString() });
            var r = Ok();
            r["channel"] = channel;
            _s.Send("voiceChannel", r.ToJsonString());
        }

        private static Fight FightOf(Room _room)
        {
            Fight f;
            lock (sFights) return _room != null && sFights.TryGetValue(_room, out f) ? f : null;
        }

        /// <summary>At game_begin (once a room): the fighters at full hp, the mode's points, and the clock's gameState.</summary>
        private void BeginFight(Room _room)
        {
            var fight = new Fight { End = DateTime.UtcNow.AddSeconds(Room.GAME_SECONDS) };
            lock (sFights)
            {
                if (sFights.ContainsKey(_room)) return;
                sFights[_room] = fight;
            }
            foreach (Session m in _room.All())
            {
                int rid = _room.RidOf(m);
                fight.MaxHp[rid] = fight.Hp[rid] = (int)Fighter(_room, m)["maxHP"];
                fight.Team[rid] = _room.Pick(m, "team") == "1" ? 1 : 0;
                fight.Kills[rid] = fight.Deaths[rid] = 0;
            }
            if (_room.Mode == 8)
                _room.Others(null, "capturePoint", new JsonObject { ["id"] = 1, ["status"] = 1,
                    ["extra"] = new JsonObject { ["model"] = "EF_BlueMineral01", ["timeLength"] = 60, ["speedupFactor"] = 1, ["position"] = new JsonArray(0, 0, 0), ["radius"] = 5 } });
            if (_room.Mode == 10)
                _room.Others(null, "basePoint", new JsonObject { ["points"] = new JsonArray(new[] { 0, 1 }.Select(t => (JsonNode)new JsonObject
                    { ["id"] = t + 1, ["rid"] = 0, ["hp"] = 0, ["maxHP"] = 0, ["team"] = t + 1, ["extra"] = new JsonObject { ["model"] = "EF_MineralStove01" } }).ToArray()) });
            System.Threading.Tasks.Task.Run(async () =>
            {
                while (!fight.Over && _room.All().Length > 0)
                {
                    await System.Threading.Tasks.Task.Delay(STATE_SECONDS * 1000);
                    if (!fight.Over) _room.Others(null, "gameState", GameState(_room, fight));
                }
            });
        }

        /// <summary>gameState: the scores, each fighter's record, the hp and last place of those whose clients reported one (the
        /// client puts a fighter without a place at the origin), the time left.</summary>
        private static JsonObject GameState(Room _room, Fight _fight)
        {
            lock (_fight)
            lock (_room.LastPlace)
                return new JsonObject
                {
                    ["score"] = Scores(_fight), ["personal"] = Personal(_fight),
                    ["player"] = new JsonArray(_fight.Hp.Where(kv => _room.LastPlace.ContainsKey(kv.Key)).Select(kv =>
                    {
                        float[] p = _room.LastPlace[kv.Key];
                        return (JsonNode)new JsonObject { ["who"] = kv.Key, ["hp"] = kv.Value, ["position"] = new JsonArray(p[0], p[1], p[2]), ["orientation"] = new JsonArray(p[3]) };
                    }).ToArray()),
                    ["remainingTime"] = Math.Max(0, (int)(_fight.End - DateTime.UtcNow).TotalSeconds),
                };
        }

        private static JsonObject Scores(Fight _fight)
        {
            return new JsonObject { ["data"] = new JsonArray(new JsonObject { ["team"] = 1, ["score"] = _fight.Score[0] }, new JsonObject { ["team"] = 2, ["score"] = _fight.Score[1] }) };
        }

        private static JsonObject Personal(Fight _fight)
        {
            return new JsonObject { ["data"] = new JsonArray(_fight.Hp.Keys.Select(rid => (JsonNode)new JsonObject
                { ["who"] = rid, ["kills"] = _fight.Kills[rid], ["deaths"] = _fight.Deaths[rid], ["assist"] = 0, ["score"] = _fight.Kills[rid] }).ToArray()) };
        }

        /// <summary>hit {who, item | skillID, hits: [rid], origin, hitPosition}: the weapon's attack off each living foe named.</summary>
        private void Hit(Session _s, JsonNode _arg, string _raw)
        {
            Fight fight = FightOf(_s.Room);
            int who = Int(_arg, "who");
            JsonObject weapon;
            Table("item").TryGetValue(Str(_arg, "item"), out weapon);
            int damage = Int(weapon, "攻擊力");
            var hits = new JsonArray();
            var killed = new List<int>();
            if (fight == null || damage <= 0 || !(_arg["hits"] is JsonArray)) return;
            lock (fight)
            {
                if (fight.Over || !fight.Hp.ContainsKey(who) || fight.Hp[who] <= 0) return;
                foreach (JsonNode v in _arg["hits"].AsArray())
                {
                    int victim = (int)v;
                    if (!fight.Hp.ContainsKey(victim) || fight.Hp[victim] <= 0 || fight.Team[victim] == fight.Team[who]) continue;
                    fight.Hp[victim] = Math.Max(0, fight.Hp[victim] - damage);
                    hits.Add(new JsonObject { ["target"] = victim, ["patch"] = -damage, ["result"] = fight.Hp[victim] });
                    if (fight.Hp[victim] == 0) killed.Add(victim);
                }
            }
            if (hits.Count == 0) return;
            _s.Room.Others(null, "hp", new JsonObject { ["who"] = who, ["hits"] = hits });
            foreach (int victim in killed) Kill(_s.Room, fight, who, victim);
        }

        /// <summary>A fighter brought to 0 hp: the kill, the records, the score or the round, and the revive or the end.</summary>
        private void Kill(Room _room, Fight _fight, int _who, int _victim)
        {
            int team = _fight.Team[_who];
            bool roundOver = false, won;
            lock (_fight)
            {
                _fight.Kills[_who]++;
                _fight.Deaths[_victim]++;
                if (_room.Mode == 1 || _room.Mode == 3) _fight.Score[team]++;
                if (_room.Mode == 10 && _fight.Hp.All(kv => _fight.Team[kv.Key] == team || kv.Value == 0))
                {
                    roundOver = true;
                    _fight.Score[team]++;
                }
                won = _fight.Score[team] >= (_room.Mode == 10 ? ROUNDS_TO_WIN : WINNING_SCORE) && (_room.Mode == 10 || _room.Mode == 1 || _room.Mode == 3);
            }
            _room.Others(null, "kill", new JsonObject { ["who"] = _who, ["victim"] = _victim, ["serial"] = _fight.Kills[_who], ["timeout"] = _room.Mode == 10 ? 0 : REVIVE_SECONDS });
            _room.Others(null, "personal", Personal(_fight));
            if (_room.Mode == 10 && roundOver) _room.Others(null, "changeRound", new JsonObject { ["team"] = team + 1 });
            if (_room.Mode == 1 || _room.Mode == 3 || roundOver) _room.Others(null, "score", Scores(_fight));
            if (won)
            {
                foreach (Session m in _room.All()) Final(_room, m);
                return;
            }
            if (_room.Mode == 10 && !roundOver) return;
            System.Threading.Tasks.Task.Delay(REVIVE_SECONDS * 1000).ContinueWith(t =>
            {
                foreach (int rid in _room.Mode == 10 ? _fight.Hp.Keys.ToArray() : new[] { _victim })
                {
                    lock (_fight)
                    {
                        if (_fight.Over) return;
                        _fight.Hp[rid] = _fight.MaxHp[rid];
                    }
                    var revive = new JsonObject { ["who"] = rid, ["hp"] = _fight.MaxHp[rid] };
                    float[] place;
                    lock (_room.LastPlace) _room.FirstPlace.TryGetValue(rid, out place);
                    if (place != null)
                    {
                        // the quaternion (x, y, z, w) of a turn by the yaw about the up axis
                        revive["position"] = new JsonArray(place[0], place[1], place[2]);
                        revive["orientation"] = new JsonArray(0, (float)Math.Sin(place[3] / 2), 0, (float)Math.Cos(place[3] / 2));
                    }
                    _room.Others(null, "revive", revive);
                }
            });
        }
    }
}
