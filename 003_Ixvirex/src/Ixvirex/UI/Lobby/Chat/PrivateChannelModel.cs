/*
 * Whisper channel model on top of ChannelBase's 50 recycled cells. Each message keeps both sender
 * and recipient. A message is marked IsMe when the sender equals the local user name, and it is
 * never flagged as spam.
 */
using System;
using System.Collections.Generic;

namespace Ixvirex.UI.Lobby.Chat
{
    public class PrivateChannelModel : ChannelBase, IChannel
    {
        public int DataCount
        {
            get
            {
                return mCachedCount;
            }
        }
        
        public List<ChatCellData> Data
        {
            get
            {
                return mData;
            }
        }
        
        /// <summary>
        /// Stamps the current UTC time as Unix time and delegates to the timed overload.
        /// </summary>
        public override ChatCellData AddMessage(MessageType _channel, string _sender, string _to, string _msg, Action _callback = null, bool _isSpam = false)
        {
            long time = TimeTool.ConvertToUnixTime(DateTime.UtcNow);
            return AddMessage(_channel, _sender, _to, _msg, time, _callback, _isSpam);
        }

        public override ChatCellData AddMessage(MessageType _channel, string _sender, string _to, string _msg, long _time, Action _callback = null, bool _isSpam = false)
        {
            bool isMe = ClientData.Instance.UserName == _sender;
            var data = GetData();
            // The recipient is kept, which the whisper title needs; the spam flag is forced false,
            // so _isSpam is ignored.
            data.Refresh(_channel, _sender, _to, _msg, _time, isMe, false);
            data.SetCallback(_callback);
            return data;
        }
    }
}
