/*
 * Team channel model on top of ChannelBase's 50 recycled cells. The recipient is blanked and the
 * spam flag is always false. IsMe is set when the sender equals the local user name.
 */
using System;
using System.Collections.Generic;

namespace Ixvirex.UI.Lobby.Chat
{
    public class TeamChannelModel : ChannelBase, IChannel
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
        
        public override ChatCellData AddMessage(MessageType _channel, string _sender, string _to, string _msg, Action _callback = null, bool _isSpam = false)
        {
            long time = TimeTool.ConvertToUnixTime(DateTime.UtcNow);
            // Passes null instead of _callback, so a callback given to this overload is not
            // stored; only the timed overload keeps one.
            return AddMessage(_channel, _sender, _to, _msg, time, null, false);
        }

        public override ChatCellData AddMessage(MessageType _channel, string _sender, string _to, string _msg, long _time, Action _callback = null, bool _isSpam = false)
        {
            bool isMe = ClientData.Instance.UserName == _sender;
            var data = GetData();
            // The recipient is stored as an empty string and spam is forced false.
            data.Refresh(_channel, _sender, string.Empty, _msg, _time, isMe, false);
            data.SetCallback(_callback);
            return data;
        }
    }
}
