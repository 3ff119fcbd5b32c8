using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// Pools of objects kept by key (a model or item id): LoadRes reuses a recycled object of
    /// that key or makes one with the factory; RecycleRes hides it and keeps it under the key.
    /// </summary>
    public class ResourceMap<T> where T : Component
    {
        private readonly Func<string, T> mFactory;
        private readonly Dictionary<string, Stack<T>> mFree = new Dictionary<string, Stack<T>>();

        public ResourceMap(Func<string, T> _factory)
        {
            mFactory = _factory;
        }

        public T LoadRes(string _key)
        {
            Stack<T> free;
            if (_key != null && mFree.TryGetValue(_key, out free))
            {
                while (free.Count > 0)
                {
                    T res = free.Pop();
                    if (res != null)
                    {
                        res.gameObject.SetActive(true);
                        return res;
                    }
                }
            }
            return mFactory(_key);
        }

        public void RecycleRes(string _key, T _res)
        {
            if (_res == null || _key == null)
                return;
            Stack<T> free;
            if (!mFree.TryGetValue(_key, out free))
                mFree[_key] = free = new Stack<T>();
            if (free.Contains(_res))
                return;
            _res.gameObject.SetActive(false);
            free.Push(_res);
        }

        /// <summary>Destroys every kept object.</summary>
        public void Clear()
        {
            foreach (var free in mFree.Values)
                foreach (var res in free)
                    if (res != null)
                        UnityEngine.Object.Destroy(res.gameObject);
            mFree.Clear();
        }
    }
}
