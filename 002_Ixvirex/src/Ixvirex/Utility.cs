/*
 * Independent, stateless helpers for Unix time, countdown text, MurmurHash3, UTF-8 byte
 * boundaries, version strings and rotations. The hash is the only one built from other members,
 * the two private mixing functions, and the two time conversions share one cached epoch.
 */
using System;
using UnityEngine;

namespace Ixvirex
{
    public static class Utility
    {
        /// <summary>
        /// The epoch is held converted to local time, so GetDateTime returns local clock values.
        /// </summary>
        private static readonly DateTime UnixTimeStart = new DateTime(1970, 1, 1, 0, 0, 0).ToLocalTime();

        /// <summary>
        /// 取得時間戳
        /// </summary>
        public static double GetUnixTime(this DateTime datetime)
        {
            return datetime.ToUniversalTime().Subtract(UnixTimeStart).TotalSeconds;
        }

        /// <summary>
        /// 給定時間戳,轉換成DateTime
        /// </summary>
        public static DateTime GetDateTime(double unixtime)
        {
            return UnixTimeStart.AddSeconds(unixtime);
        }

        /// <summary>
        /// 取得倒數時間(HH:mm:ss)
        /// </summary>
        public static string GetNormalizedTimeText(int second)
        {
            // Hours are neither padded nor wrapped at 24: 3725 gives 1:02:05 and 90061 gives
            // 25:01:01.
            int hour = (int)(second / 3600);
            int min = (int)((second % 3600) / 60);
            int sec = (int)(second % 60);
            return hour.ToString() + ":" + min.ToString("00") + ":" + sec.ToString("00");
        }

        private static uint rotl32(uint x, byte r)
        {
            return (x << r) | (x >> (32 - r));
        }

        private static uint fmix32(uint h)
        {
            h ^= h >> 16;
            h *= 0x85ebca6b;
            h ^= h >> 13;
            h *= 0xc2b2ae35;
            h ^= h >> 16;

            return h;
        }

        /// <summary>
        /// MurmurHash3 x86 32-bit over the first len bytes of key, so len must not exceed
        /// key.Length. BitConverter reads each block in machine byte order.
        /// </summary>
        public static uint MurMurHash3_32(byte[] key, int len, uint seed)
        {
            const uint c1 = 0xcc9e2d51;
            const uint c2 = 0x1b873593;

            uint h1 = seed;

            int nblocks = len / 4;
            int nbytes = nblocks * 4;

            // Body
            uint k1;
            // i runs from -nblocks up to 0, so offsets rise from 0; for len 10 the blocks are
            // bytes 0-3 and 4-7, and len & 3 = 2 leaves bytes 8 and 9 for the tail.
            for (int i = -nblocks; i < 0; i++)
            {
                k1 = BitConverter.ToUInt32(key, nbytes + i * 4);
                k1 *= c1;
                k1 = rotl32(k1, 15);
                k1 *= c2;

                h1 ^= k1;
                h1 = rotl32(h1, 13);
                h1 = h1 * 5 + 0xe6546b64;
            }

            // Tail
            k1 = 0;
            // Mixes 1 to 3 trailing bytes; the finalization below runs for every length.
            switch (len & 3)
            {
                case 3:
                    k1 ^= (uint)key[nbytes + 2] << 16;
                    goto case 2;
                case 2:
                    k1 ^= (uint)key[nbytes + 1] << 8;
                    goto case 1;
                case 1:
                    k1 ^= key[nbytes];
                    k1 *= c1;
                    k1 = rotl32(k1, 15);
                    k1 *= c2;
                    h1 ^= k1;
                    break;
            }

            // Finalization
            h1 ^= (uint)len;
            h1 = fmix32(h1);

            return h1;
        }

        /// <summary>
        /// Returns how many of the length bytes from start can be kept so that they end on a whole
        /// UTF-8 character. A last byte with top bits 00 or 01 is single-byte and keeps everything;
        /// a last lead byte (top bits 11) is dropped alone; a last continuation byte sends the
        /// search back to its lead.
        /// </summary>
        public static int GetUTF8ByteCount(byte[] data, int start, int length)
        {
            int index = start + length - 1;
            int temp = data[index] & 0xC0;
            if (temp < 128)
            {
                return length;
            }

            if (temp == 192)
            {
                return length - 1;
            }

            int step;
            uint check = 0;
            for (step = 1; step < 6 && index - step >= start; ++step)
            {
                if ((data[index - step] & 0xC0) == 192)
                {
                    // check is the lead byte shifted left by 2, so bit 7 tests the lead's bit 5;
                    // the loop below counts the run of set bits from there, which equals the
                    // number of continuation bytes the lead announces.
                    check = (uint)(data[index - step] << 2);
                    break;
                }
            }

            if (step >= 6)
            {
                return 0;
            }

            int stack;
            for (stack = 1; stack < 6; ++stack)
            {
                if ((check & 128) == 0)
                {
                    break;
                }

                check = check << 1;
            }

            // step is how many continuation bytes actually follow the lead. E4 B8 AD gives step 2
            // and stack 2, so length is kept; E4 B8 alone gives step 1, so both bytes are dropped
            // and length - 2 is returned.
            if (step == stack)
            {
                return length;
            }

            return length - step - 1;
        }

        /// <summary>
        /// True when version is at least minVersion, compared numerically over minVersion's parts
        /// only, with missing or non-numeric parts taken as 0. For example, 1.10 vs 1.9 gives true,
        /// 1.2 vs 1.2.1 gives false and 1.2.3 vs 1.2 gives true; a null argument gives false.
        /// </summary>
        public static bool CompareVersion(string version, string minVersion)
        {
            if (version == null || minVersion == null)
            {
                return false;
            }

            string[] version_data = version.Split('.');
            string[] minVersion_data = minVersion.Split('.');
            int min;
            int obj;
            for (int i = 0; i < minVersion_data.Length; i++)
            {
                if (!int.TryParse(minVersion_data[i], out min))
                {
                    min = 0;
                }

                if (i >= version_data.Length || !int.TryParse(version_data[i], out obj))
                {
                    obj = 0;
                }

                if (min < obj)
                {
                    return true;
                }

                if (min > obj)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A t of 0 or below keeps from, and t up to 1 uses Slerp. Above 1, the from-to rotation's
        /// angle is scaled by t and wrapped by DeltaAngle into -180 to 180: 30 degrees apart with t
        /// = 7 gives 210, which is applied as -150.
        /// </summary>
        public static Quaternion Sexrp(this Quaternion from, Quaternion to, float t)
        {
            Quaternion res = from;
            if (t > 0f)
            {
                if (t > 1f)
                {
                    float angle;
                    Vector3 axis;
                    Quaternion newRot = Quaternion.Inverse(from);
                    newRot = to * newRot;
                    newRot.ToAngleAxis(out angle, out axis);
                    angle = Mathf.DeltaAngle(0f, angle * t);
                    newRot = Quaternion.AngleAxis(angle, axis);
                    res = newRot * from;
                }
                else
                {
                    res = Quaternion.Slerp(from, to, t);
                }
            }

            return res;
        }
    }
}
