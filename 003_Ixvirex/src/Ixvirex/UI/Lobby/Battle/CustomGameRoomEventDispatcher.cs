/*
 * Static relay that lets the map panel's previous and next buttons reach whichever model has
 * subscribed, without either side holding a reference to the other; raising an event that has no
 * subscribers does nothing.
 */
namespace Ixvirex.UI.Lobby.Battle
{
    using System;

    public class CustomGameRoomEventDispatcher
    {
        public static event Action Event_PreviousMap;
        public static event Action Event_NextMap;

        /// <summary>
        /// Drops every subscriber at once, including any that never unsubscribed themselves.
        /// </summary>
        public static void RemoveAllListeners()
        {
            Event_PreviousMap   = null;
            Event_NextMap       = null;
        }

        public static void PreviousMap()
        {
            if (Event_PreviousMap != null)
            {
                Event_PreviousMap();
            }
        }

        public static void NextMap()
        {
            if (Event_NextMap != null)
            {
                Event_NextMap();
            }
        }
    }
}
