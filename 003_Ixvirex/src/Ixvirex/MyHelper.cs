/*
 * Converts between int or ushort values and byte arrays in little-endian order regardless of the
 * host. On a big-endian host each helper reverses the bytes around BitConverter, so the layout is
 * always least significant byte first. ReadInt32 takes exactly four bytes from a stream, and Write
 * emits the matching encoding.
 */
using System;
using System.IO;

namespace Ixvirex
{
  // simply convert endian formart
  public static class MyHelper
  {
    /// <summary>
    /// On big-endian hosts this reverses the four bytes in place and leaves them reversed, so the
    /// caller's buffer is changed.
    /// </summary>
    public static int UnsafeToInt32(byte[] buffer, int offset)
    {
      if (!BitConverter.IsLittleEndian)
        Array.Reverse(buffer, offset, 4);
      return BitConverter.ToInt32(buffer, offset);
    }

    /// <summary>
    /// Gives the same result as UnsafeToInt32 but reverses a second time, so the buffer is
    /// unchanged afterwards. For example, bytes 01 00 00 00 give 1.
    /// </summary>
    public static int ToInt32(byte[] buffer, int offset)
    {
      if (!BitConverter.IsLittleEndian)
        Array.Reverse(buffer, offset, 4);
      int num = BitConverter.ToInt32(buffer, offset);
      if (!BitConverter.IsLittleEndian)
        Array.Reverse(buffer, offset, 4);

      return num;
    }

    public static ushort UnsafeToUInt16(byte[] buffer, int offset)
    {
      if (!BitConverter.IsLittleEndian)
        Array.Reverse(buffer, offset, 2);
      return BitConverter.ToUInt16(buffer, offset);
    }

    public static ushort ToUInt16(byte[] buffer, int offset)
    {
      if (!BitConverter.IsLittleEndian)
        Array.Reverse(buffer, offset, 2);
      ushort num = BitConverter.ToUInt16(buffer, offset);
      if (!BitConverter.IsLittleEndian)
        Array.Reverse(buffer, offset, 2);

      return num;
    }

    /// <summary>
    /// Loops because Stream.Read may return fewer bytes than asked. A return of 0 before four bytes
    /// arrive means the stream ended, and the method throws. The buffer is private, so the in-place
    /// variant can be used.
    /// </summary>
    public static int ReadInt32(Stream stream)
    {
      byte[] b = new byte[4];
      int total = 0;
      while (total < 4)
      {
        int n = stream.Read(b, total, 4 - total);
        if (n <= 0)
        {
          throw new Exception("ReadInt32 got uncompleted Int32");
        }
        total += n;
      }
      return MyHelper.UnsafeToInt32(b, 0);
    }

    /// <summary>
    /// Extension on int. For 1 it returns 01 00 00 00.
    /// </summary>
    public static byte[] GetBytes(this int val)
    {
      byte[] bytes = BitConverter.GetBytes(val);

      if (!BitConverter.IsLittleEndian)
      {
        Array.Reverse(bytes);
      }

      return bytes;
    }

    public static byte[] GetBytes(ushort val)
    {
      byte[] bytes = BitConverter.GetBytes(val);

      if (!BitConverter.IsLittleEndian)
      {
        Array.Reverse(bytes);
      }

      return bytes;
    }

    public static void Write(Stream stream, int val)
    {
      stream.Write(MyHelper.GetBytes(val), 0, 4);
    }

    public static void Write(Stream stream, ushort val)
    {
      stream.Write(MyHelper.GetBytes(val), 0, 2);
    }
  }
}
