/*
 * Starts up the scene's world. At Start it copies the crouch-wall texture and the follow object
 * into `WorldManager.Setting`. It then runs each assigned manager's Init_co one after another,
 * sets the static Inited flag and renames the GameObject to the room's map name. OnDestroy clears
 * the flag, and `WorldManager.Init_co` waits on it.
 */
using UnityEngine;
using System.Collections;

namespace Ixvirex
{
    [DisallowMultipleComponent]
    public class WorldRoot : MonoBehaviour
    {
        public static bool Inited { get; private set; }
        [SerializeField]
        Texture m_CrouchWallStyle;
        [SerializeField]
        GameObject m_WaitBattleFollow;
        [SerializeField]
        SettingManagerBase[] m_Managers;

        IEnumerator Start()
        {
            yield return StartCoroutine(Init_co());
            // Set only after every manager has finished, so anything waiting on this flag sees a
            // fully set-up world.
            Inited = true;
            name = ClientData.Instance.GameRoom.Map;
        }

        void OnDestroy()
        {
            Inited = false;
        }

        /// Method
        IEnumerator Init_co()
        {
            WorldManager.Setting.CrouchWallStyle = m_CrouchWallStyle;
            WorldManager.Setting.CameraFollow = m_WaitBattleFollow;

            if (m_Managers != null)
            {
                for (int i = 0; i < m_Managers.Length; i++)
                {
                    SettingManagerBase man = m_Managers[i];

                    if (man != null)
                    {
                        // Each manager finishes before the next one starts, so later managers can
                        // rely on earlier ones. Null entries are skipped.
                        yield return StartCoroutine(man.Init_co());
                    }
                }
            }

            yield return null;
        }
    }
}
