/*
 * Acts as a static event hub for the lobby UI. Any code can subscribe to the public static events,
 * and other code raises them through the matching static methods, so senders and receivers never
 * reference each other. Each raise method checks its event for null before invoking it, so raising
 * an event with no subscribers does nothing instead of throwing. Because the events are static, a
 * subscription lasts until its owner unsubscribes or RemoveAllListener runs, even if the
 * subscribing object has gone away.
 */
using System;

namespace Ixvirex
{
    public class LobbyEventDispatcher
    {
		/// <summary>
		/// Each event starts as null, meaning no subscribers, and is raised only through its
		/// wrapper method below. A wrapper's name can differ from its event's:
		/// Event_MissionBroadcast is raised by OnMissionBroadcast.
		/// </summary>
		public static event Action<LobbyPage> Event_OnSwitchPage = null;
		public static event Action<bool> Event_OnWebViewPage = null;
		public static event Action Event_OnCreateRoom = null;
		public static event Action<LobbyPage, bool> Event_SetPageNotice = null;
		public static event Action<bool> Event_SetHelpButton = null;
		public static event Action Event_OnLeaderboardRulesDetail = null;
		public static event Action Event_OnMissionPage = null;
		public static event Action<MissionType, string> Event_MissionBroadcast = null;
		public static event Action<string, int, int> Event_MissionProgressingBroadcast = null;
		public static event Action<MissionType, string, TimeSpan> Event_MissionResetBroadcast = null;
		public static event Action<int> Event_BeginnerTipBroadcast = null;
		public static event Action Event_CloseChatRoom = null;
		public static event Action Event_ConsumeFreeChest = null;
		public static event Action Event_CloseLevelSweep = null;

		/// <summary>
		/// Drops every subscriber of all fourteen events at once. Assigning null works here only
		/// because the events are declared in this class. Any object that still expects callbacks
		/// must subscribe again afterwards.
		/// </summary>
		public static void RemoveAllListener()
		{
			Event_OnSwitchPage = null;
			Event_OnWebViewPage = null;
			Event_OnCreateRoom = null;
			Event_SetPageNotice = null;
			Event_SetHelpButton = null;
			Event_OnLeaderboardRulesDetail = null;
			Event_OnMissionPage = null;
			Event_MissionBroadcast = null;
			Event_MissionProgressingBroadcast = null;
			Event_MissionResetBroadcast = null;
			Event_BeginnerTipBroadcast = null;
			Event_CloseChatRoom = null;
			Event_ConsumeFreeChest = null;
			Event_CloseLevelSweep = null;
		}

		public static void OnSwitchPage(LobbyPage _page)
        {
			if (Event_OnSwitchPage != null)
			{
				Event_OnSwitchPage.Invoke(_page);
			}
		}

		public static void OnWebViewPage(bool _isOpen)
		{
			if (Event_OnWebViewPage != null)
			{
				Event_OnWebViewPage.Invoke(_isOpen);
			}
		}

		public static void OnCreateRoom()
		{
			if (Event_OnCreateRoom != null)
			{
				Event_OnCreateRoom.Invoke();
			}
		}

		public static void SetPageNotice(LobbyPage _page, bool _value)
		{
			if (Event_SetPageNotice != null)
			{
				Event_SetPageNotice.Invoke(_page, _value);
			}
		}

		public static void SetHelpButton(bool _isOn)
		{
			if (Event_SetHelpButton != null)
			{
				Event_SetHelpButton.Invoke(_isOn);
			}
		}

		public static void OnLeaderboardRulesDetail()
		{
			if (Event_OnLeaderboardRulesDetail != null)
			{
				Event_OnLeaderboardRulesDetail.Invoke();
			}
		}

		public static void OnMissionPage()
		{
			if (Event_OnMissionPage != null)
			{
				Event_OnMissionPage.Invoke();
			}
		}

        public static void OnMissionBroadcast(MissionType _type, string _missionID)
        {
			if (Event_MissionBroadcast != null)
			{
				Event_MissionBroadcast.Invoke(_type, _missionID);
			}
		}

		/// <summary>
		/// Forwards the raw progress and total unchanged; no ratio or range check is done here.
		/// </summary>
		public static void OnMissionProgressingBroadcast(string _missionID, int _currentProgress, int _total)
		{
			if (Event_MissionProgressingBroadcast != null)
			{
				Event_MissionProgressingBroadcast.Invoke(_missionID, _currentProgress, _total);
			}
		}

		/// <summary>
		/// Passes the remaining time through as given, with no clamping of zero or negative spans.
		/// </summary>
		public static void OnMissionResetBroadcast(MissionType _missionType, string _missionID, TimeSpan _remainTime)
		{
			if (Event_MissionResetBroadcast != null)
			{
				Event_MissionResetBroadcast.Invoke(_missionType, _missionID, _remainTime);
			}
		}

		public static void OnBeginnerTipBroadcast(int _level)
		{
			if (Event_BeginnerTipBroadcast != null)
			{
				Event_BeginnerTipBroadcast.Invoke(_level);
			}
		}

		public static void ConsumeFreeChest()
		{
			if (Event_ConsumeFreeChest != null)
			{
				Event_ConsumeFreeChest.Invoke();
			}
		}

		public static void CloseChatRoom()
		{
			if (Event_CloseChatRoom != null)
			{
				Event_CloseChatRoom.Invoke();
			}
		}

		public static void CloseLevelSweep()
		{
			if (Event_CloseLevelSweep != null)
			{
				Event_CloseLevelSweep.Invoke();
			}
		}
	}
}
