/*
 * Read-only view of one room member: name, fuid, role, skin and ready state come from the wrapped
 * JfxMember, while team, host, self and new-member flags are fixed when the model builds it.
 */
namespace Ixvirex.UI.Lobby.Battle
{
    public class RoomMemberData
    {
        private JfxMember mData;

        public string FUID
        {
            get 
            { 
                return this.mData.fuid; 
            }
        }

        public string PlayerName
        {
            get
            {
                return this.mData.name;
            }
        }

        public string Role
        {
            get
            {
                return this.mData.role;
            }
        }

        public string Skin
        {
            get
            {
                return this.mData.skin;
            }
        }

        public bool IsReady
        {
            // Only a ready value of exactly 1 counts as ready.
            get { return this.mData.ready == 1; }
        }

        public int Team { get; private set; }

        public bool IsHost { get; private set; }

        public bool IsMe { get; private set; }

        public bool IsNew { get; private set; }

        public RoomMemberData(JfxMember _data, int _team, bool _isHost, bool _isMe, bool _isNew)
        {
            this.mData = _data;
            this.Team = _team;
            this.IsHost = _isHost;
            this.IsMe = _isMe;
            this.IsNew = _isNew;
        }

        /// <summary>
        /// Swaps the underlying snapshot only; Team, IsHost, IsMe and IsNew keep their constructor
        /// values.
        /// </summary>
        public void Refresh(JfxMember _data)
        {
            this.mData = _data;
        }
    }
}
