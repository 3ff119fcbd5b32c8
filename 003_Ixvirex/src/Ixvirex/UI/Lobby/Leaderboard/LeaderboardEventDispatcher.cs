/*
 * Static relay for leaderboard UI events. Callers use the static trigger methods, and each one
 * raises its matching event only when a handler is attached, so a trigger with no subscribers does
 * nothing. The events are static, so their handlers stay attached after the subscribing scene
 * objects are gone unless they are removed.
 */
using System;

namespace Ixvirex.UI.Lobby.Leaderboard
{
    public class LeaderboardEventDispatcher
    {
        public static event Action<string> Event_OnItemIconLoaded;
        public static event Action Event_ShowMyInfo;
        public static event Action Event_OnPreviousRankGroupPage;
        public static event Action Event_OnNextRankGroupPage;

        /// <summary>
        /// Drops every handler of all four events at once by assigning null. A field-like event can
        /// be assigned this way only from inside its declaring class.
        /// </summary>
        public static void RemoveAllListeners()
        {
            Event_OnItemIconLoaded = null;
            Event_ShowMyInfo = null;
            Event_OnPreviousRankGroupPage = null;
            Event_OnNextRankGroupPage = null;
        }

        public static void OnItemIconLoaded(string _itemID)
        {
            if (null != Event_OnItemIconLoaded)
            {
                Event_OnItemIconLoaded(_itemID);
            }
        }

        public static void ShowMyInfo()
        {
            if(null != Event_ShowMyInfo)
            {
                Event_ShowMyInfo();
            }
        }        

        public static void OnPreviousRankGroupPage()
        {
            if(null != Event_OnPreviousRankGroupPage)
            {
                Event_OnPreviousRankGroupPage();
            }
        }

        public static void OnNextRankGroupPage()
        {
            if(null != Event_OnNextRankGroupPage)
            {
                Event_OnNextRankGroupPage();
            }
        }
    }
}
