// Stand-in for UnityEngine.Hash128 (engine not available): a 128-bit value held as four 32-bit words in m_u32_0..m_u32_3
// (Hash128Extension reads them by name), written as 32 hex digits.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public partial struct Hash128 : IEquatable<Hash128>
    {
        private uint m_u32_0, m_u32_1, m_u32_2, m_u32_3;

        public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3)
        {
            m_u32_0 = u32_0; m_u32_1 = u32_1; m_u32_2 = u32_2; m_u32_3 = u32_3;
        }
        public bool isValid { get { return (m_u32_0 | m_u32_1 | m_u32_2 | m_u32_3) != 0; } }

        /// <summary>Each word as 8 hex digits, lowest byte first (the engine's byte order).</summary>
        public override string ToString() { return Hex(m_u32_0) + Hex(m_u32_1) + Hex(m_u32_2) + Hex(m_u32_3); }
        private static string Hex(uint v)
        {
            return string.Format("{0:x2}{1:x2}{2:x2}{3:x2}", v & 0xFF, (v >> 8) & 0xFF, (v >> 16) & 0xFF, v >> 24);
        }
        public static Hash128 Parse(string hashString)
        {
            string s = (hashString ?? "").PadRight(32, '0');
            uint[] w = new uint[4];
            for (int i = 0; i < 4; i++)
                for (int b = 0; b < 4; b++)
                {
                    uint v;
                    uint.TryParse(s.Substring(i * 8 + b * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v);
                    w[i] |= v << (8 * b);
                }
            return new Hash128(w[0], w[1], w[2], w[3]);
        }
        public static bool operator ==(Hash128 a, Hash128 b) { return a.Equals(b); }
        public static bool operator !=(Hash128 a, Hash128 b) { return !a.Equals(b); }
        public bool Equals(Hash128 o) { return m_u32_0 == o.m_u32_0 && m_u32_1 == o.m_u32_1 && m_u32_2 == o.m_u32_2 && m_u32_3 == o.m_u32_3; }
        public override bool Equals(object o) { return o is Hash128 && Equals((Hash128)o); }
        public override int GetHashCode() { return (int)(m_u32_0 ^ m_u32_1 ^ m_u32_2 ^ m_u32_3); }
    }
}
