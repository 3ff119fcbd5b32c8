using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// 用在3V3飛嘌地圖檔
    /// </summary>
    public class Transporter : MonoBehaviour
    {
        void Awake()
        {
            
        }

        /// <summary>
        /// Sends the local player's character back to its spawn point when it touches this trigger.
        /// Only characters this client maintains are moved, so each client handles only its own
        /// players.
        /// </summary>
        void OnTriggerEnter(Collider _other)
        {
            var frame = _other.GetComponent<NetworkFrame>();
            if(frame == null)
            {
                return;
            }

            // due to first frame of role in 'lobby view' is also invoke this func set that maintain by me
            if(!GameLogic.IsMaintainByMine(frame.PlayerID))
            {
                return;
            }

            // to prevent first frame in the scene '關卡修改用FOR飛嘌'
            if (SpawnPointManager.Instance == null)
            {
                return;
            }

            // free vertical moving due to not been locked by port manager now
            var m_portMan = SpawnPointManager.Instance;
            // Setting the end position moves the character to the spawn cube for its player ID.
            frame.SetEndPosition = m_portMan.GetSpawnPoint_Cube(frame.PlayerID, true).position;
        }
    }
}
