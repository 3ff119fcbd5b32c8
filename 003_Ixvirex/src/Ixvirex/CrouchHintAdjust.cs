/*
 * Spreads a crouch hint's two side markers to fit a zone width. Adjust places each assigned marker
 * at half the width from the center on the local X axis, so a width of 2 puts them at -1 and +1.
 */
using UnityEngine;

namespace Ixvirex
{
    public class CrouchHintAdjust : MonoBehaviour
    {
        const float CROUCH_HINT_SCALE = 0.5f;

        [SerializeField]
        Transform mLeftSide;

        [SerializeField]
        Transform mRightSide;

        /// <summary>
        /// Unassigned markers are skipped, so a hint with only one side still works.
        /// </summary>
        public void Adjust(float mWidth)
        {
            if(null != mLeftSide)
            {
                mLeftSide.localPosition = new Vector3(-1 * mWidth * CROUCH_HINT_SCALE, 0, 0);
            }

            if (null != mRightSide)
            {
                mRightSide.localPosition = new Vector3(1 * mWidth * CROUCH_HINT_SCALE, 0, 0);
            }
        }
    }
}
