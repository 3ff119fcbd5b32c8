/*
 * Writes a byte array to a file path in three ways. The public entry forwards to BufferedIO. The
 * two private variants write straight through a FileStream, or copy a MemoryStream wrapping the
 * bytes into the opened file.
 */
using UnityEngine;
using System.IO;

public static class IOTools
{
    public static void WriteToDiskByBuffered(byte[] bytes, string path)
    {
        BufferedIO.WriteToDisk(bytes, path);
    }

    static void EastWriteToDisk(byte[] bytes, string path)
    {
        FileStream stream = new FileStream(path, FileMode.Create);
        stream.Write(bytes, 0, bytes.Length);
        stream.Close();
    }

    static void WriteToDisk(byte[] bytes, string path)
    {
        MemoryStream memStream = new MemoryStream(bytes);
        StreamWriter streamWriter = new StreamWriter(memStream);
        streamWriter.Flush();
        FileStream file = File.Open(path, FileMode.OpenOrCreate);
        memStream.WriteTo(file);
        file.Dispose();
        streamWriter.Dispose();
        memStream.Dispose();
    }
}
