// Stand-in for the game server's weapon parameter upgrades and payment ends (not available): upgrade answered from
// the player's record and the material table as MembersWeaponParametersUpgradePanel reads it; every payment stays
// unpaid, each answered under its own name in the shape its com_* handler reads (ClientData_Payment.cs,
// ClientData.Battle.cs, ClientData.LobbyJobs.cs).
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal sealed partial class Commands
    {
        private void AddStore()
        {
            mHandlers["upgrade"] = Upgrade;
            mHandlers["begin_bill"] = (s, a, raw) => Unpaid(s, "begin_bill", raw, new JsonArray(-1, "unpaid")); // -1: the purchase failed
            mHandlers["iapp_bill_consume"] = (s, a, raw) => Unpaid(s, "iapp_bill_consume", raw, new JsonArray(new JsonArray())); // no receipt to consume
            mHandlers["finish_bill"] = (s, a, raw) => Unpaid(s, "finish_bill", raw, Fail("E0002"));
            mHandlers["ios_bill_done64"] = (s, a, raw) => Unpaid(s, "ios_bill_done64", raw, Fail("E0002"));
            mHandlers["ios_bill_pre"] = (s, a, raw) => Unpaid(s, "ios_bill_pre", raw, new JsonArray(0, "unpaid"));
            mHandlers["iapp_bill_plan"] = (s, a, raw) => s.Send("iapp_bill_plan", new JsonArray(Table("iap").Keys.Select(k => (JsonNode)k).ToArray()).ToJsonString());
        }

        private static void Unpaid(Session _s, string _name, string _raw, JsonNode _reply)
        {
            Server.Log("payment refused (unpaid): " + _name + " " + _raw);
            _s.Send(_name, _reply.ToJsonString());
        }

        /// <summary>The parameters as the upgrade request names them (WeaponItem.ConvertWeaponParamToFormat).</summary>
        private static readonly Dictionary<string, string> PARAMETERS = new Dictionary<string, string>
        {
            { "star", "武器星等" }, { "damage", "傷害力" }, { "rate", "射速" }, { "critical", "暴擊" }, { "reload", "裝填時間" },
            { "penetrate", "穿透力" }, { "clip", "彈匣容量" }, { "preheat", "預熱時間" }, { "blast", "爆炸範圍" },
        };

        /// <summary>
        /// upgrade {"id": gun's backpack key, "ability": parameter[, "all":"1"]}: a level of one parameter for the gold and
        /// the gun's pieces (its exchange item) the material table asks at the parameter's level (the table's row is the
        /// gun's weapon type). A parameter stays below the gun's level, the star rank (the gun's level itself) aside;
        /// "all" upgrades while that holds and the player can pay. E0146 when the gold is short, E0002 for the rest.
        /// </summary>
        private void Upgrade(Session _s, JsonNode _arg, string _raw)
        {
            string key = Str(_arg, "id"), ability = Str(_arg, "ability");
            if (mItems == null) mItems = Table("item");
            var materials = Table("material");
            JsonObject reply = mServer.Players.Change(_s.Player, p =>
            {
                JsonNode gun = p["backpack"][key];
                JsonObject row = null, material = null;
                if (gun == null || (int)gun["item_type"][0] != 11 || !PARAMETERS.ContainsKey(ability) || !mItems.TryGetValue(Str(gun, "item_id"), out row)) return Fail("E0002");
                materials.TryGetValue(gun["item_type"][1].ToString(), out material);
                JsonNode option = material == null ? null : material["Parameter"]["ParamOptions"].AsArray().FirstOrDefault(o => Str(o, "Option") == PARAMETERS[ability]);
                if (option == null) return Fail("E0002");
                JsonObject extra = (JsonObject)(gun["item_extra"] = gun["item_extra"] as JsonObject ?? new JsonObject());
                JsonObject levels = (JsonObject)(extra["extend_status_level"] = extra["extend_status_level"] as JsonObject ?? new JsonObject());
                var changed = new JsonObject();
                string err = null;
                int done = 0;
                while (err == null && (done == 0 || Str(_arg, "all") == "1"))
                {
                    int level = ability == "star" ? Int(extra, "level", 1) : Int(levels, ability, 1);
                    JsonNode need = option["Levels"].AsArray().FirstOrDefault(l => Int(l, "Level") == level);
                    if (need == null || (ability != "star" && level >= Int(extra, "level", 1))) err = "E0002";
                    else if ((int)p["user"]["money"][1] < Int(need, "Gold")) err = "E0146";
                    else if (!TakeItem(p, Str(row, "兌換道具編號"), Int(need, "Count"), changed)) err = "E0002";
                    else
                    {
                        Pay(p, 1, Int(need, "Gold"));
                        if (ability == "star") extra["level"] = level + 1;
                        else levels[ability] = level + 1;
                        done++;
                    }
                }
                if (done == 0) return Fail(err);
                changed[key] = gun.DeepClone();
                var r = Ok();
                r["backpack"] = changed;
                r["money"] = p["user"]["money"].DeepClone();
                return r;
            });
            _s.Send("upgrade", reply.ToJsonString());
        }
    }
}
