/*
 * Static front end for Google Analytics. Init creates one persistent GoogleAnalyticsV4 component,
 * and every logging method returns silently until that component exists. The nested structs hold
 * the category, action and screen name strings that callers pass in. Some calls leave state for
 * later ones: LogScreen with a game type marks that a game scene was entered, and LogLobby reads
 * and resets that mark to pick its screen name. A GameMode event labelled Click stores the mode
 * that LogMatchStart later reports. The Thread variants hand the same calls to UnityThreadHelper's
 * dispatcher, keyed by their arguments.
 */
using System.Text.RegularExpressions;
using UnityThreading;
using UnityEngine;
namespace Ixvirex
{
    public class GoogleAnalyticsHelper
    {
        /// <summary>
        /// LogScreen treats only these three values as game types; any other _fromGameType leaves
        /// the stored game type and mark alone.
        /// </summary>
        public const string GAME_TYPE_SINGLE = "Game_Single";
        public const string GAME_TYPE_MULTI = "Game_Multi";
        public const string GAME_TYPE_NEWBIE = "Game_Newbie";
        /// <summary>
        /// Serves only as a holder for constant names, which C# reads through the type without an
        /// instance.
        /// </summary>
        public struct EventName
        {
            /// <summary>
            /// When LogEvent receives this category with the label Click, it stores the action as
            /// the last chosen mode for LogMatchStart.
            /// </summary>
            public const string GameMode = "模式選擇事件";
            /// <summary>快速開戰</summary>
            public const string GameModeQuickStart = "快速開戰";
            /// <summary>多人連線</summary>
            public const string GameModeMultiplayer = "多人連線";
            /// <summary>練習模式</summary>
            public const string GameModeTraining = "練習模式";
            /// <summary>單人闖關</summary>
            public const string GameModeSingleplayer = "單人闖關";
            public const string Mission = "任務選擇事件";
            /// <summary>日常任務</summary>
            public const string MissionDaily = "日常任務";
            /// <summary>成就</summary>
            public const string MissionArchiment = "成就";
            /// <summary>特殊任務</summary>
            public const string MissionSpecial = "特殊任務";
            /// <summary>簽到領寶箱</summary>
            public const string MissionAttendance = "簽到";
            public const string PurchaseDiamond = "購買鑽石";
            /// <summary>以用戶付費結構分析付費過程</summary>
            public const string PurchaseStart = "購買開始";
            /// <summary>以用戶付費結構分析付費成功</summary>
            public const string PurchaseSuccess = "購買成功";
            /// <summary>以用戶付費結構分析付費失敗</summary>
            public const string PurchaseFail = "購買失敗";
            public const string ErrorMessage = "錯誤訊息";
            /// <summary>
            /// LogDiamond sends UserDataUpdate as the category and UserDiamondUpdate as the action.
            /// </summary>
            public const string UserDataUpdate = "使用者資料變動";
            public const string UserDiamondUpdate = "鑽石數量變動";
            /// <summary>免費寶箱</summary>
            public const string UserReceiveFreeChest = "領取免費寶箱";
            /// <summary>擊殺方式(武器/SKILL)時間/殺人者LEVEL/被殺Level</summary>
            public const string UserKill = "擊殺";
            /// <summary>殺人方式(武器/SKILL),時間,殺人者LEVEL,被殺Level</summary>
            public const string UserDie = "死亡";
            public const string MembersPurchase = "成員購物功能";
            /// <summary>當前造型是否有在隊伍內使用 會送參數，是 or 否</summary>
            public const string MembersInTeam = "正在隊伍中";
            /// <summary>當前造型是否有在隊伍內使用 會送參數，是 or 否</summary>
            public const string MembersNotInTeam = "不在隊伍中";
            /// <summary>點擊直接購買按鈕</summary>
            public const string MembersSkinDirectBuy = "造型直購";
            /// <summary>點擊抽取寶箱按鈕</summary>
            public const string MembersSkinChest = "造型寶箱";
            /// <summary>點擊直接購買按鈕</summary>
            public const string MembersWeaponDirectBuy = "武器直購";
            /// <summary>點擊抽取寶箱按鈕</summary>
            public const string MembersWeaponChest = "武器寶箱";
            public const string MembersWeaponUpgradeDirectBuy = "武器升級直購";
            public const string MembersWeaponUpgradeChest = "武器升級寶箱";
            /// <summary>連線至登入流程 單一流程數/結果(成功/失敗)/進入關時間</summary>
            public const string LoginProgress = "登入流程";
            public const string LoginStartLoading = "StartLoading";
            /// <summary>Param.cs</summary>
            public const string LoginParam = "Param";
            /// <summary>AssetMapping.json</summary>
            public const string LoginAssetMapping = "AssetMapping";
            public const string LoginLocalization = "Localization";
            public const string LoginPreloading = "Preloading";
            public const string LoginDatatable = "Datatable";
            public const string LoginConnectInfo = "ConnectInfo";
            public const string LoginResult = "Result";
            /// <summary>依問題原因分類後 前後兩個問題原因做交界 依數量以多到少排出</summary>
            public const string Tracing = "問題追蹤";
            public const string Connecting = "連線";
            /// <summary>客戶端主動請求IP以及PORT連接上FRONT SERVER</summary>
            public const string ConnectingStartConnect = "開始連線";
            /// <summary>連線完成</summary>
            public const string ConnectingConnected = "連線完成";
            /// <summary>客戶端收到front server斷線事件</summary>
            public const string ConnectingDisconnect = "斷線";
            /// <summary>開始重新連線客戶端操作</summary>
            public const string ConnectingStartReconnect = "開始重新連線";
            /// <summary>重新連線完成</summary>
            public const string ConnectingReconnected = "重新連線完成";
            public const string ConnectiogAfterDisconnect = "斷線後再次連線";
            /// <summary>決定配桌至配桌完成所花費時間</summary>
            public const string WaitingMatch = "等待配桌";
            public const string NewUser_FirstSinglePlayGame = "[新手]單人遊戲場景";
            public const string MarketCategory = "下載來源事件";
            /// <summary>
            /// Format strings used by TrackAppsFlyer. MarketAction takes the media source, and
            /// MarketLabel takes the source and then the campaign.
            /// </summary>
            public const string MarketAction = "來自{0}的下載";
            public const string MarketLabel = "{0}/{1}";
        }

