/*
 * Sorts the values of a player-id to float dictionary and fills Keys with the player ids in that
 * value order, descending or ascending. Order copies the values into mDatas, sorts them with the
 * chosen comparer, then for each sorted slot finds a key holding that value that has not been
 * placed in an earlier slot, so tied values still get distinct keys. Both arrays are reused while
 * the count is unchanged, so the array Keys returns is overwritten by the next call.
 */
using System.Collections.Generic;
using System;

namespace Ixvirex.AI.Bots
{
    /// <summary>
    /// 提供排序 Player ID 字典以 Float 數值
    /// </summary>
    public class PlayerFloatComparer
    {
        private int[] mKeys = new int[0];
        private float[] mDatas = new float[0];

        private CustomDescendingComparer mDescendingComparer = new CustomDescendingComparer();
        private CustomAscendingComparer mAscendingComparer = new CustomAscendingComparer();

        public int[] Keys
        {
            get { return mKeys; }
        }

        public void DescendingByValues(Dictionary<int, float> _dict)
        {
            Order(_dict, mDescendingComparer);
        }

        public void OrderByValues(Dictionary<int, float> _dict)
        {
            Order(_dict, mAscendingComparer);
        }

        private void Order(Dictionary<int, float> _dict, IComparer<float> _comparer)
        {
            int length = _dict.Count;

            // New arrays are made only when the count changes. Stale ids left in mKeys do no harm,
            // because the duplicate check below looks only at slots already filled in this call.
            if (mDatas.Length != length)
            {
                mKeys = new int[length];
                mDatas = new float[length];
            }

            int i = 0;
            foreach (float data in _dict.Values)
            {
                mDatas[i] = data;
                ++i;
            }

            Array.Sort(mDatas, _comparer);

            for (int j = 0; j < length; ++j)
            {
                float a = mDatas[j];
                foreach (KeyValuePair<int, float> pair in _dict)
                {
                    // For {7:2, 9:2, 3:5} sorted descending, mDatas is [5,2,2]: slot 0 gets 3,
                    // slot 1 gets whichever of 7 and 9 the dictionary enumerates first, and slot 2
                    // gets the other, since the first is already in slots 0 to 0. The work grows
                    // with the square of the count.
                    if (pair.Value == a && Array.IndexOf(mKeys, pair.Key, 0, j) < 0)
                    {
                        mKeys[j] = pair.Key;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns −1 when the first value is larger, so Array.Sort puts larger values first.
        /// </summary>
        private class CustomDescendingComparer : IComparer<float>
        {
            public int Compare(float _a, float _b)
            {
                if (_a > _b)
                {
                    return -1;
                }
                else if (_a < _b)
                {
                    return 1;
                }
                return 0;
            }
        }

        private class CustomAscendingComparer : IComparer<float>
        {
            public int Compare(float _a, float _b)
            {
                if (_a < _b)
                {
                    return -1;
                }
                else if (_a > _b)
                {
                    return 1;
                }
                return 0;
            }
        }
    }
}
