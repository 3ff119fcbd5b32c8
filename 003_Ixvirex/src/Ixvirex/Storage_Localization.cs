/*
 * Stores one language's list of key/value pairs. `Localization.Load_co` copies them into its
 * lookup table, with later duplicate keys overwriting earlier ones.
 */
using System.Collections.Generic;

namespace Ixvirex
{
    public class Storage_Localization : UnityEngine.ScriptableObject
    {
        [System.Serializable]
        public class Unit
        {
            public string key;
            public string value;
        }

        public string languageCode = string.Empty;
        public string info = string.Empty;
        public List<Unit> data = new List<Unit>();
    }
}
