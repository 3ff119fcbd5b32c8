/*
 * Drives the room panel shared by custom games and parties. Create instantiates the prefab and
 * stretches it over a parent, and Show fills it from a CustomGameRoomModel. After that, model
 * events keep it current: when team info arrives through ClientData, the model raises
 * Event_RefreshTeam and Event_ChangeMap, and this component redraws the member slots, shows or
 * hides the map arrows by host status, and restarts sequential icon loading. When the local player
 * is host, a map change is sent back through a team_set socket request. Awake wires every
 * subscription and OnDestroy unwinds them, so the model's subscriptions last exactly as long as
 * this component.
 */
namespace Ixvirex.UI.Lobby.Battle
{
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;
    //----------------------------------------------------------------
    // Class:           CustomGameRoomMain
    // Created Type:    AddComponent
    // Created Date:    2014/4/2
    //----------------------------------------------------------------    
    public class CustomGameRoomMain : MonoBehaviour
    {
        /*****************************************************************/
        /********************        Constant        *********************/
        /*****************************************************************/
        public const string PREFAB_PATH = "Prefabs/UI/Lobby/Game/MultiPlay/CustomGameRoom";
        /// <summary>
        /// Background heights chosen by ChangeBackground: the full 600 when the custom game
        /// controls are shown, 185 for a party-only layout.
        /// </summary>
        private const float BACKGROUND_CUSTOM_GAME_HEIGHT = 600f;
        private const float BACKGROUND_PARTY_HEIGHT = 185f;
        /*****************************************************************/
        /*********************        Editor        **********************/
        /*****************************************************************/
        [SerializeField]
        private GameObject m_Root;
        [SerializeField]
        private CanvasGroup m_CanvasGroup;
        [SerializeField]
        private GameObject m_CustomGameRoomUIRoot;
        [SerializeField]
        private RectTransform m_Background;
        /// <summary>
        /// Slot widgets for the first team; RefreshMembers fills them in list order and clears the
        /// rest.
        /// </summary>
        [SerializeField]
        private CustomGameRoomMember[] m_Team1;
        /// <summary>
        /// Slot widgets for the second team, filled only in custom games or on model refresh.
        /// </summary>
        [SerializeField]
        private CustomGameRoomMember[] m_Team2;        
        [SerializeField]
        private CustomGameRoomMap m_MapHandler;
        [SerializeField]
        private Button m_TeamChangeButton;

        /*****************************************************************/
        /********************        Variables        ********************/
        /*****************************************************************/
        private CustomGameRoomModel mModel;
        /// <summary>
        /// Handle of the latest LoadAllIcons run, so a new refresh can stop the previous one first.
        /// </summary>
        private Coroutine mCustomGameRoomCoroutine;

        /// <summary>
        /// Instantiates the prefab, parents it to _root and stretches it to fill the parent
        /// exactly: anchors span 0..1 with a zero sizeDelta, and the pivot is centred.
        /// </summary>
        public static CustomGameRoomMain Create(Transform _root)
        {
            GameObject go   = (GameObject)Object.Instantiate(Res.Load<GameObject>(PREFAB_PATH));
            RectTransform t = go.GetComponent<RectTransform>();
            t.SetParent(_root);
            t.sizeDelta         = Vector2.zero;
            t.anchorMin         = Vector2.zero;
            t.anchorMax         = Vector2.one;
            t.anchoredPosition  = Vector2.zero;
            t.pivot             = new Vector2(0.5f, 0.5f);
            t.SetDefaultScale();

            // Reading localPosition into a Vector2 and writing it back keeps x and y but sets the
            // local z to 0.
            Vector2 pos = t.transform.localPosition;
            t.transform.localPosition = pos;
            
            return go.GetComponent<CustomGameRoomMain>();
        }
        
        /*****************************************************************/
        /******************        MonoBehaviour        ******************/
        /*****************************************************************/
        private void Awake()
        {
            // The model is created and subscribed here; OnDestroy must unsubscribe and call
            // Destroy, or the model stays attached to ClientData and the static dispatcher.
            mModel = new CustomGameRoomModel();
            mModel.Event_RefreshTeam    += this.Event_RefreshTeam;
            mModel.Event_ChangeMap      += this.Event_ChangeMap;
            
            ClientData.Instance.Socket_TeamChange += this.Socket_TeamChange;
            ClientData.Instance.Socket_TeamKick   += this.Socket_TeamKick;

            m_TeamChangeButton.onClick.AddListener(this.OnClick_TeamChangeButton);
        }

        private void OnDestroy()
        {
            // Icon loading runs on Undead rather than on this object, so it is stopped explicitly
            // before teardown.
            this.InterruptIconLoaders();
            
            ClientData.Instance.Socket_TeamChange -= this.Socket_TeamChange;
            ClientData.Instance.Socket_TeamKick   -= this.Socket_TeamKick;

            m_TeamChangeButton.onClick.RemoveListener(this.OnClick_TeamChangeButton);

            mModel.Event_RefreshTeam    -= this.Event_RefreshTeam;
            mModel.Event_ChangeMap      -= this.Event_ChangeMap;
            mModel.Destroy();

            // Also clears any dispatcher subscribers other than this component's own model.
            CustomGameRoomEventDispatcher.RemoveAllListeners();
        }

