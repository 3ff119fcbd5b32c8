/*
 * Adds RecycleRes, which hands an object back through the inherited Recycle and always reports
 * true.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary> 資源池管理 </summary>
    public class ResourcePool<T> : ResourceManager<T> where T : MonoBehaviour
    {
        public ResourcePool(ResourceFactory _ResourceFactoryFunc) : base(_ResourceFactoryFunc)
        {
        }

        /// <summary> 回收舊資源供重複使用 </summary>
        public bool RecycleRes(T _res)
        {
            Recycle( _res );
            return true;
        }
    }
}
