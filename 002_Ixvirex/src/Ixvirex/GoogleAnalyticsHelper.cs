/*
 * Static wrapper around one GoogleAnalyticsV4 component that turns game events into analytics
 * hits: screen views, events, timings, transactions and items. Init must run first, because it
 * creates the component, and each logging path sends nothing while that component is null. Shared
 * static fields link calls that happen at different times. LogScreen with a game-type string
 * records that a game scene was entered, and LogLobby reads and clears that to choose its screen
 * name. A GameMode "Click" event stores the action that LogMatchStart reuses. The Thread variants
 * hand the work to UnityThreadHelper.Dispatcher with a key built from their arguments.
 */
namespace Ixvirex
{
  using UnityEngine;

  public class GoogleAnalyticsHelper
  {
    #region Const Variable - Category
    public const string GAME_TYPE_SINGLE = "Game_Single";
    public const string GAME_TYPE_MULTI = "Game_Multi";
    public const string GAME_TYPE_NEWBIE = "Game_Newbie";
    #endregion

    #region Private Member
    /// <summary>
    /// The only analytics component, created by Init; null means not initialised, and AllowRecord
    /// looks only at this.
    /// </summary>
    private static GoogleAnalyticsV4 m_GoogleAnalytics = null;
    /// <summary>
    /// When true, each method also writes what it sent through DebugHelper, after the hit has been
    /// sent.
    /// </summary>
    private static bool LogGA = false;

    // 是否進入過遊戲關卡(非新手關卡)
    private static bool mEnteredGameScene = false;

    // 最後一次選擇遊戲模式成功(按下Confirm)字串
    private static string mLastChooseGameMode = string.Empty;

    // 最後一次開啟遊戲場景字串
    private static string mLastGameType = string.Empty;

    // 最後一次連線後認證的伺服器位址
    public static string mConnectedServerAddress = null;
    #endregion

    #region Public Method
    /// <summary>
    /// Calling it again does nothing while the component exists. The first call creates the
    /// GameObject, adds GoogleAnalyticsV4 and starts the session, so every other method records
    /// nothing until this has run.
    /// </summary>
    public static void Init()
    {
      if (m_GoogleAnalytics != null)
      {
        return;
      }

      // Reached only on the first successful call, so each session starts with no game scene
      // recorded for LogLobby.
      mEnteredGameScene = false;
      m_GoogleAnalytics = (new GameObject("GoogleAnalytics(DontDestroyOnLoad)")).AddComponent<GoogleAnalyticsV4>();
      // Keeps the GameObject through scene loads, so the static reference stays valid after scene
      // changes.
      GameObject.DontDestroyOnLoad(m_GoogleAnalytics.gameObject);

      m_GoogleAnalytics.StartSession();
    }

    /// <summary>
    /// True exactly when Init has created the component.
    /// </summary>
    private static bool AllowRecord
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

    /// <summary>
    /// 切換畫面的Log
    /// </summary>
    /// <param name="_name">畫面名稱</param>
    public static void LogScreen(string _name, string _fromGameType = "")
    {
      if (!AllowRecord || string.IsNullOrEmpty(_name))
      {
        return;
      }

      // Only the three GAME_TYPE strings count as a game scene. Any other value, including the
      // default "", leaves mLastGameType and mEnteredGameScene as they were; LogLobby reads both.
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

    /// <summary>
    /// 切換畫面的Log，已確保非Unity主執行緒與短時間大量呼叫執行緒造資料不同步的問題
    /// </summary>
    /// <param name="_name">畫面名稱</param>
    public static void LogScreenThread(string _name, string _fromGameType = "")
    {
      // For example, ("Match", "Game_Multi") gives the key "ga.Match.Game_Multi". AllowRecord is
      // checked later, inside LogScreen, when the dispatched lambda runs.
      string dispatchKey = string.Format("ga.{0}.{1}", _name, _fromGameType);
      UnityThreadHelper.Dispatcher.Dispatch(() => { LogScreen( _name, _fromGameType); }, dispatchKey);
    }

    /// <summary>
    /// 事件的Log
    /// </summary>
    /// <param name="_category">事件類別</param>
    /// <param name="_action">事件動作</param>
    /// <param name="_label">事件標籤(可為null)</param>
    public static void LogEvent(string _category, string _action, string _label = null)
    {
      if (!AllowRecord)
      {
        return;
      }

      // The action saved here becomes the action of the next LogMatchStart.
      if (_category == EventCategory.GameMode && _label == "Click")
      {
        // Each such click overwrites the previous one, so LogMatchStart reports only the latest
        // choice; before any click it is string.Empty.
        mLastChooseGameMode = _action;
      }

      // 傳送Log
      m_GoogleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory(_category).SetEventAction(_action).SetEventLabel(_label));

      if (LogGA)
      {
        DebugHelper.Log("LogEvent : " + _category + " , " + _action + " , " + _label);
      }
    }

