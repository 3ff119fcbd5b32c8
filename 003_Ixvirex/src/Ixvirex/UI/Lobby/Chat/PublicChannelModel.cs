/*
 * Public channel model on top of ChannelBase's 50 recycled cells. The recipient is blanked and the
 * spam flag is passed through. IsMe is set when the sender equals the local user name.
 */
using System;
using System.Collections.Generic;

namespace Ixvirex.UI.Lobby.Chat
{
    public class PublicChannelModel : ChannelBase, IChannel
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
        /// Stamps the current UTC time as Unix time and delegates to the timed overload with the
        /// same arguments.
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
            // _to is replaced by an empty string, and _isSpam is kept so ChatCellView can mark
            // spam in debug mode.
            data.Refresh(_channel, _sender, string.Empty, _msg, _time, isMe, _isSpam);
            data.SetCallback(_callback);
            return data;
        }
    }
}
