// Stand-in for the game server's handlers of the settings pages (not available): the serial code page's code that
// the server's setting names (DebugCode) answers E9527, the answer that shows the debug window's button.
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
    internal sealed partial class Commands
    {
        partial void AddSettingsPages()
        {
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
