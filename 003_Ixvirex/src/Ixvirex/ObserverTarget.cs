/*
 * One entry in the spectator list, tied to a player id that SetData sets along with that player's
 * head icon and name. Awake subscribes to CharacterStatus's static alive and HP events, and each
 * handler acts only when the event's id matches this entry's. Alive changes grey out and lock the
 * button with a dead marker, and HP changes feed the HP bar through UI_HPLerp. Clicking asks the
 * camera to follow the player in free-rotate mode, and OnDestroy removes the listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using Ixvirex.UI.Game;

namespace Ixvirex
{
    public class ObserverTarget : MonoBehaviour
    {
        //---------------------------------------
        #region Serialize
        [SerializeField]
        private Button m_IconBtn;
        [SerializeField]
        private RawImage m_TargetIcon;
        [SerializeField]
        private Text m_PlayerName;
        [SerializeField]
        private RawImage m_DeadIcon;
        [SerializeField]
        private Image m_Hp;

        #endregion


        public struct ObserverData
        {
            public string IconPath;
            public string Name;
            public int RID;
        }


        //------------------
        #region Privaet parameter

        private int mRID;
        private IconLoader mIconLoader;
        private CharacterStatus.PlayerStatus.AliveState mState;
        private UI_HPLerp mHPLerp;

        #endregion

        private void Awake()
        {
            this.m_IconBtn.onClick.AddListener(new UnityEngine.Events.UnityAction(this.Event_OnClickIcon));
            this.mIconLoader = new IconLoader(this.m_TargetIcon, this, IconLoadPreAction.Default);
            mHPLerp = new UI_HPLerp( m_Hp, this );
            // The events are static, so these subscriptions must be removed in OnDestroy or they
            // would keep calling into a destroyed object.
            CharacterStatus.Event_RoleAliveChanged += OnRoleAliveChanged;
            CharacterStatus.Event_RoleHpChanged += OnRoleHPChanged;
        }

        private void OnDestroy()
        {
            this.m_IconBtn.onClick.RemoveAllListeners();
            CharacterStatus.Event_RoleAliveChanged -= OnRoleAliveChanged;
            CharacterStatus.Event_RoleHpChanged -= OnRoleHPChanged;
        }

        private void OnRoleAliveChanged( int _playerID, CharacterStatus.PlayerStatus.AliveState _state )
        {
            // Until SetData runs, mRID is 0, so events for id 0 would be handled.
            if( _playerID != mRID )
                return;

            mState = _state;
            SetActiveByState();
        }
        private void OnRoleHPChanged( int _playerID, float _hp )
        {
            if( _playerID != mRID )
                return;

            // The HP is re-read from CharacterStatus; the event's _hp argument is not used.
            float hp = CharacterStatus.Instance.GetPlayerBlood(_playerID);
            mHPLerp.SetHP(hp);
        }

        public void UpdateActiveState()
        {
            this.mState = CharacterStatus.Instance.GetAliveState(this.mRID);
            SetActiveByState();
        }

        private void SetActiveByState()
        {
            if( mState == CharacterStatus.PlayerStatus.AliveState.DIED )
            {
                m_IconBtn.interactable = false;
                m_DeadIcon.enabled = true;
                m_TargetIcon.color = Lobby.GRAY_COLOR;
            }
            else
            {
                m_IconBtn.interactable = true;
                m_DeadIcon.enabled = false;
                m_TargetIcon.color = Color.white;
            }
        }

        /// <summary>
        /// Only toggles interactability. The next state refresh overwrites it from the alive state.
        /// </summary>
        public void  SetActive( bool _active )
        {
            m_IconBtn.interactable = _active;
        }

        public void SetData( ObserverData _data )
        {
            mIconLoader.Load( _data.IconPath, string.Empty );
            m_PlayerName.text = _data.Name;
            mRID = _data.RID;
        }

        private void Event_OnClickIcon()
        {
            // Does nothing when no camera manager exists.
            if( CameraControlManager.IsExists )
            {
                CameraControlManager.Instance.SetFollowPlayer(mRID);
                CameraControlManager.Instance.SwitchCamera(CameraType.FreeRotate );
            }
        }
    }
}
