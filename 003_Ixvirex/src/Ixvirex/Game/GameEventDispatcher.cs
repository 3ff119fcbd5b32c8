/*
 * Static event hub for settings and state changes: aim assist, voice chat, sensitivity, waiting
 * for rebirth, audio recording and location. Each has a static event and a raise method that calls
 * it only when someone is subscribed. Because the events are static, subscribers stay attached
 * until they unsubscribe or RemoveAllListener runs.
 */
using UnityEngine;
using Ixvirex.Networking;

namespace Ixvirex.Game
{
	public class GameEventDispatcher
	{
		// 移除所有的 Event 監聽
		public static void RemoveAllListener()
		{
			// Assigning null inside the declaring class drops every subscriber at once, so
			// listeners must subscribe again afterwards. Any new event added below needs its own
			// line here or it will survive this reset.
			Event_OnAimAssistChanged = null;
			Event_OnVoiceChatChanged = null;
			Event_OnSensitivityChanged = null;
			Event_OnWaitingForReborn = null;
			Event_OnRecordAudioChanged = null;
			Event_OnLocationChanged = null;
		}
		
		// 控制介面: 設定: 自動瞄準開關
		public static event System.Action<bool> Event_OnAimAssistChanged;	// arg1: bool _isActive
		public static void OnAimAssistChange(bool _isActive)
		{
			// Raising an event with no subscribers would throw a NullReferenceException, so each
			// raise method checks for null first.
			if (Event_OnAimAssistChanged != null)
			{
				Event_OnAimAssistChanged(_isActive);
			}
		}
		
		// 控制介面: 設定: 語音聊天開關
		public static event System.Action<bool> Event_OnVoiceChatChanged;	// arg1: bool _isActive
		public static void OnVoiceChatChange(bool _isActive)
		{
			if (Event_OnVoiceChatChanged != null)
			{
				Event_OnVoiceChatChanged(_isActive);
			}
		}
		
		// 控制介面: 設定: 靈敏度
		public static event System.Action Event_OnSensitivityChanged;	// noArg
		public static void OnSensitivityChange()
		{
			if (Event_OnSensitivityChanged != null)
			{
				Event_OnSensitivityChanged();
			}
		}
		
		// 攝影機渲染不啟動重生
		public static event System.Action Event_OnWaitingForReborn;
		public static void OnWaitingForReborn()
		{
			if (Event_OnWaitingForReborn != null)
			{
				Event_OnWaitingForReborn();
			}
		}
		// 錄音開關
		public static event System.Action<bool> Event_OnRecordAudioChanged;	// arg1: bool _isActive
		public static void OnRecordAudioChanged(bool _isActive)
		{
			if (Event_OnRecordAudioChanged != null)
			{
				Event_OnRecordAudioChanged(_isActive);
			}
		}
	
		// 定位
		public static event System.Action<bool> Event_OnLocationChanged;
		public static void OnLocationChanged(bool _isActive)
		{
			if (Event_OnLocationChanged != null)
			{
				Event_OnLocationChanged(_isActive);
			}
		}
	}
}