        /// <summary>
        /// Screen names for LogScreen and for the AppViewHitBuilder hits. The numbered _1st to _5th
        /// variants sit beside each multiplayer base name.
        /// </summary>
        public struct ScreenName
        {
            /// <summary>launcher畫面  無送參數</summary>
            public const string Launcher = "LAUNCHER 畫面";
            /// <summary>loading畫面  無送參數</summary>
            public const string Loading = "LOAD 畫面";
            /// <summary>login畫面  無送參數</summary>
            public const string LoginStart = "開始登入";
            /// <summary>取得使用者  id後請求issuemission 成功後登入大廳 送參數  使用者ID (XXXXXXX/UUID)</summary>
            public const string LoginComplete = "登入完成";
            /// <summary>登入成功進入大廳廣播 無送參數</summary>
            public const string LoginToLobby = "登入至大廳";
            /// <summary>進入單人遊戲場景廣播  無送參數</summary>
            public const string SinglePlayGame = "單人遊戲場景";
            /// <summary>選擇多人遊戲進入配桌畫面 無送參數</summary>
            public const string MultPlayGameMatch = "多人配桌成功";
            /// <summary>
            /// Numbered variants of the match screen name, with one suffix digit for each slot from
            /// 1 to 5.
            /// </summary>
            public const string MultPlayGameMatch_1st = "多人配桌成功1";
            public const string MultPlayGameMatch_2nd = "多人配桌成功2";
            public const string MultPlayGameMatch_3rd = "多人配桌成功3";
            public const string MultPlayGameMatch_4th = "多人配桌成功4";
            public const string MultPlayGameMatch_5th = "多人配桌成功5";
            /// <summary>遊戲開始時廣播 無送參數</summary>
            public const string MultiPlayGameBegin = "多人遊戲場景";
            public const string MultiPlayGameBegin_1st = "多人遊戲場景1";
            public const string MultiPlayGameBegin_2nd = "多人遊戲場景2";
            public const string MultiPlayGameBegin_3rd = "多人遊戲場景3";
            public const string MultiPlayGameBegin_4th = "多人遊戲場景4";
            public const string MultiPlayGameBegin_5th = "多人遊戲場景5";
            /// <summary>進入任務畫面無送參數</summary>
            public const string Mission = "任務畫面";
            /// <summary>進入配桌畫面無送參數</summary>
            public const string Match = "配桌畫面";
            /// <summary>進入Mall無送參數</summary>
            public const string InAppPurchase = "儲值畫面";
            /// <summary>遊戲結束結算時廣播無送參數</summary>
            public const string MultiGameResult = "多人遊戲結算";
            public const string MultiGameResult_1st = "多人遊戲結算1";
            public const string MultiGameResult_2nd = "多人遊戲結算2";
            public const string MultiGameResult_3rd = "多人遊戲結算3";
            public const string MultiGameResult_4th = "多人遊戲結算4";
            public const string MultiGameResult_5th = "多人遊戲結算5";
            /// <summary>進入大廳廣播，包括遊戲結算時，單人遊戲進入大廳</summary>
            public const string SingleGameToLobby = "單人遊戲返回大廳";
            /// <summary>進入大廳廣播，包括遊戲結算時，多人遊戲進入大廳</summary>
            public const string MultiGameToLobby = "多人遊戲返回大廳";
            /// <summary>登入完成後，使用者為第一次登入進入取名畫面廣播</summary>
            public const string RegisterNameInLobby = "大廳取名畫面";
            public const string RegisterNameInLobbyComplete = "大廳取名完成";
            public const string NewUser_LoginComplete = "[新手]登入完成";
            public const string NewUser_LoginToLobby = "[新手]登入至大廳";
            public const string NewUser_Match = "[新手]配桌畫面";
            public const string NewUser_Game = "[新手]遊戲場景";
            public const string NewUser_Move = "[新手]移動教學";
            public const string NewUser_Crouch = "[新手]蹲下教學";
            public const string NewUser_Shoot = "[新手]射擊教學";
            public const string NewUser_Cross = "[新手]跨過掩體教學";
            public const string NewUser_FreeShoot = "[新手]自由射擊";
            public const string NewUser_AgainstWall = "[新手]靠牆教學";
            public const string NewUser_SkillRadar = "[新手]偵查之眼";
            public const string NewUser_SkillGroundHit = "[新手]打地板";
            public const string NewUser_SkillGrenade = "[新手]劇毒風暴";
            public const string NewUser_RegisterNameInGame = "[新手]遊戲內取名畫面";
            public const string NewUser_RegisterNameInGameComplete = "[新手]遊戲內取名完成";
            public const string NewUser_GameToLobby = "[新手]遊戲結束返回大廳";
            public const string NewUser_FirstSinglePlayMatch = "[新手]單人關卡配桌";
            public const string NewUser_FirstSinglePlayGame = "[新手]單人遊戲場景";
            public const string NewUser_FirstSinglePlayResult = "[新手]單人關卡結算";
            public const string NewUser_FirstSingleComplete = "[新手]單人關卡完成";
            /// <summary>
            /// A pseudo-screen that LogBirthYear uses only to carry custom dimension 1.
            /// </summary>
            public const string Custom = "客製化參數";
        }

