// Stand-in for the game server's handlers of the settings pages (not available): the guest account's bound sign-ins
// from the player's record ("bind": {"google", "fb"}; the sign-in stand-ins never bind, a kept record may hold one) and
// their unbinding; the serial code page's code that the server's setting names (DebugCode) answers E9527, the answer
// that shows the debug window's button.
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal sealed partial class Commands
    {
        partial void AddSettingsPages()
        {
            mHandlers["do_guestID_info"] = (s, a, raw) =>
                s.Send("do_guestID_info", new JsonArray(1, new JsonObject { ["google"] = Str(s.Player["bind"], "google"), ["fb"] = Str(s.Player["bind"], "fb") }).ToJsonString());
            mHandlers["do_guestID_unbind"] = (s, a, raw) =>
            {
                string platform = a is JsonArray && a.AsArray().Count > 0 ? a[0].ToString() : string.Empty;
                bool bound = mServer.Players.Change(s.Player, p => Str(p["bind"], platform).Length > 0 && p["bind"].AsObject().Remove(platform));
                s.Send("do_guestID_unbind", new JsonArray(bound ? 1 : 0, platform, bound ? "unbound" : "not bound").ToJsonString());
            };
            Action<Session, JsonNode, string> serialCode = mHandlers["serial_code_to_reward"];
            mHandlers["serial_code_to_reward"] = (s, a, raw) =>
            {
                if (mServer.DebugCode.Length > 0 && Str(a, "serial_code").Trim().ToUpperInvariant() == mServer.DebugCode.Trim().ToUpperInvariant())
                    s.Send("serial_code_to_reward", Fail("E9527").ToJsonString());
                else
                    serialCode(s, a, raw);
            };
        }
    }
}
