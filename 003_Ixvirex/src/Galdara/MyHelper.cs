/*
 * Converts Int32 and UInt16 values to and from little-endian bytes whatever the host's byte order,
 * so the results match what BinaryWriter and BinaryReader use on the wire. On little-endian hosts
 * every call is a plain BitConverter call; on big-endian hosts the bytes are reversed.
 */
using System;
using System.IO;

namespace Galdara
{
    public class MyHelper
    {
        /// <summary>
        /// On big-endian hosts this reverses the caller's four bytes in place and leaves them
        /// reversed, while ToInt32 restores them after reading.
        /// </summary>
        public static Int32 UnsafeToInt32(byte[] buffer, int offset)
        {
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(buffer, offset, 4);
            }

            return BitConverter.ToInt32(buffer, offset);
        }

        public static Int32 ToInt32(byte[] buffer, int offset)
        {
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(buffer, offset, 4);
            }

            var ret = BitConverter.ToInt32(buffer, offset);

            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(buffer, offset, 4);
            }

            return ret;
        }

        /// <summary>
        /// Same in-place reversal as UnsafeToInt32, over two bytes.
        /// </summary>
        public static UInt16 UnsafeToUInt16(byte[] buffer, int offset)
        {
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(buffer, offset, 2);
            }

            return BitConverter.ToUInt16(buffer, offset);
        }

        public static UInt16 ToUInt16(byte[] buffer, int offset)
        {
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(buffer, offset, 2);
            }

            var ret = BitConverter.ToUInt16(buffer, offset);

            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(buffer, offset, 2);
            }

            return ret;
        }

        /// <summary>
        /// Loops because Stream.Read can return fewer bytes than asked for. A return of 0 means the
        /// stream ended, and fewer than 4 bytes then throws. The buffer is fresh, so the in-place
        /// reversal touches nothing else.
        /// </summary>
        public static Int32 ReadInt32(Stream stream)
        {
            var buffer = new byte[4];

            int read = 0, n;
            while (read < 4 && (n = stream.Read(buffer, read, 4 - read)) > 0)
            {
                read += n;
            }

            if (read < 4)
            {
                throw new Exception("ReadInt32 got uncompleted Int32");
            }

            return UnsafeToInt32(buffer, 0);
        }

        public static byte[] GetBytes(Int32 val)
        {
            var ret = BitConverter.GetBytes(val);

            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(ret);
            }

            return ret;
        }

        /// <summary>
        /// Example: 258 becomes the bytes {2, 1} on any host.
        /// </summary>
        public static byte[] GetBytes(UInt16 val)
        {
            var ret = BitConverter.GetBytes(val);

            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(ret);
            }

            return ret;
        }

        public static void Write(Stream stream, Int32 val)
        {
            stream.Write(GetBytes(val), 0, 4);
        }

        public static void Write(Stream stream, UInt16 val)
        {
            stream.Write(GetBytes(val), 0, 2);
        }
    }}
