/*
 * Builds the client's single shared state object and routes server messages to handlers. The
 * private constructor creates the data collections, gives the events it lists an empty handler,
 * and spawns a persistent GameObject carrying the Socket component. It then indexes each private
 * instance method named with the com_ prefix and taking one string into a dispatcher keyed by
 * command name. Outgoing commands go through WriteSocket, which sends at once after login and
 * otherwise queues them on the socket component, which also runs coroutines and command waits. At
 * load time a runtime hook creates the instance and sends two device reports.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Reflection;
using Ixvirex.Iap;
using Ixvirex;

using Ixvirex.UI.Lobby;
using Ixvirex.Networking;

using ICSharpCode.SharpZipLib.BZip2;

using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.GZip;

public partial class ClientData
{
    const int USE_COMPRESS_SOCKET = 1;
    /// <summary>
    /// Only reachable from inside the class. The order matters at the end: the dispatcher
    /// dictionary is created before the socket object, and RegisterSocketCommands runs last so it
    /// can fill that dictionary.
    /// </summary>
    private ClientData()
    {
        EntityBulletCollect = new Dictionary<int, EntityBulletUnit>();
        ThreadTesting = new csThreadTestSet(25, 1);
        Socket_BuySceneItem = delegate { };
        GameRoom = new RoomData();
        mPreloadingMap = string.Empty;
        // Assigning an empty anonymous delegate means these events are never null, so they can be
        // raised directly without a subscriber check.
        Socket_SceneTransition = delegate { };
        Socket_PlayerInfo = delegate { };
        Socket_GameBegin = delegate { };
        Socket_GameEnd = delegate { };
        Socket_BackToLobby = delegate { };
        Socket_MatchStart = delegate { };
        Socket_MatchCancel = delegate { };
        Socket_InviteSuccess = delegate { };
        Socket_TeamInfo = delegate { };
        Socket_TeamInvite = delegate { };
        Socket_TeamRefuse = delegate { };
        Socket_LobbyInviteBroadcast = delegate { };
        Socket_LobbyInvite = delegate { };
        Socket_TeamJoin = delegate { };
        Socket_InviteList = delegate { };
        Socket_MemberCancel = delegate { };
        Socket_ReadyStart = delegate { };
        Socket_ReadyCancel = delegate { };
        Socket_TeamKick = delegate { };
        Socket_KickFromTeam = delegate { };
        Socket_WaitingStart = delegate { };
        Socket_TeamStart = delegate { };
        Socket_TeamCreate = delegate { };
        Socket_TeamShutdown = delegate { };
        Socket_TeamChange = delegate { };
        Socket_WaitingCancel = delegate { };
        Socket_NearbyFriends = delegate { };
        Socket_GetTeamInviteCode = delegate { };
        Socket_SendGameMode = delegate { };
        Socket_RemainTime = delegate { };
        Socket_JoinTeamByCode = delegate { };

        GameStatus = new GameStatus();
        GameKD = new Dictionary<int, PlayerKD>();
        Socket_BuffHit = delegate { };

        Socket_Message = delegate { };

        Event_LocationUpdate = delegate { };
        Event_Final = delegate { };


        Socket_RookieReward = delegate { };

        GameFinish = new SGameFinish();
        GameSweep = new SGameSweep();

        LevelUP = new SLevelUP();
        Socket_GameFinish = delegate { };
        Socket_GameSweep = delegate { };

        Event_iapp_bill_plan = delegate { };

        Event_ios_bill_pre = delegate { };
        Event_ios_bill_done = delegate { };
        Event_ios_bill_fail = delegate { };

        Socket_ChangeRound = delegate { };

        Socket_BasePoint = delegate { };

        Socket_EscortTarget = delegate { };
        Socket_EscortState = delegate { };

        Socket_CapturePoint = delegate { };
        Socket_CapturePointState = delegate { };

        Socket_CaptureFreezeStart = delegate { };

        Socket_CaptureFreezeEnd = delegate { };


        Event_serial_code_to_reward = delegate { };

        mRoles = new Dictionary<string, RoleData>();
        mBackpack = new Dictionary<string, ItemData>();

        mStages = new StageDataDictionary();
        mMails = new Dictionary<UInt32, MailData>();
        mMissions = new Dictionary<string, MissionData>();
        mFriends = new Dictionary<string, FriendData>();
        mFbFriends = new Dictionary<string, FbFriendData>();
        mToggle = new Dictionary<string, bool>();

        mTrialRoles = new Dictionary<string, RoleData>();
        mNewsData = new List<NewsData>();
        mNewsDataV2 = new List<NewsData>();
        mUserData = new UserDataUnit();
        mLeaderBoardData = new LeaderboardData();
        Socket_GetMailReward = delegate { };
        Socket_RandomName = delegate { };
        Socket_GetFriendList = delegate { };
        OnMoneyUpdated = delegate { };
        OnStageUpdate = delegate { };
        OnBackpackUpdate = delegate { };
        Socket_RoleSkinChange = delegate { };

        mGID_BindList = new List<Ixvirex.UI.Lobby.SocialUtility.SocialPlatform>();

        Event_UpdateFbCanInvite = delegate { };
        FbData = new FacebookData();
        mFBInviteRewardList = new List<IRewardItem>();
        OnFriendListUpdated = delegate { };

        OnWeaponMaterialGotUpdated = delegate { };

        Socket_InviteDownload = delegate { };

        mGuildMemberList = new List<GuildMemberData>();

        Socket_GuildList = delegate { };
        Socket_GuildSearch = delegate { };
        Socket_GuildCreate = delegate { };
        Socket_GuildDetail = delegate { };
        Socket_GuildMemberList = delegate { };
        Socket_GuildApplyFor = delegate { };
        Socket_GuildJob = delegate { };
        Socket_GuildLeave = delegate { };
        Socket_GuildApplyList = delegate { };
        Socket_GuildMemberApply = delegate { };
        Socket_GuildMemberRefuse = delegate { };
        Socket_GuildMemberKick = delegate { };


        mCashItems = new Dictionary<string, CashItemData>();

        Event_ShowChestRewards = delegate { };

        mUsedChestID = string.Empty;
        mRewardChestID = string.Empty;

        mChestRewardList = new List<IRewardItem>();

        OnMailListUpdated = delegate { };

        mAttendances = new Dictionary<int, AttendanceData>();
        // Starts as true, so nothing treats today's login reward as unclaimed before attendance
        // data has been received.
        mHasGotTodayLoginReward = true;

        mMissionRewardList = new List<IRewardItem>();
        OnMissionListUpdated = delegate { };

        mMallItems = new Dictionary<int, List<MallItemData>>();
        mMallSkins = new List<SkinData>();
        mFreeChestCD = new Dictionary<string, double>();
        Event_OnFreeChestCDFinish = delegate { };
        ModeDataList = new List<ModeData>();

        Socket_VipCard = delegate { };

        mAccount = string.Empty;
        mPassword = string.Empty;

        // Maps a command name without its com_ prefix to the bound handler, for example "hp" to
        // com_hp; filled by RegisterSocketCommands.
        mSocketDispatcher = new Dictionary<string, UnityAction<string>>();
        Event_SocketStartConnect = delegate { };
        Event_SocketConnected = delegate { };
        Event_SocketReconnectStart = delegate { };
        Event_SocketReconnectResult = delegate { };

        // The Socket component is attached through the constructor's component list, so
        // GetComponent below finds it right away.
        GameObject socket = new GameObject(">Socket<", typeof(Socket));
        socket.isStatic = true;
        socket.hideFlags = HideFlags.NotEditable;
        // Keeps the socket object alive across scene loads, so coroutines started through this
        // class and pending commands survive scene changes.
        GameObject.DontDestroyOnLoad(socket);
        mLobbyNoticeSystem = new LobbyNoticeSystem(this);

        // Cached because StartCoroutine, WaitCommand, CancelWait and WriteSocket all go through
        // this component.
        mSocket = socket.GetComponent<Socket>();

        RegisterSocketCommands();

        RatingHelper.DialogButtonClicked += RatingDialogButton_OnClick;
    }
    #region EVENT

    #region SOCKET SYSTEM
    /// <summary>
    /// Connection lifecycle notifications; the reconnect result carries whether reconnecting
    /// succeeded.
    /// </summary>
    public event System.Action Event_SocketStartConnect;
    public event System.Action Event_SocketConnected;
    public event System.Action Event_SocketReconnectStart;
    public event System.Action<bool> Event_SocketReconnectResult;
    #endregion

    public event Action<string> Socket_BuySceneItem;
    public event Action Socket_SceneTransition;
    public event Action Socket_PlayerInfo;
    public event Action<SGameBegin> Socket_GameBegin;
    public event Action Socket_GameEnd;
    public event Action Socket_BackToLobby;
    public event Action<SMatchStart> Socket_MatchStart;
    public event Action Socket_MatchCancel;
    public event Action Socket_InviteSuccess;
    public event Action<STeamInfo> Socket_TeamInfo;
    public event Action<STeamInvite> Socket_TeamInvite;
    public event Action<bool> Socket_TeamRefuse;
    public event Action<STeamInvite> Socket_LobbyInviteBroadcast;
    public event Action<bool> Socket_LobbyInvite;
    public event Action<STeamJoin> Socket_TeamJoin;
    public event Action<SInviteList> Socket_InviteList;
    public event Action<SMemberCancel> Socket_MemberCancel;
    public event Action<SReadyStart> Socket_ReadyStart;
    public event Action<bool> Socket_ReadyCancel;
    public event Action<bool> Socket_TeamKick;
    public event Action Socket_KickFromTeam;
    public event Action<float> Socket_WaitingStart;
    public event Action<STeamStart> Socket_TeamStart;
    public event Action<STeamCreate> Socket_TeamCreate;
    public event Action Socket_TeamShutdown;
    public event Action<bool> Socket_TeamChange;
    public event Action<bool> Socket_WaitingCancel;
    public event Action<SNearbyFriends> Socket_NearbyFriends;
    public event Action<SGetTeamInviteCode> Socket_GetTeamInviteCode;
    public event Action<bool> Socket_SendGameMode;
    public event Action<SRemainingTime> Socket_RemainTime;
    public event Action Socket_JoinTeamByCode;

    public event Action Event_LocationUpdate;
    public event Action<SFinal> Event_Final;

    public event Action Socket_RookieReward;

    public event UnityAction<int> Socket_GameFinish;

    public event UnityAction<int> Socket_GameSweep;

    public event Action<int, IList<IProductDefinition>> Event_iapp_bill_plan;

    public event Action<bool, string> Event_ios_bill_pre;
    public event Action<bool, string> Event_ios_bill_done;
    public event Action<string> Event_ios_bill_fail;

    public event Action<SSerial_code_to_reward> Event_serial_code_to_reward;

    /// <summary>
    /// Unlike the events above, this one and several below get no empty handler in the constructor,
    /// so they stay null until a handler is added, and invoking one with no subscriber throws
    /// NullReferenceException.
    /// </summary>
    public event UnityAction<int> Socket_GetPlayerInitialData;

    public event UnityAction<int> Socket_News;

    public event UnityAction<int> Socket_NewsV2;

    public event UnityAction<int> Socket_EquipWeapon;

    public event UnityAction<int> Socket_ChangeSkin;

    public event UnityAction Socket_SellItem;

    public event UnityAction<int, string> Socket_Enhance;

    public event UnityAction<int, string> Socket_ReinForce;
#region MAIL
    public event UnityAction<int> Socket_GetMailDetail;
    public event UnityAction<int> Socket_DeleteMail;
    public event UnityAction<int> Socket_SendMail;
#endregion

    public event UnityAction<int> Socket_TriggerWeaponLock;

    public event UnityAction<int, string> Socket_Upgrade;

    public event UnityAction<int, string> Socket_UpgradeSkill;

#region RENEW
    public event UnityAction<bool, string, List<RenewWeaponData.WeaponBuyInfo>> Socket_RenewWeaponInfo;
    public event UnityAction<bool, string> Socket_RenewWeapon;
#endregion

    public event UnityAction<List<IRewardItem>> Socket_GetMailReward;
    public event UnityAction<List<string>> Socket_RandomName;
    public event UnityAction<bool> Socket_Named;

    public event UnityAction<int, IList<IProductDefinition>> Socket_SetBillOptions;
    public event UnityAction<int, object[]> Socket_BeginBill;
    public event UnityAction<string> Socket_IAppBillConsume;

    public event UnityAction Socket_RefreshDirectPurchase;

    public event UnityAction<int, int, int, string> Socket_BuyGaMoneyAsk;
    public event UnityAction<int, string> Socket_BuyGaMoney;
    public event UnityAction Socket_BuyGrocery;


    public event UnityAction<SInputInviteCode> Socket_InputInviteCode;
    public event UnityAction<int, string, FriendData> Socket_SearchFriend;
    public event UnityAction<int, string, List<FriendData>> Socket_RecommandFriend;
    public event UnityAction<int, string> Socket_InviteFriend;
    public event UnityAction<int, string> Socket_AcceptFriend;
    public event UnityAction<int, string> Socket_RejectFriend;
    public event UnityAction<int, string> Socket_DeleteFriend;
    public event UnityAction<int, string> Socket_AcceptAllFriend;
    public event UnityAction<int, string> Socket_GetFriendList;

    /// <summary>
    /// Named delegate types are used where a callback takes more parameters than fit comfortably in
    /// a generic action: a result code, a message, the player's own request and the requests of
    /// others.
    /// </summary>
    public delegate void DelegateGetWeaponMaterialList(int result, string msg, WeaponMaterialRequestData self, List<WeaponMaterialRequestData> others, List<WeaponMaterialSupportData> support);
    public event DelegateGetWeaponMaterialList Socket_GetWeaponMaterialRequestList;

    public delegate void DelegateSupportWeaponMaterial(int result, string msg, WeaponMaterialRequestData self, List<WeaponMaterialRequestData> others, string supportFUID, List<object> rewards);
    public event DelegateSupportWeaponMaterial Socket_SupportWeaponMaterial;

    public delegate void DelegateAskWeaponMaterial(int result, string msg, WeaponMaterialRequestData self, List<WeaponMaterialRequestData> others);
    public event DelegateAskWeaponMaterial Socket_AskWeaponMaterial;

    public event UnityAction<bool> Socket_UpdateBirthday;

    public event UnityAction<string, string> Socket_Talk;
    public event UnityAction<string> Socket_TalkFailed;
    public event UnityAction<string, string, string> Socket_Whisper;
    public event UnityAction<string> Socket_WhisperFailed;
    public event UnityAction<string> Socket_SystemBroadcast;
    public event UnityAction<int> Socket_MatchingBroadcast;
    public event UnityAction<string, string> Socket_TeamTalk;
    public event UnityAction Socket_VIPCardRewardBroadcast;

    public event UnityAction OnMoneyUpdated;
    public event UnityAction OnStageUpdate;
    public event UnityAction OnBackpackUpdate;
    public event UnityAction Socket_RoleSkinChange;

    public event UnityAction OnFriendListUpdated;
    public event UnityAction OnWeaponMaterialGotUpdated;

    public event Action<SInviteDownload> Socket_InviteDownload;

    public event Action<Guilds[]> Socket_GuildList;
    public event Action<Guilds[]> Socket_GuildSearch;
    public event Action<SGuildCreate> Socket_GuildCreate;
    public event Action<GuildUnit> Socket_GuildDetail;
    public event Action<SGuildMemberList> Socket_GuildMemberList;
    public event Action<bool> Socket_GuildApplyFor;
    public event Action<SGuildJob> Socket_GuildJob;
    public event Action<bool> Socket_GuildLeave;
    public event Action<MemberApply[]> Socket_GuildApplyList;
    public event Action<MemberApply[]> Socket_GuildMemberApply;
    public event Action<MemberApply[]> Socket_GuildMemberRefuse;
    public event Action<SMemberKick> Socket_GuildMemberKick;

    public event UnityAction<bool> Socket_RankingList;
    public event UnityAction<bool> Socket_RankingListByGroup;

    public event UnityAction OnMailListUpdated;

    public event UnityAction<AttendanceData> Socket_GetDailyLoginReward;
    public event UnityAction<int> Socket_DailyCheckIn;
    public event UnityAction<string> Socket_DailyCheckInSource;
    public event UnityAction Socket_DailyCheckInError;

    public event UnityAction OnMissionListUpdated;

    public event UnityAction Socket_GetRewardFailed;
    public event UnityAction<string> Socket_UpdateAppReward;

    public event UnityAction<bool> Socket_ResetMugshot;

    public event UnityAction<PlayerDetailData> Socket_PlayerDetailData;
    public event UnityAction Socket_PlayerDetailDataFailed;

    public event UnityAction Event_OnFreeChestCDFinish;

    public event Action<SVipCard> Socket_VipCard;

    public event UnityAction<int, string> Socket_ConnectInfo;
    public event UnityAction<LoginResult, string[]> Socket_LoginResult;
    #endregion

    #region SINGLETON
    private static int mReviewFlag = 1;
    public static ClientData Instance { get { return Singleton.Instance; } }
    public LobbyNoticeSystem LobbyNotice { get { return mLobbyNoticeSystem; } }
    public Ixvirex.RoleData battleRole
    {
        get { return mBattleRole; }
        set { mBattleRole = value; }
    }
    #endregion

    #region SOCKET SYSTEM METHOD
    private void RegisterSocketCommands()
    {
        // Only non-public instance methods are scanned, so command handlers have to be declared as
        // private or protected instance methods of ClientData to be found.
        MethodInfo[] methods = typeof(ClientData).GetMethods(BindingFlags.NonPublic | BindingFlags.Instance);
        Type stringType = typeof(string);
        Type unityActionType = typeof(UnityAction<string>);
        for (int cnt = 0; cnt < methods.Length; ++cnt)
        {
            MethodInfo item = methods[cnt];
            ParameterInfo[] parameters = item.GetParameters();
            // A method is skipped unless all three hold: name starts with com_, exactly one
            // parameter, and that parameter is exactly string. A com_ method taking an int, for
            // instance, is silently ignored.
            if (!item.Name.StartsWith("com_") || parameters.Length != 1 || parameters[0].ParameterType != stringType)
            {
                continue;
            }
            // Strips the four-character prefix, so com_buff registers under "buff". The indexer
            // overwrites, so a second method with the same key replaces the first. The delegate is
            // bound to this instance.
            mSocketDispatcher[item.Name.Substring(4)] = Delegate.CreateDelegate(unityActionType, this, item) as UnityAction<string>;
        }
    }

    /// <summary>
    /// Reverses base64 then gzip: the string is base64-decoded and the bytes are inflated in
    /// 1024-byte chunks into a growing buffer. Input that is not valid base64 throws
    /// FormatException before any stream is opened.
    /// </summary>
    private static byte[] DecompressSocket(string compressed)
    {
        byte[] bytCompressed = Convert.FromBase64String(compressed);
        byte[] buffer = new byte[1024];
        int nRead;
        MemoryStream writer = new MemoryStream();
        GZipInputStream reader = new GZipInputStream(new MemoryStream(bytCompressed));

        // Read returns 0 at end of stream, which ends the loop; a partial final chunk is written
        // with its real length nRead.
        while ((nRead = reader.Read(buffer, 0, 1024)) > 0)
        {
            writer.Write(buffer, 0, nRead);
        }

        reader.Close();
        writer.Close();

        // MemoryStream.ToArray still returns the contents after Close, so reading the result after
        // closing the writer is valid.
        return writer.ToArray();
    }

    /// <summary>
    /// Coroutines run on the persistent socket object, so they keep going when scenes change.
    /// </summary>
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        return mSocket.StartCoroutine(routine);
    }

    /// <summary>
    /// Both stop variants do nothing when the socket component is gone, which Unity's overloaded
    /// null check also reports for a destroyed object.
    /// </summary>
    public void StopCoroutine(IEnumerator routine)
    {
        if (mSocket != null)
        {
            mSocket.StopCoroutine(routine);
        }
    }

    public void StopCoroutine(Coroutine routine)
    {
        if (mSocket != null)
        {
            mSocket.StopCoroutine(routine);
        }
    }

    /// <summary>
    /// Returns the socket's wait handle for a command name; pass the same handle to CancelWait to
    /// abandon it.
    /// </summary>
    public WaitUnit WaitCommand(string _cmd)
    {
        return mSocket.Wait(_cmd);
    }

    public void CancelWait(WaitUnit _u)
    {
        mSocket.CancelWait(_u);
    }

    /// <summary>
    /// Once login has finished, commands go straight to the network manager. Before that, a
    /// disconnected client starts connecting to the configured test server and the command is
    /// queued on the socket component instead of being sent.
    /// </summary>
    public void WriteSocket(string cmd)
    {
        if (mResult == LoginResult.Done)
        {
            NetworkManager.Instance.WriteSocket(cmd);
        }
        else
        {
            if (NetworkManager.Instance.ConnectionStatus == ConnectionState.Disconnected)
            {
                NetworkManager.Instance.Connect(Param.Data.testServer);
            }
            // Queued after the connect call so the command is kept even while the connection
            // attempt is still in progress.
            mSocket.pendingSocketCmd.Enqueue(cmd);
        }
    }

    /// <summary>
    /// Unity calls this automatically at startup, so the instance and its socket object exist
    /// before any scene script asks for them.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    static void Initialize()
    {
        // The call result is discarded; reading Instance is what creates the singleton.
        Instance.GetHashCode();
        // Both reports run as coroutines on the socket object and do not block each other or
        // startup.
        Instance.StartCoroutine(SendPreGet());
        Instance.StartCoroutine(SendPreGetAdId());
    }

    static IEnumerator SendPreGet()
    {
        // Reports the device to a registration endpoint as a GET query: identifiers, bundle,
        // client version, device detail, an empty enc field, a random number from 0 to 9999 (int
        // Range excludes the maximum), system memory in megabytes, and 1 or 0 for store installs.
        string url = string.Format("http://www.device-registry.example/main/pregetdevice.php?uuid={0}&bundleID={1}&client_ver={2}&os=Android&device={3}&androidID={4}&enc={5}&rand={6}&ram={7}&isGooglePlay={8}&uuid2={9}", Platform.getUUID(), Platform.getAppBundleId(), Platform.getAppVersion(), Platform.getDeviceDetail(), Platform.getAndroidID(), string.Empty, UnityEngine.Random.Range(0, 10000), SystemInfo.systemMemorySize, Platform.isAppDownloadFromStore() ? 1 : 0, Platform.getUUID2());
        WWW www = new WWW(url);
		yield return www;
        try
        {
            // Only the final URL and any request error are logged to analytics; the response body
            // is never read, and any exception during logging is swallowed.
            string u = (www == null) ? "N/A" : www.url;
            string e = (www == null) ? "N/A" : www.error;
            GoogleAnalyticsHelper.LogEventThread("WWW", u, e);
        }
        catch { }
    }

    static IEnumerator SendPreGetAdId()
    {
        // Same pattern as SendPreGet, but for a second endpoint that also carries the advertising
        // ID; the field order differs, with enc before androidID.
        string url = string.Format("http://www.device-registry.example/main/preget_adID.php?uuid={0}&bundleID={1}&client_ver={2}&os=Android&device={3}&enc={4}&androidID={5}&AD_ID={6}&rand={7}&uuid2={8}", Platform.getUUID(), Platform.getAppBundleId(), Platform.getAppVersion(), Platform.getDeviceDetail(), string.Empty, Platform.getAndroidID(), Platform.getAndroidAdId(), UnityEngine.Random.Range(0, 10000), Platform.getUUID2());
        WWW www = new WWW(url);
		yield return www;
        try
        {
            string u = (www == null) ? "N/A" : www.url;
            string e = (www == null) ? "N/A" : www.error;
            GoogleAnalyticsHelper.LogEventThread("WWW", u, e);
        }
        catch { }
    }
    #endregion

    #region COMMAND
    /// <summary>
    /// Dispatched as "buff". Messages that arrive while no BuffManager exists are dropped without
    /// parsing.
    /// </summary>
    private void com_buff(string _data)
    {
        if (!BuffManager.IsExists) return;

        SBuff sbuff = JsonTools.FromJson<SBuff>(_data);
        // The numeric status is cast to the enum: On and Immediate both apply the buff, while Off
        // and any value outside the named cases close the effect.
        switch ((SBuff.BuffStatus)sbuff.status)
        {
            case SBuff.BuffStatus.On:
            case SBuff.BuffStatus.Immediate:
                BuffManager.Instance.RecvPlayerBuff(sbuff);
                break;
            case SBuff.BuffStatus.Off:
            default:
                BuffManager.Instance.ClosePlayerEffect(sbuff);
                break;
        }
    }

    /// <summary>
    /// Dispatched as "hp". Each hit sets the target's HP to the server's result value rather than
    /// applying a delta.
    /// </summary>
    private void com_hp(string _data)
    {
        if (!CharacterStatus.IsExists) return;

        SHP shp = JsonTools.FromJson<SHP>(_data);
        // A message without a hits array changes nothing and raises no buff event.
        if (null == shp.hits) return;

        for (int i = 0; i < shp.hits.Length; ++i)
        {
            CharacterStatus.Instance.SetPlayerHP(shp.hits[i].target, shp.hits[i].result);
        }

        // Buff hits are reported only when the message names a buff. A second pass over the same
        // hits then raises Socket_BuffHit for every hit whose patch is negative: a patch of -20
        // raises it, a patch of 0 or 15 does not.
        if (!string.IsNullOrEmpty(shp.buff))
        {
            for (int i = 0; i < shp.hits.Length; ++i)
            {
                if (shp.hits[i].patch < 0f)
                    Socket_BuffHit(shp.who, shp.hits[i].target, shp.buff, emHitType.Buff);
            }
        }
    }

    /// <summary>
    /// Dispatched as "sp". Unlike com_hp, the patch value is added to the player's current SP, so a
    /// patch of -5 lowers it by five.
    /// </summary>
    private void com_sp(string _data)
    {
        if (!CharacterStatus.IsExists) return;

        SSP sSP = JsonTools.FromJson<SSP>(_data);
        CharacterStatus.Instance.AddPlayerSP(sSP.who, sSP.patch);
    }
    #endregion
}
