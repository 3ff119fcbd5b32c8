/*
 * Listens to socket events from ClientData and to lobby, chat and team events, and turns them into
 * notification signals for a view. Matching, mission, beginner-tip and VIP-reward broadcasts
 * become NotifyData appended to a queue, followed by Event_NotifyMessage; the listener then pulls
 * items with GetNextData, which also sets CurrentData. A team invite skips the queue: it becomes
 * CurrentData at once and is handed over through Event_InviteNotification. Chat, whisper, system
 * and lobby-invite traffic only raises Event_NotifyWithoutMessage. IsLockAll silences most
 * handlers, IsLockMessage follows team and web-view state, and Destroy must be called to detach
 * every subscription made in the constructor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex.UI.Lobby.Chat
{
	public class NotifyModel
	{
		/// <summary>
		/// Raised after a NotifyData is appended to the queue; listeners are expected to fetch it
		/// with GetNextData.
		/// </summary>
		public event Action Event_NotifyMessage;
		/// <summary>
		/// Raised as a bare signal for incoming chat, whisper, system or lobby-invite traffic; no
		/// NotifyData is attached.
		/// </summary>
		public event Action Event_NotifyWithoutMessage;	
		/// <summary>
		/// Carries a team invite notification directly, because team invites never enter the queue.
		/// </summary>
		public event Action<NotifyData> Event_InviteNotification;
		/// <summary>
		/// Asks the view to close the notification it is showing; raised on invite refusal or
		/// auto-reject, web view opening, mission page entry, and team create or join.
		/// </summary>
		public event Action Event_CloseNotification;
		
		private ClientData mClient;
		
		/// <summary>
		/// Pending notifications in arrival order; the broadcast handlers append, GetNextData
		/// removes from the front, Clear empties it.
		/// </summary>
		private List<NotifyData> mQueue = new List<NotifyData>();
		
		/// <summary>
		/// The notification currently shown, or null; Event_MatchingBroadcast,
		/// Event_HasUnreadMessage and the close handlers decide from it.
		/// </summary>
		public NotifyData CurrentData { get; private set; }
		/// <summary>
		/// When true, most handlers return early; the web-view, team create/join, leave-team and
		/// kick handlers still run.
		/// </summary>
		public bool IsLockAll { get; set; }
		/// <summary>
		/// True while the web view page is open or after creating or joining a team; leaving, being
		/// kicked or closing the web view clears it. Within this class only Event_OnMissionPage
		/// reads it.
		/// </summary>
		public bool IsLockMessage { get; private set; }
		
		
		
		//*** Initialization ***//
		
		public NotifyModel()
		{
			// Cached so that Destroy unsubscribes from the same ClientData instance the
			// constructor subscribed to.
			mClient = ClientData.Instance;
			
			mClient.Socket_LobbyInviteBroadcast		+= Event_LobbyInvite;
			mClient.Socket_TeamInvite				+= Event_TeamInvite;
			mClient.Socket_TeamRefuse				+= Event_TeamRefuse;
			mClient.Socket_Talk						+= Event_Talk;
			mClient.Socket_TeamTalk					+= Event_TeamTalk;
			mClient.Socket_Whisper					+= Event_Whisper;
			mClient.Socket_MatchingBroadcast		+= Event_MatchingBroadcast;
			mClient.Socket_SystemBroadcast			+= Event_SystemBroadcast;
			mClient.Socket_TeamCreate				+= Event_TeamCreate;
			mClient.Socket_TeamJoin					+= Event_TeamJoin;
			mClient.Socket_KickFromTeam				+= Event_KickFromTeam;
			mClient.Socket_VIPCardRewardBroadcast	+= Event_VIPCardRewardBroadcast;
			
			TeamInfo.Event_LeaveTeam	+= Event_LeaveTeam;
			
			LobbyEventDispatcher.Event_OnWebViewPage			+= Event_OnWebViewPage;
			LobbyEventDispatcher.Event_OnMissionPage			+= Event_OnMissionPage;
			LobbyEventDispatcher.Event_MissionBroadcast			+= Event_MissionBroadcast;
			LobbyEventDispatcher.Event_MissionProgressingBroadcast	+= Event_MissionProgressingBroadcast;
			LobbyEventDispatcher.Event_MissionResetBroadcast		+= Event_MissionResetBroadcast;
			LobbyEventDispatcher.Event_BeginnerTipBroadcast		+= Event_BeginnerTipBroadcast;
			
			ChatEventDispatcher.Event_HasUnreadMessage	+= Event_HasUnreadMessage;
			
            // A TeamInvitePanel must already exist in the scene when this model is built, because
            // the result is used without a null check.
            var panel = UnityEngine.Object.FindObjectOfType<TeamInvitePanel>();
			panel.Event_AutoReject	+= Event_AutoReject;
		}

		/// <summary>
		/// Until this runs, the static dispatchers and ClientData keep references to this
		/// instance's handlers, so it keeps reacting to events.
		/// </summary>
		public void Destroy()
		{
			if(mClient != null)
			{
				mClient.Socket_LobbyInviteBroadcast	-= Event_LobbyInvite;
				mClient.Socket_TeamInvite			-= Event_TeamInvite;
				mClient.Socket_TeamRefuse			-= Event_TeamRefuse;
				mClient.Socket_Talk					-= Event_Talk;
				mClient.Socket_TeamTalk				-= Event_TeamTalk;
				mClient.Socket_Whisper				-= Event_Whisper;
				mClient.Socket_MatchingBroadcast	-= Event_MatchingBroadcast;
				mClient.Socket_SystemBroadcast		-= Event_SystemBroadcast;
				mClient.Socket_TeamCreate			-= Event_TeamCreate;
				mClient.Socket_TeamJoin				-= Event_TeamJoin;
				mClient.Socket_KickFromTeam			-= Event_KickFromTeam;
				mClient.Socket_VIPCardRewardBroadcast	-= Event_VIPCardRewardBroadcast;
			}
			
			// The auto-reject handler is removed through the panel reached from LobbyModal, and
			// only when that modal instance still exists.
			if(LobbyModal.Instance != null)
			{
				LobbyModal.Instance.TeamInvitePanel.Event_AutoReject	-= Event_AutoReject;
			}
			
			TeamInfo.Event_LeaveTeam	-= Event_LeaveTeam;

			LobbyEventDispatcher.Event_OnWebViewPage			-= Event_OnWebViewPage;
			LobbyEventDispatcher.Event_OnMissionPage			-= Event_OnMissionPage;
			LobbyEventDispatcher.Event_MissionBroadcast			-= Event_MissionBroadcast;
			LobbyEventDispatcher.Event_MissionProgressingBroadcast	-= Event_MissionProgressingBroadcast;
			LobbyEventDispatcher.Event_MissionResetBroadcast		-= Event_MissionResetBroadcast;
			LobbyEventDispatcher.Event_BeginnerTipBroadcast			-= Event_BeginnerTipBroadcast;
			ChatEventDispatcher.Event_HasUnreadMessage	-= Event_HasUnreadMessage;
		}
		
		
		
		//*** Public Methods ***//
		
		public NotifyData GetNextData()
		{
			// Takes the oldest queued item; with an empty queue CurrentData becomes null and null
			// is returned.
			if(mQueue.Count > 0)
			{
				NotifyData notify = mQueue[0];
				mQueue.RemoveAt(0);
				
				// A mission broadcast is dropped while the player is already on the mission page,
				// and the next item is taken recursively. With the queue [Mission, Matching] on
				// that page the call returns Matching; with [Mission] alone it returns null.
				if(notify.Type == NotifyMessageType.MissionBroadcast && Ixvirex.Lobby.Instance.atMissionPage)
				{
					CurrentData = GetNextData();
				}
				else
				{
					CurrentData = notify;
				}
			}
			else
			{
				CurrentData = null;
			}
			
			return CurrentData;
		}
		
		public void Clear()
		{
			mQueue.Clear();
			CurrentData = null;
		}
		
		

		//*** Events Response ***//
		
		private void NotifyWithoutMessage()
		{
			if(Event_NotifyWithoutMessage != null)
			{
				Event_NotifyWithoutMessage();
			}
		}

		private void Event_TeamInvite(STeamInvite _data)
		{
			// Invites are ignored entirely while the invite panel reports that the player cannot
			// be invited.
			if(TeamInvitePanel.CanBeInvited == false)
			{
				return;
			}
			
			if(IsLockAll)
			{
				return;
			}

			string	nameWithColor	= string.Format ("<color=#00ff00>{0}</color>", _data.name);
			string	srcContent		= string.Format(Localization.Get("介面文字/組隊邀請內文"), nameWithColor);
			
			// Region 0 selects one localization key family and any other region selects the other;
			// both have the mode number substituted.
			string	modeName		= Localization.GetFormat(_data.region == 0 ? "練習模式/{0}":"戰鬥模式/{0}", _data.mode);
			
			string	message		= string.Format("{0} <color=#ffff00>{1}</color>", srcContent, modeName);
			Action	callback	= CallbackModel.ConfirmTeamInvite;
			
			// An invite is irreplaceable and has AutoHideTime 0, unlike the queued notifications,
			// which use 5 or 10.
			NotifyData notify = new NotifyData
			{
				Message				= message,
				Type				= NotifyMessageType.TeamInvite,
				Callback			= callback,
				IsIrreplaceable		= true,
				AutoHideTime		= 0
			};
			
			// Assigned directly, so GetNextData never returns it; Event_TeamRefuse and
			// Event_AutoReject later close it by checking this type.
			CurrentData = notify;
			
			if(Event_InviteNotification != null)
			{
				Event_InviteNotification(notify);
			}
		}
		
		private void Event_LobbyInvite(STeamInvite _data)
		{
			// The player's own lobby invite broadcast does not produce a signal.
			if(_data.name == ClientData.Instance.UserName)
			{
				return;
			}
			
			if(IsLockAll)
			{
				return;
			}
			
			NotifyWithoutMessage();
		}
		
		private void Event_MatchingBroadcast(int _mode)
		{
			// A matching broadcast is queued only when nothing is shown and the queue is empty, so
			// it never stacks behind other notifications.
			if(IsLockAll || CurrentData != null || mQueue.Count > 0)
			{
				return;
			}

			string message		= Localization.GetFormat("聊天/配對訊息_{0}", _mode);
			Action callback		= CallbackModel.GetMatchingCallback(_mode);

			NotifyMessageType type = NotifyMessageType.MatchingBroadcast;
			NotifyData notify = new NotifyData
			{
				Message				= message,
				Type				= type,
				Callback			= callback,
				IsIrreplaceable		= false,
				AutoHideTime		= 5
			};
			
			mQueue.Add(notify);
			
			if(Event_NotifyMessage != null)
			{
				Event_NotifyMessage();
			}
		}

		private void Event_MissionBroadcast(MissionType _missionType, string _missionID)
		{
			if(IsLockAll)
			{
				return;
			}
			
			Action callback = CallbackModel.GetMissionPageCallback(_missionType);
			
			// Mission types for which CallbackModel returns no page callback produce no
			// notification.
			if(callback == null)
			{
				return;
			}

			string missionName = Localization.GetFormat("任務名稱/{0}", _missionID);
			// Daily missions use a fixed text; every other type has the mission name inserted into
			// a reward text.
			string message = (_missionType == MissionType.Daily) ? (Localization.Get("系統訊息/解任務提示")) : (string.Format(Localization.Get("系統訊息/任務領獎提示"), missionName));
			
			NotifyData notify = new NotifyData
			{
				Message				= message,
				Type				= NotifyMessageType.MissionBroadcast,
				Callback			= callback,
				IsIrreplaceable		= false,
				AutoHideTime		= 10
			};
			
			mQueue.Add(notify);
			
			if(Event_NotifyMessage != null)
			{
				Event_NotifyMessage();
			}
		}

		private void Event_MissionProgressingBroadcast(string _missionID, int _currentProgress, int _total)
		{
			if(IsLockAll)
			{
				return;
			}
			
			// The tap action is the mode-1 matching callback, the same one the beginner tip uses.
			Action callback = CallbackModel.GetMatchingCallback(1);
			
			if(callback == null)
			{
				return;
			}

			string missionName = Localization.GetFormat("任務名稱/{0}", _missionID);
			// A progress of 0 fills in the mission name only; otherwise the name, the current
			// progress and the total are filled in, for example 2 and 5.
			string message = (_currentProgress == 0) ? (string.Format(Localization.Get("系統訊息/解任務提示1"), missionName)) : (string.Format(Localization.Get("系統訊息/解任務提示2"), missionName, _currentProgress, _total));
			
			NotifyData notify = new NotifyData
			{
				Message				= message,
				Type				= NotifyMessageType.MissionBroadcast,
				Callback			= callback,
				IsIrreplaceable		= false,
				AutoHideTime		= 10
			};
			
			mQueue.Add(notify);
			
			if(Event_NotifyMessage != null)
			{
				Event_NotifyMessage();
			}
		}
		
		private void Event_MissionResetBroadcast(MissionType _missionType, string _missionID, TimeSpan _remainTime)
		{
			if(IsLockAll)
			{
				return;
			}
			
			string missionName = Localization.GetFormat("任務名稱/{0}", _missionID);
			// Builds hh:mm:ss from the Hours, Minutes and Seconds components with one second
			// subtracted; 1h 2m 30s gives "01:02:29". Whole days are not part of the text.
			string time = string.Format("{0:00}:{1:00}:{2:00}", _remainTime.Hours, _remainTime.Minutes, _remainTime.Seconds-1);
			
			string  message = string.Format(Localization.Get("系統訊息/任務領獎提示1"), missionName, time);
			// This callback is not null-checked here; NotifyData.InvokeCallback skips a null
			// callback at tap time.
			Action callback = CallbackModel.GetMissionPageCallback(_missionType);
			
			NotifyData notify = new NotifyData
			{
				Message				= message,
				Type				= NotifyMessageType.MissionBroadcast,
				Callback			= callback,
				IsIrreplaceable		= false,
				AutoHideTime		= 10
			};
			
			mQueue.Add(notify);
			
			if(Event_NotifyMessage != null)
			{
				Event_NotifyMessage();
			}
		}

		private void Event_BeginnerTipBroadcast(int _level)
		{
			if(IsLockAll)
			{
				return;
			}
			
			string  message = string.Format(Localization.Get("新手護送/提示"), _level);
			Action callback = CallbackModel.GetMatchingCallback(1);
			
			NotifyData notify = new NotifyData
			{
				Message				= message,
				Type				= NotifyMessageType.BeginnerTip,
				Callback			= callback,
				IsIrreplaceable		= false,
				AutoHideTime		= 10
			};
			
			mQueue.Add(notify);
			
			if(Event_NotifyMessage != null)
			{
				Event_NotifyMessage();
			}
		}
		
		private void Event_TeamRefuse(bool _result)
		{
			if(IsLockAll || CurrentData == null)
			{
				return;
			}
			
			// Only a shown team invite is closed by a refusal; any other current notification
			// stays.
			if(CurrentData.Type != NotifyMessageType.TeamInvite)
			{
				return;
			}
			
			if(Event_CloseNotification != null)
			{
				Event_CloseNotification();
			}
		}

		private void Event_Talk(string _sender, string _msg)
		{
			// Messages the player sent themselves do not trigger a signal.
			if(IsLockAll || _sender == ClientData.Instance.UserName)
			{
				return;
			}
			
			NotifyWithoutMessage();
		}
		
		private void Event_TeamTalk(string _sender, string _msg)
		{
			if(IsLockAll || _sender == ClientData.Instance.UserName)
			{
				return;
			}
			
			NotifyWithoutMessage();
		}
		
		private void Event_Whisper(string _sender, string _to, string _msg)
		{
			if(IsLockAll || _sender == ClientData.Instance.UserName)
			{
				return;
			}
			
			NotifyWithoutMessage();
		}
		
		private void Event_SystemBroadcast(string _msg)
		{
			if(IsLockAll)
			{
				return;
			}
			
			NotifyWithoutMessage();
		}
		
		private void Event_AutoReject()
		{
			if(IsLockAll || CurrentData == null)
			{
				return;
			}
			
			if(CurrentData.Type != NotifyMessageType.TeamInvite)	// Only Notify TeamInvite
			{
				return;
			}
			
			if(Event_CloseNotification != null)
			{
				Event_CloseNotification();
			}
		}

		private void Event_OnWebViewPage(bool _isOpen)
		{
			// Opening the web view locks messages and closes the current notification; closing it
			// only clears the lock.
			IsLockMessage = _isOpen;
			
			if(_isOpen && Event_CloseNotification != null)
			{
				Event_CloseNotification();
			}
		}
		
		private void Event_OnMissionPage()
		{
			if(IsLockAll || IsLockMessage || CurrentData == null)
			{
				return;
			}
			
			// Entering the mission page closes a mission notification that is being shown, since
			// its callback would lead to the page already open.
			if(CurrentData.Type == NotifyMessageType.MissionBroadcast && Event_CloseNotification != null)
			{
				Event_CloseNotification();
			}
		}
		
		private void Event_HasUnreadMessage()
		{
			// An unread-message signal is sent only when no notification is on screen.
			if(IsLockAll || CurrentData != null)
			{
				return;
			}
			
			NotifyWithoutMessage();
		}
		
		private void Event_TeamCreate(STeamCreate _data)
		{
			// Creating a team locks messages and closes whatever notification is shown;
			// Event_TeamJoin below does the same.
			IsLockMessage = true;
			
			if(Event_CloseNotification != null)
			{
				Event_CloseNotification();
			}
		}
		
		private void Event_TeamJoin(STeamJoin _data)
		{
			IsLockMessage = true;
			
			if(Event_CloseNotification != null)
			{
				Event_CloseNotification();
			}
		}

		private void Event_LeaveTeam()
		{
			IsLockMessage = false;
		}

		private void Event_KickFromTeam()
		{
			IsLockMessage = false;
		}

		private void Event_VIPCardRewardBroadcast()
		{
			if(IsLockAll)
			{
				return;
			}

			string message		= Localization.GetFormat("直購/介面訊息06");
			Action callback		= CallbackModel.ReceivedMailCallBack;

			// Type None is never filtered out by GetNextData, unlike MissionBroadcast.
			NotifyMessageType type = NotifyMessageType.None;
			NotifyData notify = new NotifyData
			{
				Message				= message,
				Type				= type,
				Callback			= callback,
				IsIrreplaceable		= false,
				AutoHideTime		= 10
			};
			
			mQueue.Add(notify);
			
			if(Event_NotifyMessage != null)
			{
				Event_NotifyMessage();
			}
		}
	}
}
