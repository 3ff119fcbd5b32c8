namespace Ixvirex.Networking
{
    using System;
    using System.Net.Sockets;

    /// <summary>處理文字指令</summary>
    public sealed class SocketCommand
    {
        private string mKey;

        private string mValue;

        public SocketCommand(string key, string value)
        {
            mKey = key;

            mValue = value;
        }

        public string Key
        {
            get { return mKey; }
        }

        public string Value
        {
            get { return mValue; }
        }

        public override string ToString()
        {
            // Key and value are joined with a single space; a null part becomes empty, e.g. ("a",
            // null) gives "a ".
            return mKey + " " + mValue;
        }
    }

    /// <summary>示binary指令</summary>
    public sealed class BinaryCommand
    {
        /// <summary>型別</summary>
        private byte mType;

        /// <summary>資料長度</summary>
        private int mLength;

        /// <summary>資料</summary>
        private byte[] mData;

        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryCommand"/> class.
        /// </summary>
        /// <param name="type">型別</param>
        /// <param name="segment">The data.</param>
        internal BinaryCommand(byte type, ArraySegment<byte> segment)
        {
            mType = type;
            mLength = segment.Count;
            // The segment is copied into an array sized to Count, so Data.Length always equals
            // Length and later reuse of the source buffer does not affect this command.
            mData = new byte[segment.Count];
            Array.Copy(segment.Array, segment.Offset, mData, 0, mLength);

            // Only type 130 payloads are passed to the traffic monitor, and it gets the same array
            // exposed by Data.
            if (type == 130)
            {
                Ixvirex.TrafficMonitor.EnTrafficQueue(mData);
            }
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        public byte Type
        {
            get { return mType; }
        }

        /// <summary>Gets the length.</summary>
        /// <value>The length.</value>
        public int Length
        {
            get { return mLength; }
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        public byte[] Data
        {
            get { return mData; }
        }
    }
}