    /// <summary>
    /// 附帶value的事件Log，以方便伺服器計算時得到結果
    /// </summary>
    /// <param name="_category">事件類別</param>
    /// <param name="_action">事件動作</param>
    /// <param name="value">事件的值</param>
    /// <param name="_label">事件標籤(可為null)</param>
    public static void LogEvent(string _category, string _action, long value, string _label = null)
    {
      if (!AllowRecord)
      {
        return;      
      }

      // Built step by step so the label can be skipped: a null or empty label is never set. Unlike
      // the overload without a value, this one never updates mLastChooseGameMode.
      var eventHitBuilder = new EventHitBuilder();

      eventHitBuilder.SetEventCategory(_category);
      eventHitBuilder.SetEventAction(_action);
      eventHitBuilder.SetEventValue(value);

      if (!string.IsNullOrEmpty(_label))
      {
        eventHitBuilder.SetEventLabel(_label);
      }

      // 傳送Log
      m_GoogleAnalytics.LogEvent(eventHitBuilder);

      if (LogGA)
      {
        DebugHelper.Log("LogEvent : " + _category + " , " + _action + " , " + _label);
      }
    }

    /// <summary>
    /// 事件的Log，已確保非Unity主執行緒與短時間大量呼叫執行緒造資料不同步的問題
    /// </summary>
    /// <param name="_category">事件類別</param>
    /// <param name="_action">事件動作</param>
    /// <param name="_label">事件標籤(可為null)</param>
    public static void LogEventThread(string _category, string _action, string _label = null)
    {
      // Checked here before dispatching, and checked again inside LogEvent when the queued call
      // runs.
      if (!AllowRecord)
      {
        return;
      }

      // A null label formats as empty text, so ("Connecting", "Start", null) gives the key
      // "ga.Connecting.Start.".
      string dispatchKey = string.Format("ga.{0}.{1}.{2}", _category, _action, _label);
      UnityThreadHelper.Dispatcher.Dispatch(() => { LogEvent(_category, _action, _label); }, dispatchKey);
    }

    /// <summary>
    /// 時序的Log
    /// </summary>
    /// <param name="_category">時序類別</param>
    /// <param name="_second">時序數值，以Second為單位的時間</param>
    /// <param name="_name">時序名稱(可為null)</param>
    /// <param name="_label">時序標籤(可為null)</param>
    public static void LogTiming(string _category, float _second, string _name = null, string _label = null)
    {
      // Seconds are turned into milliseconds before sending: 1.25f becomes 1250, and the cast
      // truncates, so 0.0019 s becomes 1 ms.
      if (!AllowRecord)
      {
        return;
      }
        
       // 傳送Log
      m_GoogleAnalytics.LogTiming(new TimingHitBuilder().SetTimingCategory(_category).SetTimingName(_name).SetTimingLabel(_label).SetTimingInterval((long)(_second * 1000f)));

      if (LogGA)
      {
        DebugHelper.Log("LogTiming : " + _category + " , " + _name + " , " + _label + " , " + _second);
      }
    }

