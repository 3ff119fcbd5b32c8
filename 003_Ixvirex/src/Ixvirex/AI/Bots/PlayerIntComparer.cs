/*
 * Ranks player ids by integer dictionary values in the same way as the float version: the values
 * are copied into a reused array and sorted, then each sorted slot takes the first key with that
 * value that is not yet in an earlier slot. DescendingByValues and OrderByValues differ only in
 * the comparer they pass. Keys keeps pointing at the shared array, whose contents each call
 * rewrites in place while the count stays the same.
 */
using System;
using System.Collections.Generic;

namespace Ixvirex.AI.Bots
{
    /// <summary>
    /// 提供排序 Player ID 字典以 Int 數值
    /// </summary>
    public class PlayerIntComparer
    {
        private int[] mKeys = new int[0];
        private int[] mDatas = new int[0];

        private CustomDescendingComparer mDescendingComparer = new CustomDescendingComparer();
        private CustomAscendingComparer mAscendingComparer = new CustomAscendingComparer();

        public int[] Keys
        {
            get { return mKeys; }
        }

        public void DescendingByValues(Dictionary<int, int> _dict)
        {
            Order(_dict, mDescendingComparer);
        }

        public void OrderByValues(Dictionary<int, int> _dict)
        {
            Order(_dict, mAscendingComparer);
        }

        private void Order(Dictionary<int, int> _dict, IComparer<int> _comparer)
        {
            int length = _dict.Count;

            // A dictionary of a different size forces fresh arrays; with the same size, old ids
            // stay until overwritten slot by slot.
            if (mDatas.Length != length)
            {
                mKeys = new int[length];
                mDatas = new int[length];
            }

            int i = 0;
            foreach (int data in _dict.Values)
            {
                mDatas[i] = data;
                ++i;
            }

            Array.Sort(mDatas, _comparer);

            for (int j = 0; j < length; ++j)
            {
                // The sorted int is widened to float, and the comparison below promotes each
                // dictionary value to float to match.
                float a = mDatas[j];
                foreach (KeyValuePair<int, int> pair in _dict)
                {
                    // For ascending {1:4, 2:1, 5:4}, the sorted values are [1,4,4], so the result
                    // is 2, then the first id found holding 4, then the other one.
                    if (pair.Value == a && Array.IndexOf(mKeys, pair.Key, 0, j) < 0)
                    {
                        mKeys[j] = pair.Key;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returning −1 for the larger value makes the sort put the highest numbers first.
        /// </summary>
        private class CustomDescendingComparer : IComparer<int>
        {
            public int Compare(int _a, int _b)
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

        private class CustomAscendingComparer : IComparer<int>
        {
            public int Compare(int _a, int _b)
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
