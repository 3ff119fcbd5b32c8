/*
 * Init_co creates the singleton once and then waits frame by frame until `WorldRoot` finishes.
 * Inited is true as soon as the instance exists, even while that wait is still going. The nested
 * Setting class holds static values that `WorldRoot` copies in.
 */
using System.Collections;

namespace Ixvirex
{
    internal class WorldManager
    {
        static WorldManager Instance;

        public static bool Inited
        {
            get { return Instance != null; }
        }

        static public IEnumerator Init_co()
        {
            // A second call returns at once without waiting for `WorldRoot`.
            if (Instance != null)
            {
                yield break;
            }

            Instance = new WorldManager();

            while (!WorldRoot.Inited)
            {
                yield return null;
            }
        }

        public class Setting
        {
            public static UnityEngine.Texture CrouchWallStyle = null;
            public static UnityEngine.GameObject CameraFollow;
        }
    }
}
