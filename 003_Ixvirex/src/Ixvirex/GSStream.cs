/*
 * Two GSStream types share one Serialize(ref ...) call shape, so a single routine can both write
 * and read a message. GSActiveStream writes each value into a MemoryStream through a BinaryWriter.
 * GSPassiveStream reads the same values back from any Stream with a BinaryReader and assigns them
 * through the ref parameter. No type tags or field names are stored, so the reading side must make
 * the same calls in the same order as the writing side.
 */
using System.IO;

namespace Ixvirex
{
  public class GSActiveStream : GSStream
  {
    BinaryWriter _writer;

    public GSActiveStream(MemoryStream buffer)
    {
      _writer = new BinaryWriter(buffer);
    }

    public void Serialize(ref bool d) { _writer.Write(d); }
    public void Serialize(ref byte d) { _writer.Write(d); }
    public void Serialize(ref sbyte d) { _writer.Write(d); }
    public void Serialize(ref short d) { _writer.Write(d); }
    public void Serialize(ref ushort d) { _writer.Write(d); }
    public void Serialize(ref int d) { _writer.Write(d); }
    public void Serialize(ref uint d) { _writer.Write(d); }
    public void Serialize(ref long d) { _writer.Write(d); }
    public void Serialize(ref ulong d) { _writer.Write(d); }
    public void Serialize(ref float d) { _writer.Write(d); }
    public void Serialize(ref double d) { _writer.Write(d); }
    /// <summary>
    /// BinaryWriter writes a 7-bit encoded length prefix and then UTF-8 bytes, which is the layout
    /// ReadString expects on the passive side.
    /// </summary>
    public void Serialize(ref string d) { _writer.Write(d); }

    /// <summary>
    /// Only the bytes are written and no length is stored, so the reader must be given the same
    /// size.
    /// </summary>
    public void Serialize(ref byte[] d, int size) { _writer.Write(d,0,size); }
    public void Serialize(ref byte[] d, int offset, int size) { _writer.Write(d, offset, size); }

    // Unity types
    public void Serialize(ref UnityEngine.Vector2 d) { _writer.Write(d.x); _writer.Write(d.y); }
    /// <summary>
    /// Each component is a 4-byte float in x, y, z, w order, so Vector2 takes 8 bytes, Vector3
    /// takes 12 and Quaternion takes 16.
    /// </summary>
    public void Serialize(ref UnityEngine.Vector3 d) { _writer.Write(d.x); _writer.Write(d.y); _writer.Write(d.z); }
    public void Serialize(ref UnityEngine.Quaternion d) { _writer.Write(d.x); _writer.Write(d.y); _writer.Write(d.z); _writer.Write(d.w); }
  }

  public class GSPassiveStream : GSStream
  {
    BinaryReader reader;

    public GSPassiveStream(Stream stream)
    {
      reader = new BinaryReader(stream);
    }

    public void Serialize(ref bool d) { d = reader.ReadBoolean(); }
    public void Serialize(ref byte d) { d = reader.ReadByte(); }
    public void Serialize(ref sbyte d) { d = reader.ReadSByte(); }
    public void Serialize(ref short d) { d = reader.ReadInt16(); }
    public void Serialize(ref ushort d) { d = reader.ReadUInt16(); }
    public void Serialize(ref int d) { d = reader.ReadInt32(); }
    public void Serialize(ref uint d) { d = reader.ReadUInt32(); }
    public void Serialize(ref long d) { d = reader.ReadInt64(); }
    public void Serialize(ref ulong d) { d = reader.ReadUInt64(); }
    public void Serialize(ref float d) { d = reader.ReadSingle(); }
    public void Serialize(ref double d) { d = reader.ReadDouble(); }
    public void Serialize(ref string d) { d = reader.ReadString(); }

    /// <summary>
    /// With a null array, ReadBytes allocates a new one, which is shorter than size if the stream
    /// ends first. With an existing array, the array is reused at its current length and only its
    /// first size bytes are overwritten.
    /// </summary>
    public void Serialize(ref byte[] d, int size)
    {
      if (d == null)
      {
        d = reader.ReadBytes(size);
      }
      else
      {
        reader.Read(d, 0, size);
      }
    }

    // can not auto-alloc memory
    public void Serialize(ref byte[] d, int offset, int size)
    {
      // d must already exist with room for offset + size bytes.
      reader.Read(d, offset, size);
    }
  }
}
