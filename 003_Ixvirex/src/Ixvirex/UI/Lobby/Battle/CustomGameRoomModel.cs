/*
 * Holds the room state behind CustomGameRoomMain: both team lists, whether the local player is
 * host, and the selected map from the mode's map list. Team info arrives from ClientData and is
 * rebuilt into fresh RoomMemberData lists, then Event_RefreshTeam fires and, for non-hosts, the
 * server's map is adopted. The map arrows reach it through the static dispatcher and step through
 * the list with wraparound. The constructor subscribes to both sources, so Destroy must be called
 * to unsubscribe.
 */
namespace Ixvirex.UI.Lobby.Battle
{
    using System;
    using System.Collections.Generic;

    public class CustomGameRoomModel
    {
        /// <summary>
        /// May be -1 when a server map is missing from the list; the next Previous or Next call
        /// brings it back into range.
        /// </summary>
        private int mCurrentMapIndex;

        private List<string> mMapList       = new List<string>();
        /// <summary>
        /// Fuids of other players already seen, so IsNew is true only the first time a player
        /// appears.
        /// </summary>
        private List<string> mRoomMembers   = new List<string>();
        private List<RoomMemberData> mTeam1 = new List<RoomMemberData>();
        private List<RoomMemberData> mTeam2 = new List<RoomMemberData>();

        public event Action Event_RefreshTeam;
        public event Action Event_Leave;
        public event Action Event_ChangeMap;

        public string CurrentMap { get; private set; }
        public bool IsHost { get; private set; }

        public List<RoomMemberData> Team1
        {
            get
            {
                return mTeam1;
            }
        }

        public List<RoomMemberData> Team2
        {
            get 
            {
                return mTeam2;
            }
        }

        public CustomGameRoomModel()
        {
            ClientData.Instance.Socket_TeamInfo += this.Event_TeamInfo;
            CustomGameRoomEventDispatcher.Event_PreviousMap += this.Event_PreviousMap;
            CustomGameRoomEventDispatcher.Event_NextMap += this.Event_NextMap;
        }

        /// <summary>
        /// Needed because the singleton and the static events otherwise keep referencing this
        /// model.
        /// </summary>
        public void Destroy()
        {
            ClientData.Instance.Socket_TeamInfo -= this.Event_TeamInfo;
            CustomGameRoomEventDispatcher.Event_PreviousMap -= this.Event_PreviousMap;
            CustomGameRoomEventDispatcher.Event_NextMap -= this.Event_NextMap;
        }

        public void LoadMaps(GameMode _mode)
        {
            Dictionary<GameMode, List<string>> maps = Param.Data.AvailableMaps;
            List<string> list = null;
            if (maps.TryGetValue(_mode, out list) == true)
            {
                // The configured list is held by reference, not copied.
                mMapList = list;
            }
            else
            {
                mMapList = new List<string>();
            }
            mCurrentMapIndex = 0;
            CurrentMap = mMapList.Count > 0 ? mMapList[mCurrentMapIndex] : string.Empty;
        }
            
        private void Event_TeamInfo(STeamInfo _teamInfo)
        {
            // Null team info means the team is gone: lists are emptied and Event_Leave fires
            // instead of a refresh.
            if (_teamInfo == null)
            {
                this.mRoomMembers.Clear();
                this.mTeam1.Clear();
                this.mTeam2.Clear();
                if (this.Event_Leave != null)
                {
                    this.Event_Leave();
                }
                return;
            }

            JfxMember[] members                 = _teamInfo.members;
            List<RoomMemberData> team1          = new List<RoomMemberData>();
            List<RoomMemberData> team2          = new List<RoomMemberData>();

            for (int i = 0; i < members.Length; i++)
            {
                JfxMember data      = members[i];
                // The first member is treated as host, and anyone not listed in Team2 goes to team
                // 1.
                bool isHost         = i == 0;
                bool isMe           = data.fuid == ClientData.Instance.UserData.fuid;
                bool isNew          = !isMe && !mRoomMembers.Contains(data.fuid);
                int team            = _teamInfo.Team2.Contains(data.fuid) == true ? 2 : 1;
                RoomMemberData md   = new RoomMemberData(data, team, isHost, isMe, isNew);
                if (team == 1)
                {
                    team1.Add(md);
                }
                else
                {
                    team2.Add(md);
                }

                if (md.IsMe == true)
                {
                    // IsHost changes only when the local player's entry is present; otherwise it
                    // keeps its last value.
                    this.IsHost = md.IsHost;
                }
                else if (isNew == true)
                {
                    mRoomMembers.Add(md.FUID);
                }
            }

            this.mTeam1 = team1;
            this.mTeam2 = team2;
            if (this.Event_RefreshTeam != null)
            {
                this.Event_RefreshTeam();
            }

            // A host keeps its own choice; non-hosts follow the server's non-empty map and fire
            // Event_ChangeMap even if it is unchanged.
            if (this.IsHost == false && string.IsNullOrEmpty(_teamInfo.map) == false)
            {
                this.CurrentMap = _teamInfo.map;
                this.mCurrentMapIndex = this.mMapList.IndexOf(this.CurrentMap);
                if (this.Event_ChangeMap != null)
                {
                    this.Event_ChangeMap();
                }
            }
        }

        /// <summary>
        /// Wraps backwards. With 3 maps, index 0 becomes 2; from -1 it goes to -2, then to 2. An
        /// empty list gives index -1 and an empty map, and the event fires only if the map string
        /// actually changed.
        /// </summary>
        private void Event_PreviousMap()
        {
            --this.mCurrentMapIndex;          
            this.mCurrentMapIndex = this.mCurrentMapIndex < 0 ? this.mMapList.Count - 1 : this.mCurrentMapIndex;
            var oldMap = this.CurrentMap;
            this.CurrentMap = this.mCurrentMapIndex < this.mMapList.Count && this.mCurrentMapIndex >= 0 ? 
                this.mMapList[this.mCurrentMapIndex] : string.Empty;
            if (oldMap != this.CurrentMap && this.Event_ChangeMap != null)
            {
                this.Event_ChangeMap();
            }
        }

        /// <summary>
        /// Wraps forwards. With 3 maps, index 2 becomes 0, and -1 becomes 0. A one-map list never
        /// changes the map, so no event fires.
        /// </summary>
        private void Event_NextMap()
        {
            ++this.mCurrentMapIndex;
            this.mCurrentMapIndex = this.mCurrentMapIndex >= this.mMapList.Count ? 0 : this.mCurrentMapIndex;            
            var oldMap = this.CurrentMap;
            this.CurrentMap = this.mCurrentMapIndex < this.mMapList.Count ? this.mMapList[this.mCurrentMapIndex] : string.Empty;
            if (oldMap != this.CurrentMap && this.Event_ChangeMap != null)
            {
                this.Event_ChangeMap();
            }
        }
    }
}
