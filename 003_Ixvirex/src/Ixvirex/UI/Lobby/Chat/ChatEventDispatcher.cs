/*
 * Static event hub for the lobby chat. Each static method raises its matching static event and
 * does nothing when no one is subscribed. Senders such as ChannelSwitch and ChatCellView call the
 * methods, and listeners attach to the events. Because the events are static, handlers stay
 * registered until the subscriber removes them.
 */
using System;
using UnityEngine;

namespace Ixvirex.UI.Lobby.Chat
{
    public class ChatEventDispatcher
    {
        public static event Action<MessageType> Event_SwitchChannel;
        
        public static event Action<string> Event_SetWhisper;
        
        /// <summary>
        /// Carries the player name and the RectTransform to position the menu against; ChatCellView
        /// passes its anchor point here.
        /// </summary>
        public static event Action<string, RectTransform> Event_SetUserMenu;
        
        public static event Action Event_StartClosingWindow;
        
        public static event Action Event_WindowClosed;
        
        public static event Action Event_MessageListDragged;
        
        public static event Action Event_HasUnreadMessage;

        public static void SwitchChannel(MessageType _channel)
        {
            Event_SwitchChannel?.Invoke(_channel);
        }
        
        public static void SetWhisper(string _playerName)
        {
            Event_SetWhisper?.Invoke(_playerName);
        }
        
        public static void SetUserMenu(string _playerName, RectTransform _rectTrans)
        {
            Event_SetUserMenu?.Invoke(_playerName, _rectTrans);
        }

        public static void StartClosingWindow()
        {
            Event_StartClosingWindow?.Invoke();
        }
        
        public static void WindowClosed()
        {
            Event_WindowClosed?.Invoke();
        }
        
        public static void MessageListDragged()
        {
            Event_MessageListDragged?.Invoke();
        }
        
        public static void HasUnreadMessage()
        {
            Event_HasUnreadMessage?.Invoke();
        }
    }
}
