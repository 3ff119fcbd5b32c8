namespace Ixvirex
{
    /// <summary>
    /// Role ids (RID) of a battle. Players and bots have ids above 0; 0 and below stand for no one
    /// (no sender, or the tutorial's own AIs, numbered -1, -2, ...). Offline, skill items take
    /// serial ids from here instead of from the server.
    /// </summary>
    public static class RidManager
    {
        private const int SerialsPerRole = 10000;
        private static int sSerial;

        /// <summary>Next skill-item id of role _rid: _rid * 10000 plus a running 1..9999, so ids of two roles never meet.</summary>
        public static int GetSerialRID(int _rid)
        {
            sSerial = sSerial % (SerialsPerRole - 1) + 1;
            return _rid * SerialsPerRole + sSerial;
        }

        /// <summary>True when _rid holds no player or bot.</summary>
        public static bool IsNoOne(int _rid)
        {
            return _rid <= 0;
        }
    }
}
