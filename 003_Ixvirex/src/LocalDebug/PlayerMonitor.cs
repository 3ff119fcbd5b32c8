/*
 * Debug overlay with one row per player, built under UIManager's Canvas3 by Create. Start makes a
 * row from the m_Sample template for each entry already in CharacterStatus.Table, then hooks later
 * role registrations and the game-finish event. On every second LateUpdate, each row receives its
 * player's current and maximum energy for index 0. Game finish hides the overlay.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LocalDebug
{
    public class PlayerMonitor : MonoBehaviour
    {
        #region Varaible

        private static PlayerMonitor mInstance ;
        [SerializeField]
        private GameObject m_Sample = null;

        private bool mStart;
        private Dictionary<int , PlayerMontiorContent> mMapping = new Dictionary<int, PlayerMontiorContent>();

        private int mFrameStack;
        #endregion

        #region Main Method

        /// <summary>
        /// Builds at most one overlay at a time, since mInstance is set here and cleared in
        /// OnDestroy. The zero offsets stretch the overlay over its parent.
        /// </summary>
        public static void Create()
        {
            if (mInstance == null)
            {
                var object_this = Ixvirex.Res.InstantiatePrefab("Prefabs/Debug/PlayerMonitorTest", Ixvirex.MonoSingletonBase<Ixvirex.UIManager>.Instance.Canvas3.transform);
                var rect = object_this.GetComponent<RectTransform>();
                rect.offsetMax = Vector2.zero;
                rect.offsetMin = Vector2.zero;
                mInstance = object_this.GetComponent<PlayerMonitor>();
            }
        }

        void Start()
        {
            var table = Ixvirex.MonoSingletonBase<Ixvirex.CharacterStatus>.Instance.Table;
            foreach(var _pair in table)
            {
                Register(_pair.Value);
            }
            // Updates stay off until at least one row exists.
            mStart = mMapping.Count > 0;

            Ixvirex.CharacterStatus.Event_RoleRegistered += Event_RegisterPlayer;
            ClientData.Instance.Socket_GameFinish += Event_GameFinish;
        }

        void OnDestroy()
        {
            ClientData.Instance.Socket_GameFinish -= Event_GameFinish;

            Ixvirex.CharacterStatus.Event_RoleRegistered -= Event_RegisterPlayer;
            mInstance = null;
        }

        void LateUpdate()
        {
            if (!mStart) return;

            // Counts frames: on frame one the counter reaches 1 and returns; on frame two it
            // reaches 2, updates and resets. Rows therefore refresh every other frame.
            mFrameStack++;
            if (mFrameStack < 2) return;
            mFrameStack = 0;

            foreach (var _pair in mMapping)
            {
                Ixvirex.CharacterStatus.PlayerStatus _character;
                // Players missing from the table are skipped and keep their last shown values.
                if (Ixvirex.MonoSingletonBase<Ixvirex.CharacterStatus>.Instance.Table.TryGetValue(_pair.Key, out _character))
                {
                    _pair.Value.UpdateInfo(_character.GetCurEnergy(0), _character.GetMaxEnergy(0));
                }
            }
        }
        #endregion

        #region Sub Method

        /// <summary>
        /// Clones the template under this overlay, fits it to the parent and labels it with the
        /// room's player name and team. A PlayerID that is already mapped makes Dictionary.Add
        /// throw.
        /// </summary>
        private void Register(Ixvirex.CharacterStatus.PlayerStatus _data)
        {
            var add_object = GameObject.Instantiate(m_Sample) as GameObject;
            var add_rect = add_object.GetComponent<RectTransform>();
            add_rect.SetParent(this.transform);
            add_rect.SetDefaultScale(); 
            add_rect.localPosition = Vector3.zero;
            add_rect.offsetMin = Vector2.zero;
            add_rect.offsetMax = Vector2.zero;

            var content  = add_object.GetComponent<PlayerMontiorContent>();

            string _name = ClientData.Instance.GameRoom.GetPlayerName(_data.PlayerID);
            
            content.Initial(_name , _data.Team);

            add_object.SetActive(true);

            mMapping.Add(_data.PlayerID , content);
        }
        #endregion

        #region Event CallBack
        void Event_RegisterPlayer(int _rid)
        {
            Ixvirex.CharacterStatus.PlayerStatus _data;
            if (Ixvirex.MonoSingletonBase<Ixvirex.CharacterStatus>.Instance.Table.TryGetValue(_rid, out _data))
            {
                Register(_data);
                if (!mStart) mStart = true;
            }
            else
            {
                DebugHelper.LogErrorFormat("PlayerMonitor無法註冊角色:{0}", _rid);
            }
        }

        /// <summary>
        /// Only deactivates the overlay, which stops LateUpdate. Subscriptions stay until destroy,
        /// and the result value is ignored.
        /// </summary>
        void Event_GameFinish(int _result)
        {
            this.gameObject.SetActive(false);
            return;
        }
        #endregion

    }
}