        /// <summary>
        /// Categories passed to LogTiming.
        /// </summary>
        public struct TimingName
        {
            public const string FramePerSecond = "FPS";
            public const string Ping = "Ping";
        }


        /// <summary>
        /// The single tracker instance. It stays null until Init, and AllowRecord is false while it
        /// is null.
        /// </summary>
        static GoogleAnalyticsV4 m_GoogleAnalytics;

        //for test.
        static bool LogGA = false;
        /// <summary>
        /// Set by LogScreen when a game type is given. LogLobby reads and clears it to tell a
        /// return from a game apart from a return after login.
        /// </summary>
        static bool mEnteredGameScene;

        /// <summary>
        /// Holds the action of the last GameMode event labelled Click, and stays empty until one is
        /// logged.
        /// </summary>
        static string mLastChooseGameMode = string.Empty;
        /// <summary>
        /// Holds one of the GAME_TYPE values from the last game scene, or is empty. LogLobby resets
        /// it on every call.
        /// </summary>
        static string mLastGameType = string.Empty;
        /// <summary>
        /// Written from outside this class and sent as custom dimension 7 by LogLoginCompleted.
        /// </summary>
        public static string mConnectedServerAddress;

        /// <summary>
        /// Later calls return early while the tracker exists, so only one session is started for
        /// it.
        /// </summary>
        public static void Init()
        {
            if (m_GoogleAnalytics != null)
            {
                return;
            }

            mEnteredGameScene = false;
            m_GoogleAnalytics = new GameObject("GoogleAnalytics(DontDestroyOnLoad)").AddComponent<GoogleAnalyticsV4>();
            // Keeps the tracker alive across scene loads, so the session is not restarted for each
            // scene.
            GameObject.DontDestroyOnLoad(m_GoogleAnalytics.gameObject);
            m_GoogleAnalytics.StartSession();
        }

