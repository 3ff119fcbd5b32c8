/*
 * Shared base for the chat channel models. It keeps at most 50 ChatCellData objects that are
 * recycled rather than reallocated. Subclasses fill these cells in their AddMessage overloads. It
 * can also rename the local user's messages and drop callbacks on every stored cell.
 */
using System;
using System.Collections.Generic;

namespace Ixvirex.UI.Lobby.Chat
{
    public abstract class ChannelBase
    {
        /// <summary>
        /// Number of cells allocated so far; it grows to 50 and then stays there.
        /// </summary>
        protected int mCachedCount;

        protected List<ChatCellData> mData = new List<ChatCellData>();
        
        /// <summary>
        /// Only cells flagged IsMe are renamed; other senders keep their names.
        /// </summary>
        public virtual void ChangeMyName(string _newName)
        {
            for (int i = 0; i < mData.Count; i++)
            {
                var data = mData[i];
                if (data.IsMe)
                {
                    data.ChangeName(_newName);
                }
            }
        }
        
        public virtual void ClearCallback()
        {
            for (int i = 0; i < mData.Count; i++)
            {
                var data = mData[i];
                data.SetCallback(null);
            }
        }
        
        public abstract ChatCellData AddMessage(MessageType _channel, string _sender, string _to, string _msg, Action _callback = null, bool _isSpam = false);
        
        public abstract ChatCellData AddMessage(MessageType _channel, string _sender, string _to, string _msg, long _time, Action _callback = null, bool _isSpam = false);
        
        /// <summary>
        /// Below 50, a new cell is created and appended. At 50, the oldest cell is taken from index
        /// 0, moved to the end and returned, so the 51st call returns the same object as the 1st.
        /// Callers must overwrite every field, because the returned cell still holds its old
        /// message.
        /// </summary>
        protected virtual ChatCellData GetData()
        {
            ChatCellData result = null;
            
            if (mCachedCount < 50)
            {
                result = new ChatCellData();
                mData.Add(result);
                mCachedCount++;
            }
            else
            {
                result = mData[0];
                mData.RemoveAt(0);
                mData.Add(result);
            }
            
            return result;
        }
    }
}
