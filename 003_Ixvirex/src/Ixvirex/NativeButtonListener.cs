/*
 * Adds itself to the object from Undead.Root only if that object lacks one, and sends each Escape
 * press to GlobalBack.OnBack.
 */
using UnityEngine;

namespace Ixvirex
{
    class NativeButtonListener : MonoBehaviour
    {
        public static void Init()
        {
            var go = Undead.Root;

            GD_Extension.AddMissingComponent<NativeButtonListener>(go);
        }

        public void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape) == true)
            {
                GlobalBack.OnBack();
            }
        }
    }
}