        /// <summary>
        /// Only checks whether Init has created the tracker.
        /// </summary>
        static bool AllowRecord
        {
            get
            {
                if (m_GoogleAnalytics == null)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>場景</summary>
        /// <param name="_name">請由ScreenName宣告當作名稱</param>
        /// <param name="_fromGameType">請用GAME_TYPE</param>
        public static void LogScreen(string _name, string _fromGameType = "")
        {
            // A null or empty name is dropped before the game-scene state is touched.
            if (!AllowRecord || string.IsNullOrEmpty(_name)) return;

            // Only a recognised game type sets the mark. The default empty string leaves the
            // previous mark in place.
            if (_fromGameType == GAME_TYPE_SINGLE || _fromGameType == GAME_TYPE_MULTI || _fromGameType == GAME_TYPE_NEWBIE)
            {
                mLastGameType = _fromGameType;
                mEnteredGameScene = true;
            }

            m_GoogleAnalytics.LogScreen(_name);
            if (LogGA)
            {
                DebugHelper.Log("LogScreen : " + _name);
            }
        }

        public static void LogScreenThread(string _name, string _fromGameType = "")
        {
            // Builds a key such as ga.Name.Game_Multi from the arguments. AllowRecord is checked
            // when the dispatched LogScreen runs, not here.
            string key = string.Format("ga.{0}.{1}", _name, _fromGameType);
            UnityThreadHelper.Dispatcher.Dispatch(() =>
            {
                LogScreen(_name, _fromGameType);
            }, key);
        }

        /// <summary>事件</summary>
        /// <param name="_category">請由EventName宣告當作category</param>
        /// <param name="_action">可用EventName當作action但動態action不在此限</param>
        /// <param name="_label">當category為模式選擇事件時，action為gamemode，label只能為start</param>
        public static void LogEvent(string _category, string _action, string _label = null)
        {
            if (!AllowRecord)
            {
                return;
            }

            // The label must be exactly Click. Other labels, such as the MatchStart sent by
            // LogMatchStart, are still sent but do not change the stored mode.
            if (_category == EventName.GameMode && _label == "Click")
            {
                mLastChooseGameMode = _action;
            }

            // The whole hit is built in one chain, and a null label is passed to SetEventLabel
            // unchanged.
            m_GoogleAnalytics.LogEvent(new EventHitBuilder()
                .SetEventCategory(_category)
                .SetEventAction(_action)
                .SetEventLabel(_label)
            );

            if (LogGA)
            {
                DebugHelper.Log("LogEvent : " + _category + " , " + _action + " , " + _label);
            }
        }

        /// <summary>
        /// Overload that adds a numeric value. Unlike the other overload, it sets the label only
        /// when the label is non-empty, and it never updates the stored game mode.
        /// </summary>
        public static void LogEvent(string _category, string _action, long value, string _label = null)
        {
            if (!AllowRecord)
            {
                return;
            }

            EventHitBuilder builder = new EventHitBuilder();
            builder.SetEventCategory(_category);
            builder.SetEventAction(_action);
            builder.SetEventValue(value);
            if (!string.IsNullOrEmpty(_label)) builder.SetEventLabel(_label);
            m_GoogleAnalytics.LogEvent(builder);
            if (LogGA)
            {
                DebugHelper.Log("LogEvent : " + _category + " , " + _action + " , " + _label);
            }
        }

        public static void LogEventThread(string _category, string _action, string _label = null)
        {
            if (!AllowRecord)
            {
                return;
            }

            // AllowRecord is checked both before dispatching and again when LogEvent runs. The key
            // has the form ga.category.action.label.
            string key = string.Format("ga.{0}.{1}.{2}", _category, _action, _label);
            UnityThreadHelper.Dispatcher.Dispatch(() =>
            {
                LogEvent(_category, _action, _label);
            }, key);
        }

        /// <summary>時間</summary>
        /// <param name="_category">請由TimingName宣告當作名稱</param>
        public static void LogTiming(string _category, float _second, string _name = null, string _label = null)
        {
            if (!AllowRecord)
            {
                return;
            }

            // Seconds are converted to whole milliseconds by truncation, so 1.2345 seconds is sent
            // as 1234.
            m_GoogleAnalytics.LogTiming(new TimingHitBuilder()
                .SetTimingCategory(_category)
                .SetTimingName(_name)
                .SetTimingLabel(_label)
                .SetTimingInterval((long)(_second * 1000)));
            if (LogGA)
            {
                DebugHelper.Log("LogTiming : " + _category + " , " + _name + " , " + _label + " , " + _second);
            }
        }

        /// <summary>時間</summary>
        /// <param name="_category">請由TimingName宣告當作名稱</param>
        public static void LogTiming(string _category, long _second, string _name = null, string _label = null)
        {
            if (!AllowRecord)
            {
                return;
            }

            // This overload sends _second unchanged as the interval, with no conversion to
            // milliseconds.
            m_GoogleAnalytics.LogTiming(new TimingHitBuilder()
                .SetTimingCategory(_category)
                .SetTimingName(_name)
                .SetTimingLabel(_label)
                .SetTimingInterval(_second));
            if (LogGA)
            {
                DebugHelper.Log("LogTiming : " + _category + " , " + _name + " , " + _label + " , " + _second);
            }
        }

        /// <summary>交易</summary>
        public static void LogTransaction(string _transID, string _affiliation, double _revenue, double _tax, double _shipping, string _currencyCode = null)
        {
            if (!AllowRecord)
            {
                return;
            }

            // Forwards the given totals as one transaction hit. A null currency code is passed to
            // the builder unchanged.
            m_GoogleAnalytics.LogTransaction(new TransactionHitBuilder()
                .SetTransactionID(_transID)
                .SetAffiliation(_affiliation)
                .SetRevenue(_revenue)
                .SetTax(_tax)
                .SetShipping(_shipping)
                .SetCurrencyCode(_currencyCode));
            if (LogGA)
            {
                DebugHelper.LogFormat("LogTransaction: {0}, {1}, {2}, {3}, {4}, {5}", _transID, _affiliation, _revenue, _tax, _shipping, _currencyCode);
            }
        }

        /// <summary>
        /// Picks the lobby screen from the tutorial flag and the game-scene mark. With the tutorial
        /// completed, a single or multi last type gives the matching return screen, and no game
        /// scene gives LoginToLobby. With the tutorial not completed, the newbie game or newbie
        /// login variant is chosen. If the tutorial is completed but the last type was the newbie
        /// one, the name stays empty.
        /// </summary>
        public static void LogLobby(bool _isTutorialCompleted, int _userLevel)
        {
            if (!AllowRecord)
            {
                return;
            }

            string screenName = string.Empty;

            if (_isTutorialCompleted)
            {
                if (mEnteredGameScene)
                {
                    if (mLastGameType == GAME_TYPE_SINGLE)
                    {
                        screenName = ScreenName.SingleGameToLobby;
                    }
                    else if (mLastGameType == GAME_TYPE_MULTI)
                    {
                        screenName = ScreenName.MultiGameToLobby;
                    }
                }
                else
                {
                    screenName = ScreenName.LoginToLobby;
                }
            }
            else
            {
                if (mEnteredGameScene)
                {
                    screenName = ScreenName.NewUser_GameToLobby;
                }
                else
                {
                    screenName = ScreenName.NewUser_LoginToLobby;
                }
            }

            // Reset after every lobby log, so the next lobby visit counts as a return from a game
            // only if LogScreen marks a game again.
            mEnteredGameScene = false;
            mLastGameType = string.Empty;

            // The user level is sent as text in custom dimension 6.
            m_GoogleAnalytics.LogScreen(new AppViewHitBuilder()
                .SetScreenName(screenName)
                .SetCustomDimension(6, _userLevel.ToString()));

            if (LogGA)
            {
                DebugHelper.LogFormat("LogLobby sreenName: {0}, _userLevel: {1}", screenName, _userLevel);
            }
        }

        public static void LogLauncher()
        {
            if (!AllowRecord)
            {
                return;
            }

            // The launcher hit carries Platform.getUUID in dimension 2, the processor type in
            // dimension 4 and the system memory size in dimension 5.
            m_GoogleAnalytics.LogScreen(new AppViewHitBuilder()
                .SetScreenName(ScreenName.Launcher)
                .SetCustomDimension(2, Platform.getUUID())
                .SetCustomDimension(4, SystemInfo.processorType)
                .SetCustomDimension(5, SystemInfo.systemMemorySize.ToString()));

            if (LogGA)
            {
                DebugHelper.LogFormat("LogLauncher getUUID: {0}, processorType: {1}, systemMemorySize: {2}", Platform.getUUID(), SystemInfo.processorType, SystemInfo.systemMemorySize);
            }
        }

        public static void LogLoginCompleted(bool _isTutorialCompleted, string _userID)
        {
            if (!AllowRecord)
            {
                return;
            }

            string screenName = string.Empty;

            // The tutorial flag chooses between the regular and newbie login screen. The user id
            // goes in dimension 3 and the stored server address in dimension 7.
            if (_isTutorialCompleted)
            {
                screenName = ScreenName.LoginComplete;
            }
            else
            {
                screenName = ScreenName.NewUser_LoginComplete;
            }

            m_GoogleAnalytics.LogScreen(new AppViewHitBuilder()
                .SetScreenName(screenName)
                .SetCustomDimension(3, _userID)
                .SetCustomDimension(7, mConnectedServerAddress));

            if (LogGA)
            {
                DebugHelper.LogFormat("LogLoginCompleted sreenName: {0}, _userID: {1}, mConnectedServerAddress: {2}", screenName, _userID, mConnectedServerAddress);
            }
        }

        public static void LogMatchStart()
        {
            // Uses the mode recorded from the last Click event as the action, so the action is
            // empty if no mode was clicked.
            LogEvent(GoogleAnalyticsHelper.EventName.GameMode, mLastChooseGameMode, "MatchStart");
        }

        /// <summary>
        /// Sends the year text as given in custom dimension 1.
        /// </summary>
        public static void LogBirthYear(string _year)
        {
            if (!AllowRecord)
            {
                return;
            }

            //發送到客製化參數
            m_GoogleAnalytics.LogScreen(new AppViewHitBuilder()
                .SetScreenName(GoogleAnalyticsHelper.ScreenName.Custom)
                .SetCustomDimension(1, _year));

            if (LogGA)
            {
                DebugHelper.Log("LogBirthYear : " + _year);
            }
        }

        public static void LogDiamond(int _value)
        {
            if (!AllowRecord)
            {
                return;
            }

            // The last sent count is kept in PlayerPrefs under UserDiamondCount, so an unchanged
            // count is not sent again, even across launches. Because the stored default is 0, a
            // first count of 0 is skipped.
            int playerPrefsValue = PlayerPrefs.GetInt("UserDiamondCount", 0);
            if (playerPrefsValue != _value)
            {
                PlayerPrefs.SetInt("UserDiamondCount", _value);
                m_GoogleAnalytics.LogEvent(new EventHitBuilder()
                    .SetEventCategory(GoogleAnalyticsHelper.EventName.UserDataUpdate)
                    .SetEventAction(GoogleAnalyticsHelper.EventName.UserDiamondUpdate)
                    .SetEventLabel(null)
                    .SetCustomDimension(10, _value.ToString()));

                if (LogGA)
                {
                    DebugHelper.Log("LogDiamond : " + _value);
                }
            }
        }

        public static void LogElo(float _elo)
        {
            if (!AllowRecord || _elo < 0f)
            {
                return;
            }

            // Puts the rating into a bucket 10 wide. For example, 1234.5 gives 123 whole tens, so
            // section1 is 1230 and the action is 1230~1240. A rating from 0 up to 10 gives 0~10.
            int section1 = (int)(_elo / 10.0f) * 10;
            int section2 = section1 + 10;
            string category = string.Format("{0}~{1}", section1, section2);
            LogEvent(EventName.WaitingMatch, category);
            if (LogGA)
            {
                DebugHelper.LogFormat("LogElo : {0}", _elo);
            }
        }

        public static void LogMallBuySuccess(string _uniqueID, string _itemName, string _itemCategory, double _revenue, long _count)
        {
            if (!AllowRecord)
            {
                return;
            }

            // The item name is prefixed with its category, so category Gem and name Pack give
            // [Gem]Pack and the SKU SKU-[Gem]Pack.
            string itemFormat = string.Format("[{0}]{1}", _itemCategory, _itemName);
            // The unit price is total revenue divided by count, so 30 over 3 gives 10. A count of
            // 0 makes the price infinite or NaN.
            double price = _revenue / _count;
            // The transaction is logged before its item, both under the same unique id, with tax
            // and shipping set to zero.
            m_GoogleAnalytics.LogTransaction(_uniqueID, "MallBuy", _revenue, 0, 0);
            m_GoogleAnalytics.LogItem(_uniqueID, itemFormat, "SKU-" + itemFormat, _itemCategory, price, _count);

            if (LogGA)
            {
                DebugHelper.LogFormat("LogMallBuySuccess : {0}, {1}, {2}, {3}, {4}", _uniqueID, itemFormat, _itemCategory, _revenue, _count);
            }
        }

        public static void TrackAppsFlyer(string _mediaSource, string _campaign)
        {
            // An empty source falls back to fixed unknown-source text, but the campaign has no
            // fallback. A null campaign gives a label ending in a slash and the bare values Id_,
            // Name_ and KeyWord_.
            if (!AllowRecord)
            {
                return;
            }

            //_mediaSource命名方式，如：google、13MAIL
            if (string.IsNullOrEmpty(_mediaSource))
            {
                //若_mediaSource為空
                _mediaSource = "AppsFlyer / UnknownSource";
            }

            // For source google and campaign spring, the label is google/spring and the campaign
            // fields become Id_spring, Name_spring and KeyWord_spring. Source and campaign also go
            // in dimensions 8 and 9. Unlike the other methods, this one writes no debug echo.
            EventHitBuilder _builder = new EventHitBuilder();
            _builder.SetEventCategory(GoogleAnalyticsHelper.EventName.MarketCategory);
            _builder.SetEventAction(string.Format(GoogleAnalyticsHelper.EventName.MarketAction, _mediaSource));
            _builder.SetEventLabel(string.Format(GoogleAnalyticsHelper.EventName.MarketLabel, _mediaSource, _campaign));
            _builder.SetCampaignSource(_mediaSource);
            _builder.SetCampaignMedium(_campaign);
            _builder.SetCampaignID("Id_" + _campaign);
            _builder.SetCampaignName("Name_" + _campaign);
            _builder.SetCampaignKeyword("KeyWord_" + _campaign);
            _builder.SetCustomDimension(8, _mediaSource);
            _builder.SetCustomDimension(9, _campaign);

            m_GoogleAnalytics.LogEvent(_builder);
        }
    }
}
