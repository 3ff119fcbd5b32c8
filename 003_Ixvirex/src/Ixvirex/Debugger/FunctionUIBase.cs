using UnityEngine;

namespace Ixvirex
{
    /// <summary>A page of the debug window; the window lists the pages by Title.</summary>
    public abstract class FunctionUIBase : MonoBehaviour
    {
        public abstract string Title { get; }
    }
}
