using System;

namespace Ixvirex
{
    /// <summary>App-wide events from the system (as LobbyEventDispatcher does for the lobby).</summary>
    public static class SystemEventDispatcher
    {
        /// <summary>The app came back to the foreground.</summary>
        public static event Action Event_AppForeground;

        public static void AppForeground()
        {
            if (Event_AppForeground != null)
            {
                Event_AppForeground();
            }
        }
    }
}
