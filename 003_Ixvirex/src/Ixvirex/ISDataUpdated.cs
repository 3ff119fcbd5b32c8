/*
 * Declares a single read-only flag reporting whether data has been updated.
 */
using UnityEngine;

namespace Ixvirex
{
    public interface ISDataUpdated
    {
        bool Updated { get; }
    }
}