    /// <summary>
    /// 時序的Log
    /// </summary>
    /// <param name="_category">時序類別</param>
    /// <param name="_second">時序數值，以Millisecond為單位的時間</param>
    /// <param name="_name">時序名稱(可為null)</param>
    /// <param name="_label">時序標籤(可為null)</param>
    public static void LogTiming(string _category, long _second, string _name = null, string _label = null)
    {
      // The value is sent unchanged as the interval, so it must already be in milliseconds. An int
      // argument such as LogTiming("Ping", 5) resolves to this long overload and means 5 ms, not 5
      // s.
      if (!AllowRecord)
      {
        return;
      }

      // 傳送Log
      m_GoogleAnalytics.LogTiming(new TimingHitBuilder().SetTimingCategory(_category).SetTimingName(_name).SetTimingLabel(_label).SetTimingInterval(_second));

      if (LogGA)
      {
        DebugHelper.Log("LogTiming : " + _category + " , " + _name + " , " + _label + " , " + _second);
      }
    }

    /// <summary>
    /// 交易Log
    /// </summary>
    /// <param name="_transID">交易ID</param>
    /// <param name="_affiliation">交易內容概述</param>
    /// <param name="_revenue">交易總值</param>
    /// <param name="_tax">交易總稅</param>
    /// <param name="_shipping">交易總運費</param>
    public static void LogTransaction(string _transID, string _affiliation, double _revenue, double _tax, double _shipping, string _currencyCode = null)
    {
      // Every argument goes straight to the builder; _currencyCode is null unless the caller gives
      // one.
      if (!AllowRecord)
      {
        return;
      }

      // 傳送Log
      m_GoogleAnalytics.LogTransaction(new TransactionHitBuilder().SetTransactionID(_transID).SetAffiliation(_affiliation).SetRevenue(_revenue).SetTax(_tax).SetShipping(_shipping).SetCurrencyCode(_currencyCode));

      if (LogGA)
      {
        DebugHelper.LogFormat("LogTransaction: {0}, {1}, {2}, {3}, {4}, {5}", _transID, _affiliation, _revenue, _tax, _shipping, _currencyCode);
      }
    }

