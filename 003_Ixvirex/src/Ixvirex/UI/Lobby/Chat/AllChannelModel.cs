/*
 * Keeps up to 50 chat cells in arrival order and drops the oldest once the list is full. DataCount
 * is a separate counter that stops at 50. It matches mData.Count only while the list is changed
 * solely through AddMessage.
 */
using System.Collections.Generic;

namespace Ixvirex.UI.Lobby.Chat
{
    public class AllChannelModel : IChannel
    {
        protected int mCachedCount;
        
        protected List<ChatCellData> mData = new List<ChatCellData>();
        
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
        /// Once 50 cells are stored, index 0 is removed before the append, so the 51st message
        /// evicts the first. The incoming cell is stored itself, not copied into a reused one.
        /// </summary>
        public void AddMessage(ChatCellData _cell)
        {
            if (mCachedCount < 50)
            {
                mData.Add(_cell);
                mCachedCount++;
            }
            else
            {
                mData.RemoveAt(0);
                mData.Add(_cell);
            }
        }
        
        /// <summary>
        /// Only cells whose MsgType equals the given type lose their callback.
        /// </summary>
        public void ClearCallback(MessageType _type)
        {
            for (int i = 0; i < mData.Count; i++)
            {
                var data = mData[i];
                if (data.MsgType == _type)
                {
                    data.SetCallback(null);
                }
            }
        }
    }    
}
