/*
 * Decides whether a one-time lobby tutorial should play for a page. It combines completion flags
 * from the user's guide data with a PlayerPrefs record, and reports completion to the server with
 * a background socket request while also recording it locally.
 */
using UnityEngine;

namespace Ixvirex.Tutorials.Lobby.BeginnerGuide
{
    /// <summary>
    /// 處理大廳的一次性新手教學
    /// </summary>
    public class BeginnerGuideModel
    {
        /// <summary>
        /// 判斷有無顯示
        /// 並在判斷結束後將訊息發送至server
        /// </summary>
        public static bool IsBeginnerGuideTrigger(LobbyPage _page)
        {
            // Outcomes: completed on the server returns false. Not completed with the local check
            // true returns true. Not completed with the local check false marks the page completed
            // now and returns false.
            bool _IsCompleted = IsCompleted(_page);         //教學已經完成  : true
            bool _IsTrigger = !PlayerPrefsManager.IsBeginnerGuideTrigger(_page);        //教學未顯示過 : true

            //網頁未完成     且本地端未設定為已完成
            if (!_IsCompleted && _IsTrigger)
            {
                BeginnerGuideCompleted(_page);
                return false;
            }
            return !_IsCompleted;
        }

        /// <summary>
        /// 設定教學已經開啟過
        /// 並發送訊息至server 
        /// </summary>
        public static void BeginnerGuideCompleted(LobbyPage _page)
        {
            // Doubled braces are literal, so Mission produces set_guide {"step":"mission"}.
            string command = string.Format("set_guide {{\"step\":\"{0}\"}}", GetKey(_page));
            SocketRequestFactory.Create(SocketReqMode.Background, command).Send();
            PlayerPrefsManager.BeginnerGuideCompleted(_page);
        }

        private static bool IsCompleted(LobbyPage _page)
        {      
            UserDataUnit.Guide guide = ClientData.Instance.UserData.guide;
            switch (_page)
            {
                case LobbyPage.Members:
                    return guide.member;
                case LobbyPage.Mission:
                    return guide.mission;
                case LobbyPage.CommunityMain:
                    return guide.community;
                case LobbyPage.Store:
                    return guide.store;
                // Pages without a guide flag count as not completed.
                default:
                    return false;
            }

        }

        private static string GetKey(LobbyPage _page)
        {
            switch (_page)
            {
                case LobbyPage.Members:
                    return "member";
                case LobbyPage.Mission:
                    return "mission";
                case LobbyPage.CommunityMain:
                    return "community";
                case LobbyPage.Store:
                    return "store";
                default:
                    return string.Empty;
            }
        }
    }
}