    /// <summary>
    /// 返回大廳的LOG
    /// </summary>
    /// <param name="_isTutorialCompleted"></param>
    /// <param name="_userLevel"></param>
    public static void LogLobby(bool _isTutorialCompleted, int _userLevel)
    {
      if (!AllowRecord)
      {
        return;
      }

      // Tutorial done: after a single or multi game this picks the matching return-to-lobby name,
      // and with no game scene it picks LoginToLobby. A Newbie game type leaves string.Empty.
      // Tutorial not done: the choice depends only on whether a game scene was entered.
      string screenName = string.Empty;
      if (_isTutorialCompleted)
      {
        if(mEnteredGameScene)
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
      // Cleared after use, so the next lobby visit counts as coming from login unless LogScreen
      // marks a game scene again.
      mEnteredGameScene = false;
      mLastGameType = string.Empty;
      
      // Custom dimension slots: 6 holds the user level as text, 11 the longitude and latitude read
      // from Tools.Location, and 12 "FromStore" or "APK".
      m_GoogleAnalytics.LogScreen(new AppViewHitBuilder()
        .SetScreenName(screenName)
        .SetCustomDimension(6, _userLevel.ToString())
        .SetCustomDimension(11, string.Format("longitude: {0}, latitude: {1}", Tools.Location.longitude, Tools.Location.latitude))
        .SetCustomDimension(12, Platform.isAppDownloadFromStore() ? "FromStore" : "APK")
        );

      if (LogGA)
      {
        DebugHelper.LogFormat("LogLobby sreenName: {0}, _userLevel: {1}", screenName, _userLevel);
      }
    }

    /// <summary>
    /// Launcher頁面的LOG
    /// </summary>
    public static void LogLauncher()
    {
      if (!AllowRecord)
      {
        return;
      }

      // Slot 2 holds Platform.getUUID(), slot 4 the processor type and slot 5 the system memory
      // size that Unity reports in megabytes.
      m_GoogleAnalytics.LogScreen(new AppViewHitBuilder()
        .SetScreenName(ScreenName.Launcher)
        .SetCustomDimension(2, Platform.getUUID())
        .SetCustomDimension(4, SystemInfo.processorType)
        .SetCustomDimension(5, SystemInfo.systemMemorySize.ToString())
        );

      if (LogGA)
      {
        DebugHelper.LogFormat("LogLauncher getUUID: {0}, processorType: {1}, systemMemorySize: {2}", Platform.getUUID(), SystemInfo.processorType, SystemInfo.systemMemorySize);
      }
    }

    /// <summary>
    /// 登入完成的LOG
    /// </summary>
    /// <param name="_isTutorialCompleted"></param>
    /// <param name="_userID"></param>
    public static void LogLoginCompleted(bool _isTutorialCompleted, string _userID)
    {
      if (!AllowRecord)
      {
        return;
      }

      // The tutorial flag picks the normal or new-user login-complete screen name.
      string screenName = string.Empty;
      if (_isTutorialCompleted)
      {
        screenName = ScreenName.LoginComplete;
      }
      else
      {
        screenName = ScreenName.NewUser_LoginComplete;
      }

      // Slot 3 holds the user ID and slot 7 holds mConnectedServerAddress. That field is public
      // and nothing in this class assigns it, so it sends whatever callers stored, or null.
      m_GoogleAnalytics.LogScreen(new AppViewHitBuilder()
        .SetScreenName(screenName)
        .SetCustomDimension(3, _userID)
        .SetCustomDimension(7, mConnectedServerAddress)
        );

      if (LogGA)
      {
        DebugHelper.LogFormat("LogLoginCompleted sreenName: {0}, _userID: {1}, mConnectedServerAddress: {2}", screenName, _userID, mConnectedServerAddress);
      }
    }

    /// <summary>
    /// 選擇模式Match到Server時送出的GA訊息
    /// </summary>
    /// <param name="_mode"></param>
    public static void LogMatchStart(int _mode)
    {
      // The label combines the mode name with "_MatchStart", so mode 3 gives "對決_MatchStart". An
      // unknown mode gives just "_MatchStart" plus an error log, and with no earlier GameMode
      // click the action is empty.
      LogEvent(GoogleAnalyticsHelper.EventCategory.GameMode, mLastChooseGameMode, GetGameModeName(_mode) + "_MatchStart");
    }

    /// <summary>
    /// 紀錄玩家生日年份
    /// </summary>
    /// <param name="_year"></param>
    public static void LogBirthYear(string _year)
    {
      if (!AllowRecord)
      {
        return;
      }

      // The year is sent as a screen view named ScreenName.Custom, carried in custom dimension 1.
      m_GoogleAnalytics.LogScreen(new AppViewHitBuilder()
        .SetScreenName(ScreenName.Custom)
        .SetCustomDimension(1, _year)
        );

      if (LogGA)
      {
        DebugHelper.Log("LogBirthYear : " + _year);
      }
    }

    /// <summary>
    /// 紀錄鑽石剩餘數量
    /// </summary>
    /// <param name="_value"></param>
    public static void LogDiamond(int _value)
    {
      if (!AllowRecord)
      {
        return;
      }

      // The last reported count is kept in PlayerPrefs, so it persists between runs and a hit is
      // sent only when the count changes. Reporting 5 twice sends once. Reporting 0 on a device
      // with no stored value sends nothing, because the default is 0.
      int pref_diamond = UnityEngine.PlayerPrefs.GetInt("UserDiamondCount", 0);
      if (pref_diamond != _value)
      {
        UnityEngine.PlayerPrefs.SetInt("UserDiamondCount", _value);
        m_GoogleAnalytics.LogEvent(
          new EventHitBuilder()
          .SetEventCategory(EventCategory.UserDataUpdate)
          .SetEventAction(EventAction.UserDiamondUpdate)
          .SetEventLabel(null)
          .SetCustomDimension(10, _value.ToString())
        );

        if (LogGA)
        {
          DebugHelper.Log("LogDiamond : " + _value);
        }
      }
    }

    /// <summary>
    /// 紀錄配桌過程中的ELO值
    /// </summary>
    /// <param name="_elo"></param>
    public static void LogElo(int _elo)
    {
      if (!AllowRecord)
      {
        return;
      }

      // Goes through LogEvent under EventCategory.WaitingMatch. The ELO
      // becomes the action text, for example 1500 gives "1500".
      LogEvent(EventCategory.WaitingMatch, _elo.ToString());

      // LogEvent above has already echoed this when LogGA is set, so the ELO appears twice in the
      // debug output.
      if (LogGA)
      {
        DebugHelper.LogFormat("LogElo : {0}", _elo);
      }
    }

    /// <summary>
    /// 購買成功時的LOG
    /// </summary>
    /// <param name="_itemName">商品名稱標籤</param>
    /// <param name="_itemCategory">商品類別標籤</param>
    /// <param name="_revenue">收益(NT)</param>
    /// <param name="_count">這次收入來自多少商品數量</param>
    public static void LogMallBuySuccess(string _uniqueID, string _itemName, string _itemCategory, double _revenue, long _count)
    {
      if (!AllowRecord)
      {
        return;
      }

      // For example, category "Gem" and item "Pack" give "[Gem]Pack", and the SKU "SKU-[Gem]Pack".
      string name = string.Format("[{0}]{1}", _itemCategory, _itemName);
      // 平均每個商品的價格
      double priceAverage = _revenue / _count;

      // The transaction and the item share _uniqueID and carry zero tax and shipping. The item
      // price is revenue divided by count, so 300 over 3 gives 100. A count of 0 gives Infinity,
      // or NaN when revenue is also 0, instead of throwing.
      m_GoogleAnalytics.LogTransaction(_uniqueID, "MallBuy", _revenue, 0, 0);
      m_GoogleAnalytics.LogItem(_uniqueID, name, "SKU-" + name, _itemCategory, priceAverage, _count);

      if (LogGA)
      {
        DebugHelper.LogFormat("LogMallBuySuccess : {0}, {1}, {2}, {3}, {4}", _uniqueID, name, _itemCategory, _revenue, _count);
      }
    }

    /// <summary>
    /// AppsFlyer需要執行的Track
    /// </summary>
    /// <param name="_mediaSource"></param>
    /// <param name="_campaign"></param>
    public static void TrackAppsFlyer(string _mediaSource, string _campaign)
    {
      if (!AllowRecord)
      {
        return;
      }

      // An empty or null source is replaced before it is used in the action, label, campaign
      // source and dimension 8.
      if (string.IsNullOrEmpty(_mediaSource))
      {
        _mediaSource = "AppsFlyer / UnknownSource";
      }
      var eventHitBuilder = new EventHitBuilder();

      eventHitBuilder.SetEventCategory(EventCategory.MarketCategory);
      // MarketAction has one placeholder, filled with the source. With source "s" and campaign
      // "c", the label is "s/c", the campaign ID "Id_c", the name "Name_c" and the keyword
      // "KeyWord_c".
      eventHitBuilder.SetEventAction(string.Format(EventAction.MarketAction, _mediaSource));
      eventHitBuilder.SetEventLabel(string.Format("{0}/{1}", _mediaSource, _campaign));
      eventHitBuilder.SetCampaignSource(_mediaSource);
      eventHitBuilder.SetCampaignMedium(_campaign);
      eventHitBuilder.SetCampaignID("Id_" + _campaign);
      eventHitBuilder.SetCampaignName("Name_" + _campaign);
      eventHitBuilder.SetCampaignKeyword("KeyWord_" + _campaign);
      eventHitBuilder.SetCustomDimension(8, _mediaSource);
      eventHitBuilder.SetCustomDimension(9, _campaign);

      // 傳送Log
      m_GoogleAnalytics.LogEvent(eventHitBuilder);
    }
    #endregion

    #region GetGameMode
    /// <summary>
    /// 依照遊戲模式代碼給予對應的遊戲模式名稱
    /// </summary>
    /// <param name="_mode">遊戲模式代碼</param>
    /// <returns>遊戲模式名稱</returns>
    public static string GetGameModeName(int _mode)
    {
      // Codes 1 to 10 map to fixed names. Any other code returns string.Empty and writes an error
      // through DebugHelper instead of throwing.
      string returnName = string.Empty;
      switch (_mode)
      {
        case 1:
          returnName = "殲滅";
          break;
        case 2:
          returnName = "亂鬥";
          break;
        case 3:
          returnName = "對決";
          break;
        case 4:
          returnName = "單人";
          break;
        case 5:
          returnName = "刺客";
          break;
        case 6:
          returnName = "聯盟";
          break;
        case 7:
          returnName = "新手教學";
          break;
        case 8:
          returnName = "佔領";
          break;
        case 9:
          returnName = "護送";
          break;
        case 10:
          returnName = "死鬥";
          break;
        default:
          DebugHelper.LogErrorFormat("GA尚未設定名稱的遊戲模式ID: {0}", _mode);
          break;
      }
      return returnName;
    }
    #endregion

    #region Const Struct
    /// <summary>
    /// Action strings for event hits; MarketAction is a format pattern that TrackAppsFlyer fills
    /// with the media source.
    /// </summary>
    public struct EventAction
    {
      public const string GameModeMultiplayer = "多人連線";
      public const string GameModeTraining = "練習模式";
      public const string GameModeSingleplayer = "單人闖關";
      public const string MissionDaily = "日常任務";
      public const string MissionArchiment = "成就";
      public const string MissionSpecial = "特殊任務";
      public const string MissionAttendance = "簽到";
      public const string OnClickProduct = "點擊商品";
      public const string GetBillResult = "取得商品結果";
      public const string PurchaseStart = "購買開始";
      public const string PurchaseSuccess = "購買成功";
      public const string PurchaseFail = "購買失敗";
      public const string GooglePlayPurchaseSuccess = "GooglePlay購買成功";
      public const string GooglePlayPurchaseFail = "GooglePlay購買失敗";
      public const string GooglePlaySendPayload = "GooglePlay傳送Payload";
      public const string GooglePlayPayloadReceived = "GooglePlay接收Payload";
      public const string UserDiamondUpdate = "鑽石數量變動";
      public const string UserReceiveFreeChest = "領取免費寶箱";
      public const string InGameFPS = "遊戲內FPS";
      public const string InGamePing = "遊戲內Ping";
      public const string HinetPing = "中華ping";
      public const string ProxyPing = "ProxyPing";
      public const string LoginStartLoading = "StartLoading";
      public const string LoginParam = "Param";
      public const string LoginAssetMapping = "AssetMapping";
      public const string LoginLocalization = "Localization";
      public const string LoginPreloading = "Preloading";
      public const string LoginDatatable = "Datatable";
      public const string LoginConnectInfo = "ConnectInfo";
      public const string LoginResult = "Result";
      public const string ConnectingStartConnect = "開始連線";
      public const string ConnectingConnected = "連線完成";
      public const string ConnectingDisconnect = "斷線";
      public const string ConnectingStartReconnect = "開始重新連線";
      public const string ConnectingReconnected = "重新連線完成";
      public const string ConnectiogAfterDisconnect = "斷線後再次連線";
      public const string NewsEntranceClick = "最新消息入口點擊";
      public const string NewsCellClick = "最新消息內容點擊";
      public const string MarketAction = "來自{0}的下載";
      public const string GetInvitedAward = "被邀請者領取獎勵";
      public const string FacebookLinkClick = "FB粉絲團連結點擊";
      public const string FacebookReceiveNotify = "收到FB邀請通知";
      public const string FacebookSendNotify = "寄送FB邀請";
      public const string PreferenceEntranceClick = "選單入口點擊";
      public const string PreferencePlayerInfo = "個人資訊";
      public const string PreferenceReward = "獎勵序號";
      public const string PreferenceInviteCode = "邀請碼";
      public const string PreferenceSetting = "遊戲設定";
      public const string PreferenceAccountSetting = "帳號綁定";
      public const string PreferenceReport = "聯絡客服";
    }

    /// <summary>
    /// Category strings passed as the first argument of the event methods; GameMode is the only one
    /// that changes stored state, in LogEvent.
    /// </summary>
    public struct EventCategory
    {
      public const string GameMode = "模式選擇事件";
      public const string Mission = "任務選擇事件";
      public const string PurchaseDiamond = "購買鑽石";
      public const string ErrorMessage = "錯誤訊息";
      public const string UserDataUpdate = "使用者資料變動";
      public const string LoginProgress = "登入流程";
      public const string Tracing = "問題追蹤";
      public const string WWW = "WWW";
      public const string Connecting = "連線";
      public const string News = "最新消息事件";
      public const string StartLoading = "遊戲讀取";
      public const string WaitingMatch = "等待配桌";
      public const string NewUser_FirstSinglePlayGame = "[新手]單人遊戲場景";
      public const string MissionTracing = "任務成效追蹤";
      public const string MarketCategory = "下載來源事件";
      public const string Cheating = "秘";
      public const string AssaultKD = "殲滅擊殺紀錄";
      public const string DoAKD = "對決擊殺紀錄";
      public const string OccupyKD = "佔領擊殺紀錄";
      public const string Facebook = "Facebook社群";
      public const string Preference = "選單";
    }

    /// <summary>
    /// Screen names sent as screen views; LogLobby, LogLauncher, LogLoginCompleted and LogBirthYear
    /// choose from these.
    /// </summary>
    public struct ScreenName
    {
      public const string Launcher = "LAUNCHER 畫面";
      public const string Loading = "LOAD 畫面";
      public const string LoginStart = "開始登入";
      public const string LoginComplete = "登入完成";
      public const string LoginToLobby = "登入至大廳";
      public const string SinglePlayGame = "單人遊戲場景";
      public const string MultPlayGameMatch = "多人配桌成功";
      public const string MultPlayGameMatch_1st = "多人配桌成功1";
      public const string MultPlayGameMatch_2nd = "多人配桌成功2";
      public const string MultPlayGameMatch_3rd = "多人配桌成功3";
      public const string MultPlayGameMatch_4th = "多人配桌成功4";
      public const string MultPlayGameMatch_5th = "多人配桌成功5";
      public const string MultiPlayGameBegin = "多人遊戲場景";
      public const string MultiPlayGameBegin_1st = "多人遊戲場景1";
      public const string MultiPlayGameBegin_2nd = "多人遊戲場景2";
      public const string MultiPlayGameBegin_3rd = "多人遊戲場景3";
      public const string MultiPlayGameBegin_4th = "多人遊戲場景4";
      public const string MultiPlayGameBegin_5th = "多人遊戲場景5";
      public const string Mission = "任務畫面";
      public const string Match = "配桌畫面";
      public const string InAppPurchase = "儲值畫面";
      public const string MultiGameResult = "多人遊戲結算";
      public const string MultiGameResult_1st = "多人遊戲結算1";
      public const string MultiGameResult_2nd = "多人遊戲結算2";
      public const string MultiGameResult_3rd = "多人遊戲結算3";
      public const string MultiGameResult_4th = "多人遊戲結算4";
      public const string MultiGameResult_5th = "多人遊戲結算5";
      public const string SingleGameToLobby = "單人遊戲返回大廳";
      public const string MultiGameToLobby = "多人遊戲返回大廳";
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
      public const string Custom = "客製化參數";
    }

    /// <summary>
    /// Category strings for the LogTiming overloads.
    /// </summary>
    public struct TimingCategory
    {
      public const string FramePerSecond = "FPS";
      public const string Ping = "Ping";
      public const string LoadMapTime = "讀取地圖時間";
    }
    #endregion
  }
}
