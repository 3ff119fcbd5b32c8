/*
 * Plug-in that stretches a line trail between two points: Exec moves the serialized Start and End
 * transforms to the given world positions.
 */
using UnityEngine;

namespace Ixvirex
{
    public class LineTrailPlugIn : BuffPlugInUnit
    {
        #region Private
        [SerializeField]
        protected LineTrailPlugIn.LineTrailData mLineTrailData;

        #endregion

        public override void Exec(Vector3 _startPos, Vector3 _endPos)
        {
            // Either transform, or the whole data block, may be unassigned; the missing ones are
            // simply not moved.
            if (mLineTrailData != null)
            {
                if (mLineTrailData.Start != null)
                {
                    mLineTrailData.Start.position = _startPos;
                }

                if (mLineTrailData.End != null)
                {
                    mLineTrailData.End.position = _endPos;
                }
            }
        }

        #region Inner Class
        [System.Serializable]
        public class LineTrailData
        {
            public Transform Start;
            public Transform End;
        }
        #endregion
    }
}
