/*
 * Converts a four-word uint array to Unity's Hash128 through its public constructor, while the
 * static constructor caches reflection handles to Hash128's private word fields by name.
 */
using System;
using System.Reflection;

namespace UnityEngine
{
    public static class Hash128Extension
    {
        private const byte Lenght = 4;
        private static readonly FieldInfo[] m_u32;

        static Hash128Extension()
        {
            Type hashType = typeof(Hash128);
            BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField;
            m_u32 = new FieldInfo[Lenght];
            // GetField yields null for any name it cannot find.
            m_u32[0] = hashType.GetField("m_u32_0", flags);
            m_u32[1] = hashType.GetField("m_u32_1", flags);
            m_u32[2] = hashType.GetField("m_u32_2", flags);
            m_u32[3] = hashType.GetField("m_u32_3", flags);
        }

        public static Hash128 ToHash128(this uint[] value)
        {
            // Any other length throws, so a three-element array gives the message "Length != 4,
            // Length is 3".
            if (value.Length != Lenght)
                throw new ArrayTypeMismatchException("Length != " + Lenght + ", Length is " + value.Length);

            return new Hash128(value[0], value[1], value[2], value[3]);
        }
    }
}
