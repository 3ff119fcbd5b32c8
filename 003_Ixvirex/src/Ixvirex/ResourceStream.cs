using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// A pool whose objects are handed out one after another (lock marks): reused when recycled,
    /// otherwise made by the factory.
    /// </summary>
    public class ResourceStream<T> : ResourceManager<T> where T : MonoBehaviour
    {
        public ResourceStream(ResourceFactory _factory) : base(_factory)
        {
        }
    }
}
