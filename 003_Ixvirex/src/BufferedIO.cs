/*
 * Copies a byte array into a file at the given path, replacing any existing file. The static entry
 * point builds an instance and calls its three steps in order: open the streams, copy the data,
 * close them. The order matters because each step uses the stream fields set by the one before.
 */
using System.IO;

public class BufferedIO
{
  FileStream FileWriteStream;
  MemoryStream myBufferedStreamInput;
  BufferedStream myBufferedStreamOutput;


  public static void WriteToDisk(byte[] bytes, string path)
  {
    BufferedIO tool = new BufferedIO();

    tool.CreateStream(bytes, path);
    tool.AccessData(bytes);
    tool.CloseStream();
  }

  void CreateStream(byte[] bytes, string path)
  {
    FileWriteStream = new FileStream(path, FileMode.Create, FileAccess.Write);
    myBufferedStreamInput = new MemoryStream(bytes);
    myBufferedStreamOutput = new BufferedStream(FileWriteStream);
  }
  void AccessData(byte[] bytes) // PARSE BYTE AND SEND TO FileStream
  {
    byte[] buffer = new byte[16];
    int read = 0;

    // The data moves in 16-byte chunks, and every chunk is flushed to the file at once. The loop
    // runs one extra time after the data ends: Read returns 0, a zero-byte write follows, and the
    // loop stops.
    do
    {
      read = myBufferedStreamInput.Read(buffer, 0, 16);
      myBufferedStreamOutput.Write(buffer, 0, read);
      myBufferedStreamInput.Flush();
      myBufferedStreamOutput.Flush();
    }
    while (read > 0);
  }

  void CloseStream()
  {
    FileWriteStream.Close();
    FileWriteStream.Dispose();
    FileWriteStream = null;

    myBufferedStreamInput.Close();
    myBufferedStreamInput.Dispose();
    myBufferedStreamInput = null;

    myBufferedStreamOutput.Close();
    myBufferedStreamOutput.Dispose();
    myBufferedStreamOutput = null;
  }
}
