/*
 * Represents one seat in the room: either a player, an empty seat that opens the invite page, or a
 * locked seat beyond the party size. Display state comes from Show, Clear, Lock and Unlock, called
 * by CustomGameRoomMain. The local player's host flag, set through ChangePermission, decides
 * whether tapping another player offers a kick. LoadIcon fills the portrait and keeps its path for
 * the player operation modal.
 */
namespace Ixvirex.UI.Lobby.Battle
{
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;
    
    public class CustomGameRoomMember : MonoBehaviour
    {         
        /*****************************************************************/
        /*********************        Editor        **********************/
        /*****************************************************************/
        [SerializeField]
        private RawImageEx m_Icon;
        [SerializeField]
        private GameObject m_Invite;
        [SerializeField]
        private GameObject m_Ready;
        [SerializeField]
        private GameObject m_Focus;
        [SerializeField]
        private GameObject m_Host;
        [SerializeField]
        private GameObject m_Lock;
        [SerializeField]
        private Button m_Button;

        /*****************************************************************/
        /********************        Variables        ********************/
        /*****************************************************************/        
        private bool mIsLock;
        /// <summary>
        /// Host status of the local player, not of the member shown in this slot.
        /// </summary>
        private bool mIsHost;
        private RoomMemberData mData;
        /// <summary>
        /// Set only by LoadIcon, so it stays at its previous value until this slot's icon has
        /// loaded.
        /// </summary>
        private string mIconPath;

        /*****************************************************************/
        /*******************        MonoBehaviour        *****************/
        /*****************************************************************/
        private void Awake()
        {
            m_Button.onClick.AddListener(this.OnClick_Button);
            // Seats start unlocked; ChangePartySize locks the ones outside the party.
            Unlock();
        }

        private void OnDestroy()
        {
            m_Button.onClick.RemoveListener(this.OnClick_Button);
        }

        /*****************************************************************/
        /***********************        Method        ********************/
        /*****************************************************************/          
        public void Lock()
        {
            mIsLock             = true;
            m_Icon.texture      = null;
            m_Lock.SetActive(true);
            m_Invite.SetActive(false);
            m_Host.SetActive(false);
            m_Focus.SetActive(false);
            m_Ready.SetActive(false);
        }

        public void Unlock()
        {
            mIsLock = false;
            m_Lock.SetActive(false);
        }

        public void ChangePermission(bool _isHost)
        {
            mIsHost = _isHost;
        }

        public void Show(RoomMemberData _data)
        {
            mData = _data;
            m_Host.SetActive(_data.IsHost);
            m_Focus.SetActive(_data.IsMe);
            m_Ready.SetActive(_data.IsReady);
            m_Invite.SetActive(mData == null);
        }

        /// <summary>
        /// Markers and icon are always cleared, but the invite marker appears only on an unlocked
        /// seat.
        /// </summary>
        public void Clear()
        {
            mData           = null;
            m_Icon.texture  = null;
            m_Ready.SetActive(false);
            m_Focus.SetActive(false);
            m_Host.SetActive(false);
            if (mIsLock == true)
            {
                return;
            }
            m_Invite.SetActive(true);
        }

        /// <summary>
        /// Empty seats finish without loading anything; otherwise the small head icon path is built
        /// from role and skin, and the coroutine waits for the bundle load.
        /// </summary>
        public IEnumerator LoadIcon()
        {
            if (mData == null)
            {
                yield break;
            }

            mIconPath = AssetManUtility.GetRoleHeadIconSmallPath(mData.Role, mData.Skin);
            yield return AssetManUtility.SetIconFromBundle(m_Icon, mIconPath);
        }
        
        /*****************************************************************/
        /********************        Evnet Method     ********************/
        /*****************************************************************/
        /// <summary>
        /// 當按下成員按鈕時
        /// </summary>
        private void OnClick_Button()
        {
            if ((mData != null && mData.IsMe == true)
                || mIsLock == true)
            {
                return;
            }

            if (mData == null)
            {
                Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.MembersInvite, ClientData.Instance.battleRole);
                return;
            }

            if (mIsHost == true)
            {
                // The fuid is copied into a local so the kick callback targets this player even if
                // the slot is refilled before the modal closes.
                string targetUID = mData.FUID;
                LobbyModal.Instance.PlayerOperationModal.Event_Kick = () => this.Callback_Kick(targetUID);
            }
            else
            {
                // Non-hosts get no kick callback, which also clears any callback left from an
                // earlier host tap.
                LobbyModal.Instance.PlayerOperationModal.Event_Kick = null;
            }

            // Confirm and cancel are reset to no-ops on every open, so callbacks from another
            // caller never fire here.
            LobbyModal.Instance.PlayerOperationModal.Event_Confirm = this.Callback_DoNothing;
            LobbyModal.Instance.PlayerOperationModal.Event_Cancel = this.Callback_DoNothing;

            LobbyModal.Instance.PlayerOperationModal.Show(mData.PlayerName, mIconPath, mIsHost);
        }

        private void Callback_Kick(string _fuid)
        {
            // Doubled braces are literal, so fuid "u1" becomes team_kick {"fuid":"u1"}.
            string content = string.Format("team_kick {{\"fuid\":\"{0}\"}}", _fuid);
            SocketRequestFactory.Create(SocketReqMode.Default, content)
                .SetContent(Localization.Get("系統訊息/處理中"))
                .Send();
        }

        private void Callback_DoNothing()
        {
            // nothing
        }
    }
}
