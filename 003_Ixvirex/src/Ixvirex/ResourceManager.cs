using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// A pool of one kind of scene object: LoadResource hands back a recycled one when there is
    /// one, or makes a new one with the factory; Recycle hides an object and keeps it for reuse.
    /// </summary>
    public abstract class ResourceManager<T> where T : MonoBehaviour
    {
        public delegate T ResourceFactory();

        private readonly ResourceFactory mFactory;
        private readonly Stack<T> mFree = new Stack<T>();

        protected ResourceManager(ResourceFactory _factory)
        {
            mFactory = _factory;
        }

        public T LoadResource()
        {
            while (mFree.Count > 0)
            {
                T res = mFree.Pop();
                if (res != null)
                {
                    res.gameObject.SetActive(true);
                    return res;
                }
            }
            return mFactory != null ? mFactory() : null;
        }

        protected void Recycle(T _res)
        {
            if (_res == null || mFree.Contains(_res))
                return;
            _res.gameObject.SetActive(false);
            mFree.Push(_res);
        }
    }
}
