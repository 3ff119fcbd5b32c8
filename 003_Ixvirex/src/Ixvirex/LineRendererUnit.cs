/*
 * Poolable spawn unit whose object is required to carry a LineRenderer.
 */
using UnityEngine;

namespace Ixvirex
{
    [RequireComponent(typeof(LineRenderer))]
    public class LineRendererUnit : SpawnUnit
    {
    }
}
