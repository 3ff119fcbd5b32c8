/*
 * Base for spawned buff add-ons driven by a start and end position; Exec does nothing by default.
 */
using UnityEngine;

namespace Ixvirex
{
    public class BuffPlugInUnit : SpawnUnit
    {
        /// <summary>
        /// 目標StatusId
        /// </summary>
        public UnitStatus TargetStatus;

        public virtual void Exec(Vector3 _startPos, Vector3 _endPos)
        {
            return;
        }
    }
}
