/*
 * Holds one part of the client's shared state as fields only: a string-keyed dispatch table and
 * socket reference, flags for the current match, lobby collections (roles, items, mail, missions,
 * friends, news), and social, clan, shop and mall data. The public Action fields are the hooks
 * through which the rest of the class reports socket results to subscribers.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Ixvirex;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Ixvirex.UI.Lobby;
using UnityEngine.Networking;
using DG.Tweening;
using Ixvirex.UI.Lobby.SocialUtility;

using Ixvirex.Iap;

public partial class ClientData
{
    #region socket dispatcher

    private const string HAS_RATED_FLAG = "playerprefs_has_rated";

    /// <summary>
    /// Being readonly, the dictionary reference itself can only be set at declaration or in a
    /// constructor; its entries can still be added and removed afterwards.
    /// </summary>
    private readonly Dictionary<string, UnityAction<string>> mSocketDispatcher;

    private readonly Socket mSocket;

    private LobbyNoticeSystem mLobbyNoticeSystem;

    private RoleData mBattleRole;

    #endregion

    #region status

    /// <summary>
    /// A public mutable field, so any caller can swap the whole dictionary; code holding the old
    /// reference keeps seeing the old contents.
    /// </summary>
    public Dictionary<int, EntityBulletUnit> EntityBulletCollect;
    public bool IsShowFpsPing = false; //如果設為FALSE,FPS和PING就不會被顯示

    public bool IsDrawShootingLIne = true;
    public csThreadTestSet ThreadTesting;

    public RoomData GameRoom;

    #region Target Tracking

    //----------------------------

    public bool TargetEffectActive = false;


    #region Loading Map With Play Effect State

    /// <summary>
    /// Private counters and flags default to 0, null and false until assigned, so this group starts
    /// in a not-loading state.
    /// </summary>
    private int mLoadedCount;

    private string mPreloadingMap;

    private bool mPreloadCancleFlag;

    public GameStatus GameStatus;

    #endregion

    #endregion

    #region For Match Data Sync

    public Dictionary<int /* PID */, PlayerKD> GameKD;

    public Action<int, int, string, emHitType> Socket_BuffHit; // 接收 - 打到敵人的訊息

    public Action<string> Socket_Message; // 接收 - server log 中繼


    #region For Response Location State

    private bool mIsLocating;

    #endregion

    #region mIsServerNeedHitResult

    private bool mIsServerNeedHitResult;

    #endregion

    //---------------------------------戰鬥中----------------------------------------

    public SFinal Final;

    public SGameFinish GameFinish;

    public SGameSweep GameSweep;

    public SLevelUP LevelUP;

    #region Status - Match

    /// <summary>
    /// Public delegate fields, not events: any caller can overwrite them with =, dropping other
    /// subscribers, and invoking one that is still null throws NullReferenceException, so callers
    /// use a null check or ?.Invoke.
    /// </summary>
    public Action<ChangeRoundData> Socket_ChangeRound;

    public Action<BasePointData> Socket_BasePoint;

    public Action<EscortTargetData> Socket_EscortTarget;

    public Action<EscortStateData> Socket_EscortState;

    public Action<OccupyPointData> Socket_CapturePoint;

    public Action<OccupyStateData> Socket_CapturePointState;

    public Action<OccupyFreezeStart> Socket_CaptureFreezeStart;

    public Action<OccupyFreezeEnd> Socket_CaptureFreezeEnd;

    #endregion

    #endregion

    #region GamePlay

    private bool mNeedShowRatingDialog = false;

    #endregion

    /// <summary>
    /// Static, so the value is shared by every ClientData instance and is not reset when a new
    /// instance is created.
    /// </summary>
    public static bool ShowLobbyDetail = true;

    public static bool PeriodPing = true;

    /// <summary>
    /// A uint with no initializer, so it reads 0 until first assigned.
    /// </summary>
    private uint mLastRequestedMailId;

    #endregion

    #region lobbyData

    /// <summary>
    /// These readonly collections keep one fixed instance each, so code holding a reference to one
    /// sees later changes to its contents.
    /// </summary>
    private readonly Dictionary<string, RoleData> mRoles;
    private readonly Dictionary<string, ItemData> mBackpack;
    private readonly StageDataDictionary mStages;
    private readonly Dictionary<uint, MailData> mMails;
    private readonly Dictionary<string, MissionData> mMissions;

    private readonly Dictionary<string, FriendData> mFriends;
    private readonly Dictionary<string, FbFriendData> mFbFriends;

    private readonly Dictionary<string, bool> mToggle;

    private readonly Dictionary<string, RoleData> mTrialRoles;

    //遊戲內新聞

    private readonly List<NewsData> mNewsData;
    private readonly List<NewsData> mNewsDataV2;

    private UserDataUnit mUserData;
    private LeaderboardData mLeaderBoardData;

    /// <summary>
    /// Defaults to TimeSpan.Zero until assigned, so any arithmetic with it before then adds
    /// nothing.
    /// </summary>
    private TimeSpan mServerTimeSpan;

    #region Social

    //      online
    private List<SocialPlatform> mGID_BindList;

    public Action<SocialPlatform> Event_BindInfo;
    public Action<string> Event_UnBindInfo;

    public Action<List<SocialPlatform>> Event_GID_Info;

    public Action Event_UpdateFbCanInvite;

    public FacebookData FbData;
    //      offline

    public int ShowFriendCount;

    #region FB invite otherPlayer

    public Action<List<IRewardItem>> Event_ShowFBInviteRewards;
    private List<IRewardItem> mFBInviteRewardList;
    public int CompanyInviteRequest;

    #endregion

    public int WeaponMaterialGot;

    public bool CanAskWeaponMaterial;
    public int FriendCount;

    #endregion

    #region Clan

    private List<GuildMemberData> mGuildMemberList;
    private GuildUnit mGuildDetail;

    #endregion

    //Character Config - Mall
    private readonly Dictionary<string, CashItemData> mCashItems;

    #region mystore

    public Action Event_OnWeaponExchange;

    #endregion;


    #region Shop

    public Action Event_OnUseItem;

    public Action<Dictionary<string, object>> Event_OnUseVoucher;

    public Action<string, List<IRewardItem>> Event_ShowChestRewards;

    private string mUsedChestID;
    private string mRewardChestID;
    private List<IRewardItem> mChestRewardList;

    #endregion

    #region Menu Simple Userdata Rank

    public LobbySimpleRankData MySimpleRankData;

    #endregion

    #region Attendance

    public int UnreadMail;

    /// <summary>
    /// Keyed by int, so adding a key that already exists through Add throws, while the indexer
    /// replaces the old entry.
    /// </summary>
    private readonly Dictionary<int, AttendanceData> mAttendances;
    public string AttendancesJsonForTracking;

    private bool mHasGotTodayLoginReward;

    public bool IsBillDoublePrizeOnce;
    #endregion

    #region mission reward

    private List<IRewardItem> mMissionRewardList;
    public Action<List<IRewardItem>> Event_ShowMissionRewards;

    #endregion

    #endregion

    #region Mall

    private readonly Dictionary<int, List<MallItemData>> mMallItems;
    private readonly List<SkinData> mMallSkins;


    /// <summary>
    /// Values are doubles keyed by string; a lookup for a missing key through the indexer throws
    /// KeyNotFoundException, so TryGetValue avoids that.
    /// </summary>
    private readonly Dictionary<string, double> mFreeChestCD;
    public Action Event_OnMallRefresh;
    public Action Event_OnSkinExchange;
    public Action<int> Event_OnDiamondMallBuySuccess;
    public Action<int> Event_OnCoinMallBuySuccess;
    public Action Event_OnMallBuyFailed;

    public Action Event_OnRefreshFreeChestStatus;

    #endregion

    #region debug

    /// <summary>
    /// Initialized inline, unlike most list fields here, so it is never null right after
    /// construction.
    /// </summary>
    public List<ModeData> ModeDataList = new List<ModeData>();

    #endregion

    /// <summary>
    /// Credentials and login result stay null until assigned.
    /// </summary>
    private string mAccount;
    private string mPassword;
    private string mSessionKey;
    private LoginResult mResult;
}