        /*****************************************************************/
        /*********************        Method        **********************/
        /*****************************************************************/        
        public void Show(GameMode _mode, bool _isCustomGame)
        {
            m_Root.SetActive(true);
            Ixvirex.GD_Extension.SetActiveWithAlpha(m_CanvasGroup, true);

            // In party mode the custom-game UI root is hidden and the background shrinks, so only
            // team 1 is refreshed.
            this.ChangeBackground(_isCustomGame);
            m_CustomGameRoomUIRoot.SetActive(_isCustomGame);

            this.RefreshMembers(m_Team1, mModel.Team1);

            if (_isCustomGame)
            {
                // LoadMaps resets the index to 0, so every Show starts at the first available map
                // for the mode.
                mModel.LoadMaps(_mode);
                m_MapHandler.Show(mModel.CurrentMap);
                this.RefreshMembers(m_Team2, mModel.Team2);
            }
        }

        public void Hide()
        {
            m_Root.SetActive(false);
            Ixvirex.GD_Extension.SetActiveWithAlpha(m_CanvasGroup, false);
        }

        /// <summary>
        /// Locks slots beyond the party size. Outside DoA, team 1 slot i opens when i+1 ≤ size and
        /// team 2 slot i when i+5 ≤ size. With size 6, team 1 slots 0–5 and team 2 slots 0–1 open.
        /// In DoA only slot 0 of each team opens, whatever the size.
        /// </summary>
        public void ChangePartySize(GameMode _mode, int _size)
        {
            for (int i = 0; i < m_Team1.Length; i++)
            {
                if ((_mode == GameMode.DoA && i == 0) || (_mode != GameMode.DoA && i + 1 <= _size))
                {
                    m_Team1[i].Unlock();
                }
                else
                {
                    m_Team1[i].Lock();
                }
            }

            for (int i = 0; i < m_Team2.Length; i++)
            {
                if ((_mode == GameMode.DoA && i == 0) || (_mode != GameMode.DoA && i + 5 <= _size))
                {
                    m_Team2[i].Unlock();
                }
                else
                {
                    m_Team2[i].Lock();
                }
            }
        }

        private void ChangeBackground(bool _isCustomGame)
        {
            Vector2 sizeDelta   = m_Background.sizeDelta;
            sizeDelta.y         = _isCustomGame == true ? BACKGROUND_CUSTOM_GAME_HEIGHT : BACKGROUND_PARTY_HEIGHT;
            m_Background.sizeDelta = sizeDelta;
        }

        /// <summary>
        /// Every slot gets the local host flag, then the first _datas.Count slots show data and the
        /// remaining slots are cleared; extra data beyond the slot count is ignored.
        /// </summary>
        private void RefreshMembers(CustomGameRoomMember[] _members, System.Collections.Generic.List<RoomMemberData> _datas)
        {
            int count = _datas.Count;
            for (int i = 0; i < _members.Length; i++)
            {
                CustomGameRoomMember member = _members[i];
                member.ChangePermission(mModel.IsHost);

                if (i < count)
                {
                    member.Show(_datas[i]);
                }
                else
                {
                    member.Clear();
                }
            }
        }

        private void InterruptIconLoaders()
        {
            if (mCustomGameRoomCoroutine != null)
            {
                Undead.StopCo(mCustomGameRoomCoroutine);
            }
        }

        /// <summary>
        /// Loads icons one slot at a time, team 1 then team 2; each yield waits for that slot's
        /// load before starting the next, and empty slots end immediately.
        /// </summary>
        private IEnumerator LoadAllIcons()
        {
            for (int i = 0; i < m_Team1.Length; i++)
            {
                yield return Undead.StartCo(m_Team1[i].LoadIcon());
            }

            for (int i = 0; i < m_Team2.Length; i++)
            {
                yield return Undead.StartCo(m_Team2[i].LoadIcon());
            }
        }

        private void OnClick_TeamChangeButton()
        {
            SocketRequestFactory.Create(SocketReqMode.Default, "team_change")
                .SetContent(Localization.Get("系統訊息/處理中"))
                .Send();
        }

        private void Event_RefreshTeam()
        {
            // Only the host gets the map arrows; for everyone else the map follows the server's
            // team info.
            if (mModel.IsHost == true)
            {
                m_MapHandler.Unlock();
            }
            else
            {
                m_MapHandler.Lock();
            }
            this.RefreshMembers(m_Team1, mModel.Team1);
            this.RefreshMembers(m_Team2, mModel.Team2);
            
            // The old run is stopped before a new one starts, so only the newest member set writes
            // icons.
            this.InterruptIconLoaders();
            mCustomGameRoomCoroutine = Undead.StartCo(this.LoadAllIcons());
        }

        private void Event_Leave()
        {
            this.Event_RefreshTeam();
            for (int i = 0; i < m_Team1.Length; i++)
            {
                m_Team1[i].Unlock();
            }
            for (int i = 0; i < m_Team2.Length; i++)
            {
                m_Team2[i].Unlock();
            }
        }

        /// <summary>
        /// Redraws the map for everyone, but only a host with a non-empty map sends it. The doubled
        /// braces are literal, so map "7" gives team_set {"map":"7"}.
        /// </summary>
        private void Event_ChangeMap()
        {
            m_MapHandler.Show(mModel.CurrentMap);
            if (mModel.IsHost == true
                && string.IsNullOrEmpty(mModel.CurrentMap) == false)
            {
                string content = string.Format("team_set {{\"map\":\"{0}\"}}", mModel.CurrentMap);
                SocketRequestFactory.Create(SocketReqMode.Background, content)
                    .SetContent(Localization.Get("系統訊息/處理中"))
                    .Send();
            }
        }
        
        /// <summary>
        /// Both socket replies only close the loading modal, whatever the result; the team redraw
        /// comes from the next team info update.
        /// </summary>
        private void Socket_TeamChange(bool _result)
        {
            LobbyModal.Instance.LoadingModal.Hide();
        }

        private void Socket_TeamKick(bool _result)
        {
            LobbyModal.Instance.LoadingModal.Hide();
        }
    }
}
