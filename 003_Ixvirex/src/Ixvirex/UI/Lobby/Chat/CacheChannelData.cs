/*
 * Keeps reusable copies of a channel's chat rows. UpdateData copies each source row into an
 * existing ChatCellData, takes objects from a recycle pool when the list runs short, and creates
 * new ones only when the pool is empty too; surplus rows move into that pool. Data and DataCount
 * expose the copied list, and ClearCallback and ChangeMyName edit those copies in place.
 */
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;

namespace Ixvirex.UI.Lobby.Chat
{
    public class CacheChannelData
    {
        /// <summary>
        /// Equals mCurrentList.Count after every UpdateData.
        /// </summary>
        private int mCachedCount = 0;

        private List<ChatCellData> mCurrentList = new List<ChatCellData>();
        private List<ChatCellData> mRecycleList = new List<ChatCellData>(); 

        public int DataCount
        {
            get { return mCachedCount; }
        }

        public List<ChatCellData> Data
        {
            get { return mCurrentList; }
        }

        /// <summary>
        /// Clone copies the source row's fields into the target, so the caller's objects are never
        /// stored here. For example, with 5 current rows, 1 recycled and 7 source rows, rows 0–4
        /// are overwritten, row 5 takes the recycled object and row 6 is new. With 5 current and 3
        /// source rows, rows 3–4 move to the recycle pool.
        /// </summary>
        public void UpdateData(List<ChatCellData> _source)
        {
            int sourceCount = _source.Count;
            int currentListCount = mCurrentList.Count;
            int recycleCount = mRecycleList.Count;

            //來源資料 個數 >= 目前資料 個數 : 由 recycle 取出或新增資料
            for (int i = 0; i < sourceCount; i++)
            {
                ChatCellData sourceData = _source[i];

                if (i < currentListCount)
                {
                    sourceData.Clone(mCurrentList[i]);
                }
                else if (recycleCount > 0)
                {
                    ChatCellData data = mRecycleList[0];
                    mRecycleList.RemoveAt(0);
                    recycleCount--;

                    sourceData.Clone(data);
                    mCurrentList.Add(data);
                    currentListCount++;
                }
                else
                {
                    ChatCellData data = new ChatCellData();
                    sourceData.Clone(data);
                    mCurrentList.Add(data);
                    currentListCount++;
                }
            }

            //來源資料 個數 < 目前資料 個數 : 將要擺放至 recycle 的資料先行移除
            if (currentListCount > sourceCount)
            {
                // Despite its name, startPos is the number of surplus rows; those rows begin at
                // index sourceCount.
                int startPos = currentListCount - sourceCount;
                mRecycleList.AddRange(mCurrentList.GetRange(sourceCount, startPos));
                mCurrentList.RemoveRange(sourceCount, startPos);
                currentListCount = sourceCount;
            }

            mCachedCount = currentListCount;
        }

        /// <summary>
        /// Only clears the action on rows of the given channel; the rows themselves stay in the
        /// list.
        /// </summary>
        public void ClearCallback(MessageType _channel)
        {
            for (int i = 0; i < mCurrentList.Count; i++)
            {
                ChatCellData cellData = mCurrentList[i];
                if (cellData.MsgType == _channel)
                {
                    cellData.SetCallback(null);
                }
            }
        }

        public void ChangeMyName(string _newName)
        {
            for (int i = 0; i < mCurrentList.Count; i++)
            {
                ChatCellData cellData = mCurrentList[i];
                if (cellData.IsMe)
                {
                    cellData.ChangeName(_newName);
                }
            }
        }
    }
}
