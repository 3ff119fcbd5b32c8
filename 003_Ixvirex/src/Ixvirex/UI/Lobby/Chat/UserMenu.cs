/*
 * Shows a small slide-in menu for a player named in chat, with add-friend, whisper and team-invite
 * buttons. Chat dispatcher events open it next to an anchor, or toggle it closed when the same
 * player and anchor are sent again; channel switches, list drags and window closing close it.
 * Opening and closing share one reusable DOTween tweener played forwards or backwards, and the
 * target is deactivated when a backwards run completes. An empty mPlayerName marks the menu as
 * closed. An invite is sent as a socket command with a loading modal whose timeout opens an error
 * panel.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Chat
{
	public class UserMenu : MonoBehaviour
	{
		[SerializeField]
		private RectTransform m_MenuRoot;
		
		[SerializeField]
		private RectTransform m_TweenTarget;
		
		[SerializeField]
		private Button m_AddFriendButton;
		
		[SerializeField]
		private Button m_TalkButton;

        [SerializeField]
		private Button m_InviteButton;

		private Tweener	mTweener;
		private string	mPlayerName;
		private RectTransform mAnchorPoint;
        private bool mCurrentMode;
        /// <summary>
        /// Timeout actions for a member invite; when the loading modal times out, it shows the
        /// invite panel with an error title and switches to the multiplayer page once the player
        /// confirms.
        /// </summary>
        private class MemberInviteTimeoutHandler : ConnectionRetry.EventHandler
        {
            public void ConfirmHandler()
            {

            }
            public void TimeoutHandler()
            {
                LobbyModal.Instance.LoadingModal.Hide();
                string content = string.Empty;
                string title = Localization.Get("錯誤代碼/標題/C0019");
                LobbyModal.Instance.MembersTeamInvitePanel.Show(new object[]
                {
                false,
                content,
                title
                });
                LobbyModal.Instance.MembersTeamInvitePanel.Event_OnClickConfirm += (() =>
                {
                    if (Ixvirex.Lobby.Instance == null)
                        return;
                    Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.MultiPlayGame, new object[0]);
                });
            }
        }

		// *** Life Cycle ***
		
        public UserMenu() { }

		void Awake()
		{
			ChatEventDispatcher.Event_SetUserMenu		+= Event_SetUserMenu;
			ChatEventDispatcher.Event_StartClosingWindow+= Close;
			ChatEventDispatcher.Event_WindowClosed		+= Close;
			ChatEventDispatcher.Event_SwitchChannel		+= Event_SwitchChannel;
			ChatEventDispatcher.Event_MessageListDragged+= Event_MessageListDragged;

			ClientData.Instance.OnFriendListUpdated		+= Event_FriendListUpdate;

			m_AddFriendButton.onClick.AddListener(OnAddFriendButton_Click);
			m_TalkButton.onClick.AddListener(OnTalkButton_Click);
			m_InviteButton.onClick.AddListener (OnInviteButton_Click);

			
			ClientData.Instance.Socket_SendGameMode += Socket_GameModeGet;
			// The tween is kept alive, paused and set to run backwards, so that Close right below
			// starts the menu in its hidden state.
			mTweener	= m_TweenTarget.DOAnchorPosX(0, 0.4f);
			mTweener.SetAutoKill(false);
			mTweener.OnComplete(OnTweenCompleted);
			mTweener.Pause();
			mTweener.isBackwards	= true;
			Close();
		}

		void OnDestroy()
		{
			ChatEventDispatcher.Event_SetUserMenu		-= Event_SetUserMenu;
			ChatEventDispatcher.Event_StartClosingWindow-= Close;
			ChatEventDispatcher.Event_WindowClosed		-= Close;
			ChatEventDispatcher.Event_SwitchChannel		-= Event_SwitchChannel;
			ChatEventDispatcher.Event_MessageListDragged-= Event_MessageListDragged;
			
			ClientData.Instance.OnFriendListUpdated		-= Event_FriendListUpdate;
			
			m_AddFriendButton.onClick.RemoveListener(OnAddFriendButton_Click);
			m_TalkButton.onClick.RemoveListener(OnTalkButton_Click);
			m_InviteButton.onClick.RemoveListener (OnInviteButton_Click);
		}
		
		
		// *** Public Methods ***
		
		public void Close()
		{
			// Clearing the name marks the menu as closed for the drag and friend-list handlers and
			// lets the same player be opened again.
			PlayTween(false);
			
			mPlayerName = string.Empty;
		}
		
		
		// *** Private Methods ***
		
		private void Open(string _playerName)
		{
			mPlayerName = _playerName;
			
			// Add-friend is disabled when the player is already a friend; Event_FriendListUpdate
			// refreshes this while the menu is open.
			m_AddFriendButton.interactable = !ClientData.Instance.InFriendListByName(_playerName);
			
			PlayTween(true);
		}
		
		private void PlayTween(bool _isOpening)
		{
			if(_isOpening)
			{
				m_TweenTarget.gameObject.SetActive(true);
				// Each run jumps to the matching end first, so an opening or closing tween always
				// covers the full distance.
				mTweener.Goto(0, false);
				mTweener.PlayForward();
			}
			else
			{
				mTweener.Goto(1, false);
				mTweener.PlayBackwards();
			}
		}
		
		private void SetPosition(RectTransform _anchorPoint)
		{
			mAnchorPoint = _anchorPoint;
			
			Vector2 position = _anchorPoint.position;
			m_MenuRoot.position = position;
		}
		
		private void OnAddFriendButton_Click()
		{
			FriendUtility.AddFriendByName(mPlayerName);
			Close();
		}

		private void OnTalkButton_Click()
		{
			ChatEventDispatcher.SetWhisper(mPlayerName);
			Close();
		}

        private void OnInviteButton_Click()
        {
			// When the mode flag from the server is true and the lobby is not a custom game, error
			// E0179 is shown instead of sending the invite.
			if (mCurrentMode && Ixvirex.Lobby.Instance.IsCustomGame == false) {
				ErrorHandler.ShowError ("E0179");
			} else {
				SendMemberInviteByName (mPlayerName);
			}

			Close ();
        }

		private void SendMemberInviteByName (string _mPlayerName)
		{
			if (string.IsNullOrEmpty (_mPlayerName)) {
				return;
			}

			CMemberInviteByName sndData = new CMemberInviteByName ();

			sndData.name = _mPlayerName;

			// The command is the verb, a space, and the JSON of the request object.
			string cmd = "member_invite_by_name " + JsonTools.ToJson (sndData);

			SendMemeberInviteCmd (cmd);
		}

		private void SendMemeberInviteCmd (string _cmd)
		{
			UnityEngine.Events.UnityAction callOutTimeAction = new UnityEngine.Events.UnityAction(new UserMenu.MemberInviteTimeoutHandler().TimeoutHandler);

			// The loading modal waits 10 seconds before calling the timeout handler.
			LobbyModal.Instance.LoadingModal.Show (Localization.Get ("介面文字/取得資料"), 10f, callOutTimeAction);

			ClientData.Instance.WriteSocket (_cmd);
		}

		private void OnTweenCompleted()
		{
			if(mTweener == null)
			{
				return;
			}
			
			// Only a completed closing run hides the target; a completed opening run leaves it
			// visible.
			if(mTweener.isBackwards)
			{
				m_TweenTarget.gameObject.SetActive(false);
			}
		}

        private void Socket_GameModeGet(bool flag)
        {
			mCurrentMode = flag;
        }

        
        // *** Events Response ***
		
		private void Event_SetUserMenu(string _playerName, RectTransform _anchorPoint)
		{
			// Repeating the request for the player and anchor already open acts as a toggle and
			// closes the menu.
			if(mPlayerName == _playerName && mAnchorPoint == _anchorPoint)
			{
				Close();
				return;
			}
			
			SetPosition(_anchorPoint);
			Open(_playerName);
		}

		private void Event_SwitchChannel(MessageType _channel)
		{
			Close();
		}
		
		private void Event_MessageListDragged()
		{
			// Dragging the message list closes the menu only while it is open.
			if(mPlayerName != string.Empty)
			{
				Close();
			}
		}
		
		private void Event_FriendListUpdate()
		{
			if(mPlayerName != string.Empty)
			{
				m_AddFriendButton.interactable = !ClientData.Instance.
					InFriendListByName(mPlayerName);
			}
		}
	}
}
