/*
 * System channel model on top of ChannelBase's 50 recycled cells. Its messages are never marked as
 * the local user's and never flagged as spam. The recipient is stored as given.
 */
using System;
using System.Collections.Generic;

namespace Ixvirex.UI.Lobby.Chat
{
    public class SystemChannelModel : ChannelBase, IChannel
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
            // Passes false for spam whatever the caller gave.
            return AddMessage(_channel, _sender, _to, _msg, time, _callback, false);
        }
        
        public override ChatCellData AddMessage(MessageType _channel, string _sender, string _to, string _msg, long _time, Action _callback = null, bool _isSpam = false)
        {
            var data = GetData();
            // IsMe is always false, whoever the sender is, so these cells always use the non-own
            // layout.
            data.Refresh(_channel, _sender, _to, _msg, _time, false, false);
            data.SetCallback(_callback);
            return data;
        }
    }
}
