/*
 * Holds the touch-gesture state an ability works on, so that state can be passed between ability
 * instances.
 */
using UnityEngine;


namespace Ixvirex
{
    public class AbilityData
    {
        public Vector2 StartPos { get; set; }

        public Vector2 LastTouchPos { get; set; }

        public Vector2 LastHandlePos { get; set; }

        public float LastTouchTime { get; set; }

        public float DodgeLastTime { get; set; }
    }
}
