/*
 * Keeps the combat state of every player in a match and drives the scene objects built from it.
 * Players enter through the RegisterPlayer_co coroutine into a dictionary keyed by player ID and
 * into two team lists. Each PlayerStatus holds four CombatEnergy pools (HP, SP, shield and block),
 * a BuffTable of counters and modifiers, and links to its frame, model, weapon and ragdoll.
 * Character and weapon prefabs come from preloaded asset bundles through two lazily built
 * ResourceMap pools, and are recycled back into them when cleared. DamagePlayer passes each hit
 * through invincibility, shield, life-link, lock-blood and revive checks before it writes HP. In
 * single mode a nested SingleDamageManager turns hits and buffs into kills, kill types and
 * assists, and FixedUpdate counts down the local player's stun and respawn timers, while static
 * events announce registration, model, HP, shield, buff, death and kill changes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Ixvirex;
using Ixvirex.Role;
using VoiceChat;
using LocalDebug;

/*
 
擁有角色相關資料，資料來源大多來自Game Server
可查詢屬性包括：角色自己的資料、資源與操控物件的取得

 */

namespace Ixvirex
{

    /// <summary>
    /// Singleton component: Awake stores itself in mInstance and OnDestroy clears it, so the static
    /// helpers and nested classes that go through Instance work only while one live CharacterStatus
    /// exists.
    /// </summary>
    public class CharacterStatus : MonoSingletonBase<CharacterStatus>
    {

        /// <summary>
        /// Plain record of one buff held by a player: buff ID, sender player ID and duration.
        /// GetBuffList reads arrays of these from BuffManager and keeps only the entries with a
        /// non-empty ID.
        /// </summary>
        public class BuffData
        {
            string mBuffID;         // 此次獲得的適用BuffID
            int mSenderID;          // 來源ID
            float mDuration;        // 持續時間

            public string BuffID { get { return mBuffID; } set { mBuffID = value; } }
            public int SenderID { get { return mSenderID; } set { mSenderID = value; } }
            public float Duration { get { return mDuration; } set { mDuration = value; } }
        }

        #region BuffTable

        /// <summary>
        /// Per-player buff state as two lists indexed by casting an enum to int: one float modifier
        /// per ParamType and one byte counter per BuffStatus. Each member's int value must fall
        /// inside its list, which Init sizes from the enum's name count.
        /// </summary>
        public class BuffTable
        {
            // 成員
            protected List<float> ParamTypeList = new List<float>();
            /// <summary>
            /// One byte per BuffStatus. Stacking buffs count up and down in it through
            /// PlayerStatus.AddBuffStatusFlag, and any value above zero counts as active.
            /// </summary>
            protected List<byte> StatusFlagList = new List<byte>();

            /// <summary>
            /// Running Init here means a new table already has a zero modifier and a zero counter
            /// for every enum member.
            /// </summary>
            public BuffTable()
            {
                Init();
            }

            /// <summary>
            /// Clears and refills both lists with one zero per enum name, so calling it again
            /// resets all buff state on the table. The shown ParamType has eight names, so
            /// ParamTypeList gets eight 0f entries.
            /// </summary>
            public void Init()
            {
                // 效果屬性初始化
                ParamTypeList.Clear();
                // The count comes from the enum itself, so a member added to ParamType gets its
                // own slot without further changes here.
                for (int i = 0; i < System.Enum.GetNames(typeof(ParamType)).Length; i++)
                {
                    ParamTypeList.Add(0f);
                }

                // 旗標開關初始化
                StatusFlagList.Clear();
                for (int i = 0; i < System.Enum.GetNames(typeof(BuffStatus)).Length; i++)
                {
                    StatusFlagList.Add(0);
                }
            }

            /// <summary>
            /// Replaces both lists with new copies of the source's lists, so later changes to
            /// either table do not show in the other. The source must not be null.
            /// </summary>
            public void Clone(BuffTable _src)
            {
                ParamTypeList = new List<float>(_src.ParamTypeList);
                StatusFlagList = new List<byte>(_src.StatusFlagList);
            }

            /// <summary>
            /// Active means a counter above zero, whether the counter was set once as an on/off
            /// flag or stacked by several applies.
            /// </summary>
            public bool HasBuff(BuffStatus _buffType)
            {
                return (StatusFlagList[(int)_buffType] > 0);
            }

            public byte GetFlag(BuffStatus _buffType)
            {
                return StatusFlagList[(int)_buffType];
            }

            /// <summary>
            /// The int is cast to byte. In the default unchecked context, values outside 0..255
            /// wrap; 256 would be stored as 0.
            /// </summary>
            public void SetFlag(BuffStatus _buffType, int _value)
            {
                StatusFlagList[(int)_buffType] = (byte)_value;
            }

            public float GetParam(ParamType _paramType)
            {
                return ParamTypeList[(int)_paramType];
            }

            public void SetParam(ParamType _paramType, float _value)
            {
                ParamTypeList[(int)_paramType] = _value;
            }

            /// <summary>
            /// Only positive modifiers count as changed, so a negative modifier such as -0.2 on
            /// Speed reports false.
            /// </summary>
            public bool HasParamChanged(ParamType _paramType)
            {
                return ParamTypeList[(int)_paramType] > 0f;
            }
        }
        #endregion

        public delegate void BatchExecMethod(int _playerID);

        /// <summary>
        /// Seconds a dead body stays. KillPlayer uses it as the single-mode respawn countdown, and
        /// InitEnergy uses it as the maximum of the block (SBP) pool.
        /// </summary>
        public const float DIED_STAY_TIME = 10f;

        #region 靜態
        /// <summary>
        /// Each static event starts with an empty delegate, so Start and OnEnergyChange can raise
        /// them directly when nothing has subscribed. Because they are static, subscriptions
        /// outlive any one CharacterStatus instance.
        /// </summary>
        public static event System.Action Event_CharacterStatusComplete = delegate { };
        public static event System.Action<int> Event_RoleModelChanged = delegate { };
        public static event System.Action<int, PlayerStatus.AliveState> Event_RoleAliveChanged = delegate { };
        public static event System.Action<int, float> Event_RoleHpChanged = delegate { };
        /// <summary>
        /// Arguments are murderer ID, victim ID, hit type and the signed damage. Damage is
        /// negative, and on the normal path it is the amount left after shields but before
        /// life-link scaling.
        /// </summary>
        public static event System.Action<int, int, emHitType, float> Event_RoleDamaged = delegate { };
        public static event System.Action<int, BuffStatus, bool> Event_RoleBuffChanged = delegate { };
        public static event System.Action<int, int> Event_RoleKilled = delegate { };
        /// <summary>
        /// Raised by KillPlayer only when kill types were supplied, which in this class happens on
        /// the single-mode kill path of SingleDamageManager.
        /// </summary>
        public static event System.Action<int, int, KillType[]> Event_BroadCastKill = delegate { };
        /// <summary>
        /// Carries the killer's serial kill count and whether the kill was a headshot. It is raised
        /// only when the killer is maintained by this client.
        /// </summary>
        public static event System.Action<int, bool> Event_UserKillSomeone = delegate { };
        public static event System.Action Event_UserAssist = delegate { };

        public static event System.Action<int> Event_MyRoleRegistered = delegate { };
        public static event System.Action<int> Event_RoleRegistered = delegate { };
        public static event System.Action<int, int, bool> Event_RoleTeamChanged = delegate { };
        /// <summary>
        /// The first argument is true when ActivePlayerShield switches a pool on and false for
        /// later changes from OnEnergyChange. The last argument is the normalized shield for SEP or
        /// the raw block count for SBP.
        /// </summary>
        public static event System.Action<bool, int, int, float> Event_RoleShieldChanged = delegate { };
        #endregion
        #region protected
        /// 角色被擊後，停留時間 10s
        public float DieStayTime = DIED_STAY_TIME;     //死屍的停滯時間（目前都設10秒）

        /// <summary>
        /// Set by RegisterPlayer_co when a status marked IsMine is registered. Until then it holds
        /// the int default of 0, and lookups by MinePlayerID find nothing unless a player is
        /// registered under ID 0.
        /// </summary>
        private int mMinePlayerID;    // 自己的PlayerID
        /// <summary>
        /// Lower bound applied by GetDefenceAdjusting. It is not assigned in this class, so it
        /// keeps its default of 0f and the defence multiplier never drops below zero.
        /// </summary>
        private float mMinDefenceParam;

        /// <summary>
        /// Both team lists hold the same PlayerStatus objects as Table. They are filled only for
        /// team 1 or 2 at registration, so a player with any other team is in Table but in neither
        /// list.
        /// </summary>
        protected List<PlayerStatus> mTeam1Tables = new List<PlayerStatus>();
        protected List<PlayerStatus> mTeam2Tables = new List<PlayerStatus>();
        /// <summary>
        /// Backing field for ModelTable. It stays null until the first access through the property
        /// builds the pool.
        /// </summary>
        protected ResourceMap<CharacterOperator> mModelTable;
        protected ResourceMap<WeaponOperator> mWeaponTable;
        #endregion
        #region private

        /// <summary>
        /// Created only in Awake and only in single mode. DamagePlayer uses it under the same
        /// single-mode test, and OnDestroy checks it for null.
        /// </summary>
        SingleDamageManager mSingleDamageManager;
        #endregion

        #region properties
        /// <summary>
        /// 受致命傷後的稍微血
        /// </summary>
        [HideInInspector]
        public float ReviveHP = 0.5f;

        // 對外屬性
        /// <summary>
        /// MinePlayerID
        /// </summary>
        public int MinePlayerID { get { return mMinePlayerID; } }
        /// <summary>
        /// 自己的隊別
        /// </summary>
        private int mMyTeam
        {
            // Team of the local player, or 0 when the local player is not yet in Table.
            get { return GetPlayerTeam(MinePlayerID); }
        }
        /// <summary>
        /// Reads through the singleton, so a live CharacterStatus is needed.
        /// </summary>
        public static int MyTeam { get { return MonoSingletonBase<CharacterStatus>.Instance.mMyTeam; } }

        ///	是否
        public static bool IsMe(int _rid)
        {
            // Compares against ClientData's GameRoom.Rid rather than MinePlayerID, so it answers
            // correctly even before the local player is registered here.
            return MonoSingletonBase<CharacterStatus>.Instance.mIsMe(_rid);
        }

        ///	是否 AI
        public static bool IsClientAI(int _playerID)
        {
            // Returns false when there is no instance or the ID is not registered, so unknown
            // players never count as client AI.
            if (Instance == null) return false;

            PlayerStatus playerStatus = null;
            if (!Instance.Table.TryGetValue(_playerID, out playerStatus)) return false;

            return playerStatus.IsClientAI;
        }

        /// <summary>
        /// Master lookup from player ID to status. It is created in Awake and emptied by
        /// RemoveAllPlayer, and every per-player query below goes through it by way of
        /// GetPlayerStatus.
        /// </summary>
        public Dictionary<int, PlayerStatus> Table { get; protected set; }
        public List<PlayerStatus> Team1Tables { get { return mTeam1Tables; } }
        public List<PlayerStatus> Team2Tables { get { return mTeam2Tables; } }

        /// <summary>
        /// The pool is built on first use with LoadCharacterAsset as its loader, so the first
        /// LoadRes for a key instantiates from a bundle. RemoveAllPlayer's Clear also goes through
        /// this getter and builds an empty pool if none existed.
        /// </summary>
        protected ResourceMap<CharacterOperator> ModelTable
        {
            get
            {
                if (mModelTable == null)
                {
                    mModelTable = new ResourceMap<CharacterOperator>(LoadCharacterAsset);
                }
                return mModelTable;
            }
        }

        /// <summary>
        /// Same lazy pool for weapons, keyed by weapon item ID and loaded through LoadWeaponAsset.
        /// </summary>
        protected ResourceMap<WeaponOperator> WeaponTable
        {
            get
            {
                if (mWeaponTable == null)
                {
                    mWeaponTable = new ResourceMap<WeaponOperator>(LoadWeaponAsset);
                }
                return mWeaponTable;
            }
        }
        #endregion
        #region Loader

        /// <summary>
        /// 載入角色資源
        /// </summary>
        /// <param name="_modelID">_modelID = GetModelPath(ModelName, ModelSkin);</param>
        /// <returns></returns>
        private CharacterOperator LoadCharacterAsset(string _modelID)
        {
            // Loader behind ModelTable. The bundle name is "role/" plus the model ID with any
            // "_RagDoll" removed, while the asset is loaded by the full ID. For "A_B_RagDoll" it
            // reads bundle "role/A_B" and asset "A_B_RagDoll", so a ragdoll shares the bundle of
            // its living model.
            UnityEngine.AssetBundle bundle;
            string assetName = string.Format("role/{0}", _modelID);
            if (assetName.EndsWith("_RagDoll"))
            {
                assetName = assetName.Replace("_RagDoll", string.Empty);
            }

            // AssetMan is only asked for an already loaded bundle. When the bundle is missing, the
            // method logs and returns null, and the caller has to handle a null operator.
            if (AssetMan.TryGetAsset(assetName, out bundle) && bundle != null)
            {
                GameObject obj = bundle.LoadAsset(_modelID, typeof(GameObject)) as GameObject;
                if (obj == null)
                {
                    DebugHelper.LogErrorFormat("沒有對應的Asset物件：{0}", _modelID);
                    return null;
                }else
                {
                    // Each load makes a new instance named after the model ID, which ClearModel
                    // later uses as the recycle key through gameObject.name.
                    GameObject operatorObj = Instantiate(obj);
                    operatorObj.name = _modelID;
					Tools.ResetShaders(operatorObj);

					CharacterOperator oper = operatorObj.GetComponent<CharacterOperator>();
                    // A prefab without CharacterOperator is logged as an error but still gets a
                    // bare component added, so the pool receives a non-null operator.
                    if (oper == null)
                    {
                        DebugHelper.LogErrorFormat("{0}的CharacterOperator is null", _modelID);
                        oper = operatorObj.AddComponent<CharacterOperator>();
                    }

                    return oper;
                }
            }
            else
            {
                DebugHelper.LogErrorFormat("Asset {0} have not been preloaded. , modelID: {1}", assetName, _modelID);
                return null;
            }
        }

        /// <summary>
        /// 載入武器資源(需先透過facotry載入)
        /// </summary>
        /// <param name="_weaponID"></param>
        /// <returns></returns>
        private WeaponOperator LoadWeaponAsset(string _weaponID)
        {
            // Loader behind WeaponTable. The weapon item ID is looked up in Data.Item, and its
            // 模型3D外觀 field names both the bundle ("weapon/" plus the field) and the asset inside
            // it.
            Data_Item weaponData;
            if (!Data.Item.TryGet(_weaponID,  out weaponData) || weaponData == null) {
                DebugHelper.LogErrorFormat("無法取得{0}的weaponData" , _weaponID);
                return null;
            }

            AssetBundle bundle;
            if (!AssetMan.TryGetAsset(string.Format("weapon/{0}", weaponData.模型3D外觀), out bundle) || bundle == null)
            {
                DebugHelper.LogErrorFormat("Asset {0} have not been preloaded.", string.Format("weapon/{0}", weaponData.模型3D外觀));
                return null;
            }

            GameObject obj = bundle.LoadAsset<GameObject>(weaponData.模型3D外觀);
            if (obj == null)
            {
                DebugHelper.LogErrorFormat("沒有對應的Asset物件：{0}", weaponData.模型3D外觀);
                return null;
            }
            else
            {
                GameObject operatorObj = Instantiate(obj);
                // The instance is named after the model field, not the weapon ID, and ClearModel
                // and SetWeapon recycle by this name.
                operatorObj.name = weaponData.模型3D外觀;
	            Tools.ResetShaders(operatorObj);
	            WeaponOperator oper = operatorObj.GetComponent<WeaponOperator>();
                if (oper == null)
                {
                    // As with characters, a missing WeaponOperator is logged and a bare one is
                    // added so a non-null operator is still returned.
                    DebugHelper.LogErrorFormat("{0}的WeaponOperator is null", _weaponID);
                    oper = operatorObj.AddComponent<WeaponOperator>();
                }

                return oper;
            }
        }
        #endregion
        /// <summary>
        /// 角色狀態資料集合(多人用)
        /// </summary>
        public class PlayerStatus : UnitStatus , ILockableTarget , IInteractableObj
        {
            /// <summary>
            /// Index constants for mEnergyList: HP, SP, shield (SEP) and block (SBP). TOTAL is the
            /// array length and the upper bound checked by every energy accessor of PlayerStatus.
            /// </summary>
            public class EnergyType
            {
                public const int HP = 0;
                public const int SP = 1;
                public const int SEP = 2;   // 護盾
                public const int SBP = 3;   // 防禦
                public const int TOTAL = 4;
            }

            /// <summary>
            /// Only ALIVE counts as alive. QuickRespawn makes UpdatePlayerStatus zero the respawn
            /// timer and, in single mode, respawn on the next fixed step without waiting.
            /// </summary>
            public enum AliveState
            {
                ALIVE,
                DIED,
                // 不需要等待時間直接復活
                QuickRespawn
            }

            /// <summary>
            /// mIsStan is derived, not set directly: the stanTime setter recomputes it whenever the
            /// time changes.
            /// </summary>
            bool mIsStan;
            float mStanTime;

            // 能量資料陣列
            // mEnergyList[EnergyType]
            CombatEnergy[] mEnergyList = new CombatEnergy[EnergyType.TOTAL];

            /// <summary>
            /// Kill streak stored in an IntCode and read and written through SerialKill's Value.
            /// SingleDamageManager raises it on kills and resets it to 0 when this player is
            /// killed.
            /// </summary>
            global::IntCode mSerialKillCount = new global::IntCode(0);

            // LifeLink 生命連結，Key = Murder playerId , value = damage reduce scale
            Dictionary<int, float> mLifeLinkDict = new Dictionary<int, float>();

            /// <summary>
            /// Every status gets a fresh BuffTable and is marked as a character unit. The energy
            /// array still holds only nulls here, so CreatePlayerStatus, which also calls
            /// InitEnergy, is the path that gives usable pools.
            /// </summary>
            public PlayerStatus()
            {
                Buff = new BuffTable();
                mUnitType = emUnitType.Character;
            }

           #region public properties

            /// <summary>
            /// Normalized HP from the CombatEnergy, or 0 when the pool was never created. The local
            /// UI and Event_RoleHpChanged use this fraction rather than the raw HP.
            /// </summary>
            public float Blood
            {
                get
                {
                    return (mEnergyList[EnergyType.HP] == null) ? 0f :
                        mEnergyList[EnergyType.HP].normalized;
                }
            }

            /// <summary>
            /// Normalized SP, 0 without a pool, shown on the local SP bar.
            /// </summary>
            public float Stamina
            {
                get
                {
                    return (mEnergyList[EnergyType.SP] == null) ? 0f :
                        mEnergyList[EnergyType.SP].normalized;
                }
            }

            /// <summary>
            /// Normalized shield, 0 without a pool, carried by Event_RoleShieldChanged for SEP.
            /// </summary>
            public float Shield
            {
                get
                {
                    return (mEnergyList[EnergyType.SEP] == null) ? 0f :
                        mEnergyList[EnergyType.SEP].normalized;
                }
            }

            /// <summary>
            /// Unlike the other three, Block returns the raw current value. It is the count that
            /// CheckShield lowers by one per absorbed hit.
            /// </summary>
            public float Block
            {
                get
                {
                    return (mEnergyList[EnergyType.SBP] == null) ? 0f :
                        mEnergyList[EnergyType.SBP].GetCurrentValue();
                }
            }

            // 秒數
            public float Impulse { get; set; }

            // 秒數
            public float RespawnTime { get; set; }

            /// <summary>
            ///   是否為玩家控制物件
            /// </summary>
            public bool IsMine { get; set; }
            /// <summary>
            ///   是否為AI友軍
            /// </summary>
            public bool IsPartner { get; set; }

            /// <summary>
            ///   是否由玩家掌控
            /// </summary>
            public bool IsMaintainByMine { get { return IsMine || IsPartner; } }

            /// <summary>
            /// Set by SetPlayerFreeze, including by OnStageTimeUp for the local player. Inside this
            /// class it is only read back by IsPlayerFreeze.
            /// </summary>
            public bool IsFreeze { get; set; }

            public bool IsClientAI { get; set; }


            /// <summary>
            /// Another name for the inherited Rid, so PlayerID and Rid always read and write the
            /// same value.
            /// </summary>
            public int PlayerID
            {
                get
                {
                    return Rid;
                }
                set
                {
                    Rid = value;
                }
            }

            /// <summary>
            /// Kills since this player's last death in single mode. KillPlayer also receives it as
            /// the streak length for the local best-streak record.
            /// </summary>
            public int SerialKill { get { return mSerialKillCount.Value; } set { mSerialKillCount.Value = value; } }

            /// <summary>
            ///   物件預查表中的CharacterID
            /// </summary>
            public string CharacterID { get; set; }
            /// <summary>
            /// ModelName and ModelSkin combine into the "name_skin" pool key used by SetPlayerModel
            /// and SetRagdoll. Both must be non-empty, or SetPlayerModel does nothing.
            /// </summary>
            public string ModelName { get; set; }
            public string ModelSkin { get; set; }
            public string WeaponID { get; set; }

            /// <summary>
            /// Read-only view of the inherited mAliveState. Changes go through SetAliveState.
            /// </summary>
            public AliveState Alive
            {
                get
                {
                    return mAliveState;
                }
            }

            public override bool IsAlive
            {
                get
                {
                    return Alive == AliveState.ALIVE;
                }
            }

            /// <summary>
            /// Raises Event_RoleAliveChanged only on a real change, so setting the same state twice
            /// is silent. This changes only the data; CharacterStatus.SetAliveState also updates
            /// the frame, controller, display and ragdoll.
            /// </summary>
            public override void SetAliveState(AliveState _aliveState)
            {
                if (mAliveState != _aliveState)
                {
                    mAliveState = _aliveState;

                    if (Event_RoleAliveChanged != null)
                    {
                        Event_RoleAliveChanged.Invoke(PlayerID, mAliveState);
                    }
                }
            }

            public bool IsStan
            {
                get
                {
                    return mIsStan;
                }
            }
            /// <summary>
            /// Setting a positive time starts a stun and zero or less ends it. UpdatePlayerStatus
            /// subtracts fixedDeltaTime each step: from 0.05 with steps of 0.02 it goes 0.03, 0.01,
            /// -0.01, and the stun ends on the third step.
            /// </summary>
            public float stanTime
            {
                get
                {
                    return mStanTime;
                }
                set
                {
                    if (mStanTime != value)
                    {
                        mStanTime = value;
                        mIsStan = (0f < mStanTime);
                    }
                }
            }
            /// <summary>
            /// The Unity CharacterController, enabled on ALIVE and disabled on DIED by
            /// CharacterStatus.SetAliveState.
            /// </summary>
            public UnityEngine.CharacterController CharacterCtrl { get; set; }
            public NetworkFrame Frame { get; set; }
            /// <summary>
            /// The pooled model and weapon instances currently in use. ClearModel returns both to
            /// their pools and nulls them.
            /// </summary>
            public CharacterOperator CharacterOper { get; set; }
            public WeaponOperator WeaponOper { get; set; }

            //角色身上的GameObject
            public GameObject Owner { get; set; }
            public VoiceChatPlayer Chat { get; set; }

            /// <summary>
            /// 若為自己，為我方的ragDoll
            /// 若為別人，為對手的ragDoll
            /// </summary>
            public CharacterOperator RagDoll { get; set; }
            /// <summary>
            /// Point where the last hit landed. Together with Impulse it sets the force SetRagdoll
            /// applies to the ragdoll on death.
            /// </summary>
            public Vector3 HitPoint { get; set; }

            #endregion

            #region public Methods

            /// <summary>
            /// Returns the weapon and then the character model to their pools under their
            /// GameObject names, after clearing them. The animator is cleared first and the model
            /// is detached from its parent, so a pooled model no longer follows the Owner. When the
            /// singleton is gone, the references are still dropped but nothing is recycled.
            /// </summary>
            public void ClearModel()
            {
                if (WeaponOper != null)
                {
                    WeaponOper.Clear();
                    if (MonoSingletonBase<CharacterStatus>.Instance != null)
                    {
                        MonoSingletonBase<CharacterStatus>.Instance.WeaponTable.RecycleRes(WeaponOper.gameObject.name, WeaponOper);
                    }
                    WeaponOper = null;
                }
                if (CharacterOper != null)
                {
                    if (Frame != null)
                    {
                        Frame.ClearAnimator();
                    }
                    CharacterOper.Clear();
                    CharacterOper.gameObject.transform.parent = null;
                    if (MonoSingletonBase<CharacterStatus>.Instance != null)
                    {
                        MonoSingletonBase<CharacterStatus>.Instance.ModelTable.RecycleRes(CharacterOper.gameObject.name, CharacterOper);
                    }
                    CharacterOper = null;
                }
            }

            /// <summary>
            /// Clears and detaches the ragdoll model. Its GameObject is destroyed only when it has
            /// a RagDollPt. The weapon is told to leave ragdoll mode even when there was no
            /// character ragdoll.
            /// </summary>
            public void ClearRagDoll()
            {
                if (RagDoll != null)
                {
                    RagDoll.Clear();
                    RagDoll.gameObject.transform.parent = null;
                    if (RagDoll.RagDollPt != null)
                    {
                        Destroy(RagDoll.gameObject);
                    }
                    RagDoll = null;
                }
                if (WeaponOper != null)
                {
                    WeaponOper.ClearRagDoll();
                }
            }

            /// <summary>
            /// Fills only the null slots, so calling it again keeps existing values. HP and SP are
            /// built with 100f; shield and block are built with 0f and then given maximums of 100
            /// and DIED_STAY_TIME.
            /// </summary>
            public void InitEnergy()
            {
                if (mEnergyList == null)
                {
                    mEnergyList = new CombatEnergy[EnergyType.TOTAL];
                }

                //	0 HP , 1 SP , 2 SEP (護盾) , 3 SBP (防禦)
                for (int i = 0; i < EnergyType.TOTAL; i++)
                {
                    if (mEnergyList[i] == null)
                    {
                        switch (i)
                        {
                            // Slots 0 and 1 share the default label, so HP, SP and any other index
                            // get the same 100f pool.
                            case 0:
                            case 1:
                            default:
                                mEnergyList[i] = new CombatEnergy(100f);
                                break;
                            case 2:
                                mEnergyList[i] = new CombatEnergy(0f);
                                mEnergyList[i].SetMaxValue(100f);
                                break;
                            case 3:
                                mEnergyList[i] = new CombatEnergy(0f);
                                mEnergyList[i].SetMaxValue(DIED_STAY_TIME);
                                break;
                        }
                    }
                }
            }

            /// <summary>
            /// Returns 0 both for an index outside HP..TOTAL-1 and for a missing pool, so a caller
            /// cannot tell an empty pool from a bad type.
            /// </summary>
            public float GetCurEnergy(int _type)
            {
                if (_type < EnergyType.HP
                    || EnergyType.TOTAL <= _type)
                {
                    return 0f;
                }
                if (mEnergyList[_type] == null)
                {
                    return 0f;
                }
                return mEnergyList[_type].GetCurrentValue();
            }

            #region 角色能量

            /// <summary>
            ///   透過type , 設定當前能量值
            /// </summary>
            public bool SetCurEnergy(int _type, float _value)
            {
                // Returns the change flag from CombatEnergy, or false for a bad type or a missing
                // pool. The SetPlayer* wrappers use this flag to decide whether to call
                // OnEnergyChange.
                bool bChanged = false;
                if (_type < EnergyType.HP
                    || EnergyType.TOTAL <= _type)
                {
                    return bChanged;
                }
                if (mEnergyList[_type] == null)
                {
                    return bChanged;
                }

                bChanged = mEnergyList[_type].SetCurrentValue(_value);
                return bChanged;
            }

            /// <summary>
            /// Maximum of the pool, with the same 0 fallbacks as GetCurEnergy.
            /// </summary>
            public float GetMaxEnergy(int _type)
            {
                if (_type < EnergyType.HP
                    || EnergyType.TOTAL <= _type)
                {
                    return 0f;
                }
                if (mEnergyList[_type] == null)
                {
                    return 0f;
                }
                return mEnergyList[_type].GetMaxValue();
            }

            /// <summary>
            /// Same guards as SetCurEnergy, passing on the flag from SetMaxValue.
            /// </summary>
            public bool SetMaxEnergy(int _type, float _value)
            {
                bool bChanged = false;
                if (_type < EnergyType.HP
                    || EnergyType.TOTAL <= _type)
                {
                    return bChanged;
                }
                if (mEnergyList[_type] == null)
                {
                    return bChanged;
                }
                bChanged = mEnergyList[_type].SetMaxValue(_value);
                return bChanged;
            }

            /// <summary>
            /// Copies pool by pool, and only where both sides exist. A source shorter than TOTAL is
            /// ignored entirely.
            /// </summary>
            public void CloneEnergy(CombatEnergy[] _energyList)
            {
                if (_energyList == null || _energyList.Length < EnergyType.TOTAL)
                {
                    return;
                }

                for (int i = 0; i < EnergyType.TOTAL; i++)
                {
                    if (mEnergyList[i] != null && _energyList[i] != null)
                    {
                        mEnergyList[i].Clone(_energyList[i]);
                    }
                }
            }
            #endregion
            #region lock target
            /// <summary>
            /// Members used by lock-on targeting: this status reports itself as a player target,
            /// identified by PlayerID and aimed through its frame's chest and head points.
            /// </summary>
            public LockTargetType GetTargetType()
            {
                return LockTargetType.Player;
            }
            public bool IsTargetAlive()
            {
                return IsAlive;
            }
            public int TargetID()
            {
                return PlayerID;
            }
            public GameObject TargetGameObj()
            {
                return Owner;
            }
            /// <summary>
            /// Needs both a frame and a model; either one missing gives null.
            /// </summary>
            public UnityEngine.Transform TargetBody()
            {
                if (Frame == null)
                {
                    return null;
                }
                else
                {
                    return (CharacterOper == null) ? null : (CharacterOper.RoleChestPt);
                }
            }
            /// <summary>
            ///   能瞄準頭
            /// </summary>
            public UnityEngine.Transform TargetHead()
            {
                // Picks the pose-specific aim point from AddAimPoint for crouching or leaning
                // poses, falling back to RoleHeadPt when that point is unset. Any other pose uses
                // StandHead with the same fallback. DamagePlayer uses the result to place damage
                // numbers.
                if (CharacterOper == null || Frame == null)
                {
                    return null;
                }

                switch (Frame.CurRolePose)
                {
                    case RolePose.CrouchL:
                        return CharacterOper.AddAimPoint.CrouchLeft == null ? CharacterOper.RoleHeadPt : CharacterOper.AddAimPoint.CrouchLeft;
                    case RolePose.CrouchR:
                        return CharacterOper.AddAimPoint.CrouchRight == null ? CharacterOper.RoleHeadPt : CharacterOper.AddAimPoint.CrouchRight;
                    case RolePose.AgainstL:
                        return CharacterOper.AddAimPoint.AgainstLeft == null ? CharacterOper.RoleHeadPt : CharacterOper.AddAimPoint.AgainstLeft;
                    case RolePose.AgainstR:
                        return CharacterOper.AddAimPoint.AgainstRight == null ? CharacterOper.RoleHeadPt : CharacterOper.AddAimPoint.AgainstRight;
                    default:
                        return CharacterOper.AddAimPoint.StandHead == null ? CharacterOper.RoleHeadPt : CharacterOper.AddAimPoint.StandHead;
                }
            }
            public int GetTeam()
            {
                return this.Team;
            }
            #endregion

            #region lock interact
           

            /// <summary>
            /// Members used by the interaction system, where a registered player is a rescue target
            /// identified by its player ID as a string.
            /// </summary>
            public string GetItemID()
            {
                return PlayerID.ToString();
            }

            public InteractType GetItemType()
            {
                return InteractType.Rescue;
            }


            public GameObject GetItemObj()
            {
                return Owner;
            }

            /// <summary>
            /// A rescue is offered only for other players on the local player's team whose Owner is
            /// within 3 units of the local shoot point. A teammate 2.5 units away qualifies; one at
            /// exactly 3 does not, because the test is strict. When the shoot point cannot be read,
            /// the distance is measured from the world origin.
            /// </summary>
            public bool CanInteract()
            {
                if (IsMine) return false;

                if (Team != MyTeam) return false;

                return Vector3.Distance(Owner.transform.position, MonoSingletonBase<CharacterStatus>.Instance.GetLocalPlayerShootPoint()) < 3f;
            }


            /// <summary>
            /// Fixed hold time of 2 seconds for the interaction.
            /// </summary>
            public float GetInteractTime()
            {
                return 2f;
            }


            /// <summary>
            /// The local player is never listed, so no one is offered to rescue themselves.
            /// </summary>
            public void RegisterInteractItem()
            {
                if (IsMine) return;
                InteractionManager.Instance.AddInteractList(this);
            }


            /// <summary>
            /// Called from SetAliveState on death so the body leaves the interaction list.
            /// </summary>
            public void RemoveInteractItem()
            {
                if (IsMine) return;
                InteractionManager.Instance.RemoveInteractObj(this);
            }

            public void InteractInit()
            {

            }

            public void InteractSuccess()
            {
            }

            public void InteractCancel()
            {
            }


            #endregion

            #region Buff相關

            /// <summary>
            /// The buff accessors below forward to this status's BuffTable, so counters and
            /// modifiers live only there.
            /// </summary>
            public override bool HasBuff(BuffStatus _buffState)
            {
                return Buff.HasBuff(_buffState);
            }

            public override byte GetBuffStatusFlag(BuffStatus _buffState)
            {
                return Buff.GetFlag(_buffState);
            }

            public override void SetBuffStatusFlag(BuffStatus _buffState, int _value)
            {
                Buff.SetFlag(_buffState, _value);
            }

            /// <summary>
            /// Read, add and write back on a byte. A negative _value is cast to byte and wraps in
            /// the default unchecked context, so a count of 2 with -1 becomes 2 + 255 = 257, stored
            /// as 1. The net effect is a decrement.
            /// </summary>
            public override void AddBuffStatusFlag(BuffStatus _buffState, int _value)
            {
                byte buffStatus = Buff.GetFlag(_buffState);
                buffStatus += (byte)_value;
                Buff.SetFlag(_buffState, buffStatus);
            }

            /// <summary>
            ///   Buff效果數值
            /// </summary>
            /// <param name="_param"></param>
            /// <returns></returns>
            public override float GetStatusParam(ParamType _param)
            {
                return Buff.GetParam(_param);
            }

            public override void SetStatusParam(ParamType _param, float _value)
            {
                Buff.SetParam(_param, _value);
            }

            /// <summary>
            /// Modifiers accumulate as deltas, so applying a value and later adding its negative
            /// restores the previous modifier.
            /// </summary>
            public override void AddStatusParam(ParamType _param, float _value)
            {
                float paramValue = Buff.GetParam(_param);
                paramValue += _value;
                Buff.SetParam(_param, paramValue);
            }
            /// <summary>
            ///   生命連結
            /// </summary>
            /// <param name="_sender"></param>
            /// <param name="_value"></param>
            public void AddLifeLink(int _sender, float _value)
            {
                // Adds to the running total for one sender, keyed by the murderer's player ID. Two
                // additions of 0.2 from the same sender store 0.4.
                float lifeLink = GetLifeLink(_sender);
                lifeLink += _value;
                if (mLifeLinkDict.ContainsKey(_sender))
                {
                    mLifeLinkDict[_sender] = lifeLink;
                }
                else
                {
                    mLifeLinkDict.Add(_sender, lifeLink);
                }

            }
            /// <summary>
            ///   生命連結，若為0表示沒有生命連結
            /// </summary>
            /// <param name="_sender"></param>
            /// <returns></returns>
            public float GetLifeLink(int _sender)
            {
                // TryGetValue leaves 0 when the sender has no entry, so 0 means no life link with
                // that sender.
                float lifeLink = 0f;
                mLifeLinkDict.TryGetValue(_sender, out lifeLink);
                return lifeLink;
            }

            #endregion
            #endregion
        }

        /// <summary>
        /// Enum order sets each slot in ParamTypeList. Each value is stored as an offset from
        /// neutral: most getters add 1 (Damage 0.25 gives 1.25), LifeLink is subtracted from 1, and
        /// LockBlood is a fraction of max HP.
        /// </summary>
        public enum ParamType
        {
            // 移動速度
            Speed ,
            // 傷害
            Damage ,
            // 毀壞
            Demolish,
            // 防禦
            Defence,
            // 鎖血
            LockBlood,
            //減少技能CD
            CoolDown,
            // 射速減少
            FiringRate,
            // 生命連結
            LifeLink,

        }

        /// <summary>
        /// Single-mode scorekeeping. One record lists, per victim, the distinct players who have
        /// damaged it or debuffed it. The other lists, per player, the teammates who buffed it and
        /// when. When a kill arrives, both records are turned into assists and kill types before
        /// KillPlayer is called.
        /// </summary>
        public class SingleDamageManager
        {
            /// <summary>
            /// Key is the victim ID; value is the distinct attacker IDs, filled by AddDamageRecord
            /// and cleared for a victim when it is killed.
            /// </summary>
            Dictionary<int, List<int>> mDamageByOtherRecord;  // key = damage by previous , value = target;
            /// <summary>
            /// Key is the buff recipient; value maps each friendly buff giver to the Time.time of
            /// their latest buff.
            /// </summary>
            Dictionary<int, Dictionary<int, float>> mFriendlyBuffRecord; // key = the friendly got buff , value = collect the forendly names and got time;

            /// <summary>
            /// Both dictionaries stay null until Init, so Init must run before any other method.
            /// </summary>
            public SingleDamageManager() { }

            /// <summary>
            /// Subscribes to BuffManager's effect event; Clear removes the same handler, so the two
            /// calls must be paired.
            /// </summary>
            public void Init()
            {
                mDamageByOtherRecord = new Dictionary<int, List<int>>();
                mFriendlyBuffRecord = new Dictionary<int, Dictionary<int, float>>();
                BuffManager.Event_RoleEffectChanged += OnSomeoneBuffChanged;
            }

            public void Clear()
            {
                BuffManager.Event_RoleEffectChanged -= OnSomeoneBuffChanged;
                mDamageByOtherRecord.Clear();
                mFriendlyBuffRecord.Clear();
            }

            /// <summary>
            /// Called by DamagePlayer after HP is written, with _isKill meaning HP fell to 0 or
            /// below. A non-kill only records the attacker. A kill builds the kill types, credits
            /// assists, resets the victim's streak and then calls KillPlayer.
            /// </summary>
            public void OnSomeoneDamaged(PlayerStatus _attacker, PlayerStatus _victim, bool _isKill, bool _isHeadShot)
            {
                if (_isKill)
                {
                    // The streak rises only while the victim is still alive. DamagePlayer writes
                    // HP but not the death state, so this is true on the lethal hit and false on
                    // hits landing on a body that KillPlayer has already marked dead.
                    if (_victim.IsAlive)
                    {
                        ++_attacker.SerialKill;
                    }
                    List<KillType> _killTypes = new List<KillType>();
                    if (_isHeadShot)
                    {
                        _killTypes.Add(KillType.head_shot);
                    }
                    else
                    {
                        _killTypes.Add(KillType.normal_kill);
                    }
                    // First blood is judged from the score UI: both team scores must still be 0
                    // when the kill is processed.
                    if (UIManager.Instance.ScoreUI.MyTeamScore == 0 && UIManager.Instance.ScoreUI.FoeScore == 0)
                    {
                        _killTypes.Add(KillType.first_blood);
                    }
                    // A streak from 3 to 8 is cast straight to KillType, so those enum values must
                    // be the streak entries; a fourth kill adds (KillType)4.
                    if (_attacker.SerialKill <= 8 && _attacker.SerialKill >= 3)
                    {
                        _killTypes.Add((KillType)_attacker.SerialKill);
                    }
                    // Killing a player whose streak was above 2 adds shot_down, and the victim's
                    // streak is then reset.
                    if (_victim.SerialKill > 2)
                    {
                        _killTypes.Add(KillType.shot_down);
                    }
                    _victim.SerialKill = 0;

                    // Assits
                    bool findInMe = false;
                    // Everyone recorded as having damaged the victim, except the killer, becomes
                    // an assist. findInMe notes whether the local client is among them.
                    List<int> _assistPlayers = new List<int>();
                    if (mDamageByOtherRecord.ContainsKey(_victim.PlayerID))
                    {
                        List<int> _attackers = mDamageByOtherRecord[_victim.PlayerID];

                        for (int i = 0; i < _attackers.Count;++i )
                        {
                            if (_attackers[i] != _attacker.PlayerID)
                            {
                                _assistPlayers.Add(_attackers[i]);
                                if (IsMe(_attackers[i]))
                                {
                                    findInMe = true;
                                }
                            }
                        }

                        // The victim's list is emptied so its next life starts with no recorded
                        // attackers.
                        mDamageByOtherRecord[_victim.PlayerID].Clear();
                    }
                    // Teammates who buffed the killer within the last 30 seconds also assist. Buff
                    // at t=100 and kill at t=125 counts; a kill at t=131 does not. The record is
                    // rebuilt with only the fresh entries, which drops stale ones, and the
                    // killer's own buffs are excluded.
                    if (mFriendlyBuffRecord.ContainsKey(_attacker.PlayerID))
                    {
                        // get friendly buff
                        Dictionary<int, float> _recordDict = mFriendlyBuffRecord[_attacker.PlayerID];
                        Dictionary<int, float> _newRecord = new Dictionary<int, float>();
                        foreach (KeyValuePair<int, float> item in _recordDict)
                        {
                            if (item.Key != _attacker.PlayerID && Time.time - item.Value <= 30f)
                            {
                                if (!_assistPlayers.Contains(item.Key))
                                {
                                    _assistPlayers.Add(item.Key);
                                    if (IsMe(item.Key))
                                    {
                                        findInMe = true;
                                    }
                                }
                                _newRecord.Add(item.Key, item.Value);
                            }
                        }
                        mFriendlyBuffRecord[_attacker.PlayerID] = _newRecord;
                    }
                    // Only IDs in GameRoom.RoleInfo get an assist, because GetPlayerKdData needs a
                    // RoleInfo entry to create a missing KD record.
                    foreach (var item in _assistPlayers)
                    {
                        if (ClientData.Instance.GameRoom.RoleInfo.ContainsKey(item))
                        {
                            Instance.GetPlayerKdData(item).Assist++;
                        }
                    }

                    // Passes the kill types, the killer's new streak and findInMe; KillPlayer
                    // raises Event_UserAssist when findInMe is true.
                    Instance.KillPlayer(_victim.PlayerID, _attacker.PlayerID, _killTypes.ToArray(), _attacker.SerialKill, findInMe);
                }
                else
                {
                    AddDamageRecord(_attacker.PlayerID, _victim.PlayerID);
                }
            }

            /// <summary>
            /// Overload for an attacker with no registered status: a kill has no kill types, streak
            /// or assists. The attacker is recorded against the victim even on a kill, unlike the
            /// other overload.
            /// </summary>
            public void OnSomeoneDamaged(int _attacker, PlayerStatus _victim, bool _isKill, bool _isHeadShot)
            {
                if (_isKill)
                {
                    Instance.KillPlayer(_victim.PlayerID, _attacker);
                }
                AddDamageRecord(_attacker, _victim.PlayerID);
            }

            /// <summary>
            /// Handler for buff changes. _data.Rid is the recipient and _data.Who is the source.
            /// When both are on the same team, the source's timestamp is stored for assist credit;
            /// otherwise the buff is recorded as damage. GetPlayerTeam returns 0 for unknown IDs,
            /// so two unregistered IDs count as the same team.
            /// </summary>
            private void OnSomeoneBuffChanged(BuffManager.BuffData _data)
            {
                // 若事件來源隊伍和自己隊伍一致
                int _buffToTeam = Instance.GetPlayerTeam(_data.Rid);
                int _buffFromTeam = Instance.GetPlayerTeam(_data.Who);
                if (_buffFromTeam == _buffToTeam)
                {
                    Dictionary<int, float> _recordDict = null;
                    if (mFriendlyBuffRecord.ContainsKey(_data.Rid))
                    {
                        _recordDict = mFriendlyBuffRecord[_data.Rid];
                        if (_recordDict.ContainsKey(_data.Who))
                        {
                            _recordDict[_data.Who] = Time.time;
                        }
                        else
                        {
                            _recordDict.Add(_data.Who, Time.time);
                        }
                        mFriendlyBuffRecord[_data.Rid] = _recordDict;
                    }
                    else
                    {
                        _recordDict = new Dictionary<int, float>();
                        _recordDict.Add(_data.Who, Time.time);
                        mFriendlyBuffRecord.Add(_data.Rid, _recordDict);
                    }
                }
                else // enemy timer and set it.
                {
                    AddDamageRecord(_data.Who, _data.Rid);
                }
            }

            /// <summary>
            /// Keeps each attacker at most once per victim. The first record for a victim creates
            /// its list.
            /// </summary>
            private void AddDamageRecord(int _attacker, int _victim)
            {
                if (mDamageByOtherRecord.ContainsKey(_victim))
                {
                    List<int> _recordList = mDamageByOtherRecord[_victim];
                    if (!_recordList.Contains(_attacker))
                    {
                        _recordList.Add(_attacker);
                        mDamageByOtherRecord[_victim] = _recordList;
                    }
                }
                else
                {
                    List<int> _recordList = new List<int>();
                    _recordList.Add(_attacker);
                    mDamageByOtherRecord.Add(_victim, _recordList);
                }
            }
        }

        /// <summary>
        /// mInstance is set before anything else so the event handlers and the manager can reach
        /// Instance. Single mode is checked only here, so the damage manager exists only when the
        /// mode was set before Awake.
        /// </summary>
        void Awake()
        {
            mInstance = this;
           
            InitialEvent();

            Table = new Dictionary<int, PlayerStatus>();

            if (GameLogic.IsSingleMode)
            {
                mSingleDamageManager = new SingleDamageManager();
                mSingleDamageManager.Init();
            }
        }

        /// <summary>
        /// Start runs after Awake, so listeners of this event can already reach Instance and Table.
        /// </summary>
        void Start()
        {
            Event_CharacterStatusComplete();
        }

        /// <summary>
        /// Order matters: the manager unsubscribes, then RemoveAllPlayer clears models and destroys
        /// Owners while mInstance is still set, so ClearModel can still recycle through Instance.
        /// Only after that are the events released and the instance nulled.
        /// </summary>
        void OnDestroy()
        {
            if (this.mSingleDamageManager != null)
            {
                mSingleDamageManager.Clear();
            }
            RemoveAllPlayer();
            ReleaseEvent();
            mInstance = null;
        }

        /// <summary>
        /// Only the local player's timers advance here; other players' stun and respawn times are
        /// not counted down by this class.
        /// </summary>
        void FixedUpdate()
        {
            UpdatePlayerStatus(MinePlayerID);
        }

        /// <summary>
        /// ALIVE counts down a running stun. DIED counts down RespawnTime every step, but only
        /// single mode respawns when it reaches 0; with 10 seconds and steps of 0.02 that takes 500
        /// steps. QuickRespawn zeroes the timer and respawns at once in single mode.
        /// </summary>
        void UpdatePlayerStatus(int _playerID)
        {
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null)
            {
                return;
            }

            switch (pStatus.Alive)
            {
                case PlayerStatus.AliveState.ALIVE:
                    if (pStatus.IsStan)
                    {
                        pStatus.stanTime -= Time.fixedDeltaTime;
                    }
                    break;
                case PlayerStatus.AliveState.DIED:
                    pStatus.RespawnTime -= Time.fixedDeltaTime;
                    if (GameLogic.IsSingleMode && pStatus.RespawnTime <= 0f)  // 寫死，單機直接復活
                    {
                        Respawn(_playerID, pStatus);
                    }

                    break;
                case PlayerStatus.AliveState.QuickRespawn:
                    pStatus.RespawnTime = 0f;
                    if (GameLogic.IsSingleMode)
                    {
                        Respawn(_playerID, pStatus);
                    }
                    break;
            }
        }

        /// <summary>
        /// A weapon change from AttackManager reloads the local player's weapon, and stage time-up
        /// freezes the local player. ReleaseEvent removes both handlers.
        /// </summary>
        private void InitialEvent()
        {
            AttackManager.Event_WeaponChanged += OnChangeAttackStyle;
            StageTimer.Event_StageTimeUp += OnStageTimeUp;
        }

        private void ReleaseEvent()
        {
            AttackManager.Event_WeaponChanged -= OnChangeAttackStyle;
            StageTimer.Event_StageTimeUp -= OnStageTimeUp;
        }

        /// <summary>
        /// 登錄角色資料
        /// </summary>
        /// <param name="_pStatus">角色資料</param>
        public IEnumerator RegisterPlayer_co(PlayerStatus _status, System.Action _registerCompleted)
        {
            // 角色登錄
            if (!Table.ContainsKey(_status.PlayerID))
            {
                // Must be run as a coroutine. It registers the status, then sets team, model and
                // alive state one frame apart, raises the registration events and finally calls
                // _registerCompleted. An ID already in Table is not re-added, but the remaining
                // steps still run on the status passed in.
                Table.Add(_status.PlayerID, _status);
                // Teams 1 and 2 go into their lists; any other team is logged but the player stays
                // in Table.
                if (_status.Team == 1)
                {
                    Team1Tables.Add(_status);
                }
                else if (_status.Team == 2)
                {
                    Team2Tables.Add(_status);
                }
                else
                {
                    DebugHelper.LogErrorFormat("RegisterPlayer隊伍錯誤:{0}, team:{1}", _status.PlayerID, _status.Team);
                }
            }

            // MinePlayerID is set before SetPlayerTeam, so the team announcement and IsTeammate
            // can already use the local player's team.
            if (_status.IsMine)
            {
                mMinePlayerID = _status.PlayerID;
            }

            // 隊伍登錄
            SetPlayerTeam(_status);
            // Each yield spreads the next step to a later frame, so team, model loading and state
            // setup do not all run in one frame.
            yield return null;
            // 角色模型載入
            SetPlayerModel(_status);
            yield return null;
            // 角色狀態設置
            SetAliveState(_status.PlayerID, _status.Alive);
            yield return null;

            if (_status.IsMine)
            {
                // The local HP and SP bars are filled once here, because the loads above do not
                // raise energy change events.
                UpdateMineHP_UI(_status);
                UpdateMineSP_UI(_status);

                // The local-player event fires before the general one for the same registration.
                Event_MyRoleRegistered(mMinePlayerID);
            }

            Event_RoleRegistered(_status.PlayerID);
            yield return null;

            if (_registerCompleted != null)
            {
                _registerCompleted();
            }
        }

		/// <summary>
		/// 確認自己是否存活
		/// </summary>
		/// <returns></returns>
		public bool IsMineAlive()
        {
            return IsPlayerAlive(MinePlayerID);
        }


        /// <summary>
        /// 確認此角色是否存活
        /// </summary>
        /// <param name="_playerID"></param>
        /// <returns></returns>
        public bool IsPlayerAlive(int _playerID)
        {
            // Players in Table are checked first. Other IDs fall back to tutorial monsters, and
            // anything else counts as dead.
            if (Table.ContainsKey(_playerID))
            {
                return Table[_playerID].IsAlive;
            }

            // 訓練假關卡
            if (TutorialMonsterCore.DataMapping.ContainsKey(_playerID))
            {
                return TutorialMonsterCore.DataMapping[_playerID].IsAlive;
            }

            return false;
        }

        #region 角色物件取得

        /// <summary>
        /// 取得角色物件
        /// </summary>
        /// <param name="_playerID"></param>
        /// <returns></returns>
        public GameObject GetPlayerObj(int _playerID)
        {
            // The lookups below share one pattern: an unregistered ID gives null, 0 or false,
            // never an exception.
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null)
            {
                return null;
            }

            return pStatus.Owner;
        }

        public NetworkFrame GetNetworkFrame(int _playerID)
        {
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null)
            {
                return null;
            }

            return pStatus.Frame;
        }

        /// <summary>
        /// 取得角色模型渲染
        /// </summary>
        /// <param name="_playerID"></param>
        /// <returns></returns>
        public Renderer[] GetAllRenders(int _playerID)
        {
            // Two passes: the first counts character and weapon renderers, the second copies
            // character renderers first and weapon renderers after them. The result is null when
            // there are none, not an empty array.
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null)
            {
                return null;
            }

            int totalCount = 0;
            if (pStatus.CharacterOper != null && pStatus.CharacterOper.RendererList != null)
            {
                totalCount += pStatus.CharacterOper.RendererList.Length;
            }
            if (pStatus.WeaponOper != null && pStatus.WeaponOper.RendererList != null)
            {
                totalCount += pStatus.WeaponOper.RendererList.Length;
            }

            if (totalCount == 0)
            {
                return null;
            }

            Renderer[] variableRenders = new Renderer[totalCount];

            int index = 0;
            if (pStatus.CharacterOper != null && pStatus.CharacterOper.RendererList != null)
            {
                pStatus.CharacterOper.RendererList.CopyTo(variableRenders, index);
                index += pStatus.CharacterOper.RendererList.Length;
            }
            if (pStatus.WeaponOper != null && pStatus.WeaponOper.RendererList != null)
            {
                pStatus.WeaponOper.RendererList.CopyTo(variableRenders, index);
                index += pStatus.WeaponOper.RendererList.Length;
            }

            return variableRenders;
        }

        #endregion

        #region 角色物件操作

        /// <summary>
        /// 設置角色顯示與否
        /// </summary>
        /// <param name="_playerID"></param>
        /// <param name="_isDisplay"></param>
        public void SetPlayerDisplay(int _playerID, bool _isDisplay)
        {
            // Shows or hides the model and the weapon together; either one may be missing.
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null)
            {
                return;
            }

            if (pStatus.CharacterOper != null)
            {
                pStatus.CharacterOper.DisplayRole(_isDisplay);
            }
            if (pStatus.WeaponOper != null)
            {
                pStatus.WeaponOper.DisplayWeapon(_isDisplay);
            }
        }

        /// <summary>
        /// 設置角色撞擊力
        /// </summary>
        /// <param name="_playerID"></param>
        /// <param name="_shooterID"></param>
        /// <param name="_hitPt"></param>
        public void SetPlayerImpluse(int _playerID, int _shooterID, Vector3 _hitPt)
        {
            // The impulse comes from the shooter's weapon (GetWeaponImpluse(_shooterID)) but is
            // stored on the victim, where SetRagdoll reads it with HitPoint on death.
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null)
            {
                return;
            }

            pStatus.Impulse = GetWeaponImpluse(_shooterID);
            pStatus.HitPoint = _hitPt;
        }

        /// <summary>
        /// 取得角色血量
        /// </summary>
        /// <param name="_playerID"></param>
        /// <returns></returns>
        public float GetPlayerBlood(int _playerID)
        {
            // Returns the normalized fraction from Blood, not raw HP points.
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null)
            {
                return 0f;
            }

            return pStatus.Blood;
        }

        /// <summary>
        /// 設置角色是否凍結
        /// </summary>
        /// <param name="_playerID"></param>
        /// <param name="_isFreeze"></param>
        public void SetPlayerFreeze(int _playerID, bool _isFreeze)
        {
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null)
            {
                return;
            }

            pStatus.IsFreeze = _isFreeze;
        }
        /// <summary>
        /// 角色是否凍結
        /// </summary>
        /// <param name="_playerID"></param>
        /// <returns></returns>
        public bool IsPlayerFreeze(int _playerID)
        {
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null)
            {
                return false;
            }
            return pStatus.IsFreeze;
        }

        #endregion

        #region 角色隊伍

        /// <summary>
        /// 配置角色隊伍
        /// </summary>
        /// <param name="_status"></param>
        private void SetPlayerTeam(PlayerStatus _status)
        {
            // Announces teams only for statuses that already have an Owner. When the local player
            // registers, every registered player is re-announced, because IsTeammate returned
            // false for all of them while the local player was missing. Other players announce
            // only themselves.
            if (_status == null)
            {
                return;
            }

            if (_status.Owner == null)
            {
                return;
            }

            if (_status.IsMine)
            {
                foreach (var item in this.Table.Values)
                {
                    if (Event_RoleTeamChanged != null)
                    {
                        Event_RoleTeamChanged.Invoke(item.PlayerID, item.Team, IsTeammate(item.PlayerID));
                    }
                }
            }
            else
            {
                if (Event_RoleTeamChanged != null)
                {
                    Event_RoleTeamChanged.Invoke(_status.PlayerID, _status.Team, IsTeammate(_status.PlayerID));
                }
            }
        }

        /// <summary>
        /// 取得角色隊伍
        /// </summary>
        /// <param name="_playerID"></param>
        /// <returns></returns>
        public int GetPlayerTeam(int _playerID)
        {
            // 0 means unregistered; valid teams are 1 and 2.
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null)
            {
                return 0;
            }

            return pStatus.Team;
        }

        /// <summary>
        /// 確認是否隊友
        /// </summary>
        /// <param name="_playerID"></param>
        /// <returns></returns>
        public bool IsTeammate(int _playerID)
        {
            // False when either side is unregistered. The local player counts as its own teammate.
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null)
            {
                return false;
            }

            PlayerStatus mineStatus = GetPlayerStatus(MinePlayerID);
            if (mineStatus == null)
            {
                return false;
            }
            return mineStatus.Team == pStatus.Team;
        }
        #endregion

        #region 角色模型

        /// <summary>
        /// 設置角色的CharacterID
        /// </summary>
        /// <param name="_status"></param>
        private void SetPlayerModel(PlayerStatus _status)
        {
            // Replaces a player's model with the one for ModelName and ModelSkin. It clears the
            // old model, weapon and ragdoll, loads from the pool, sets up the effect and LoD,
            // re-applies energy, parents the model to Owner, reloads the weapon and sets
            // visibility. Missing names leave everything as it was.
            if (_status == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(_status.ModelName) || string.IsNullOrEmpty(_status.ModelSkin))
            {
                return;
            }

            // Clearing first returns the old instances to the pools before LoadRes asks for the
            // new one.
            _status.ClearModel();
            _status.ClearRagDoll();

            _status.CharacterID = GetCharacterByRole(_status.ModelName);
            // The pool key is "ModelName_ModelSkin"; names "A" and "B" load "A_B".
            _status.CharacterOper = ModelTable.LoadRes(GetModelPath(_status.ModelName, _status.ModelSkin));
            if (_status.CharacterOper == null)
            {
                DebugHelper.LogErrorFormat("角色載入失敗, player:{0}, role:{1}, skin:{2}", _status.PlayerID, _status.ModelName, _status.ModelSkin);
                return;
            }

            // Enemies get a target effect only when the client setting is on. The effect takes the
            // Owner's layer.
            if (ClientData.Instance.TargetEffectActive && !IsTeammate(_status.PlayerID))
            {
                GameObject targetEffectPrefab = Instantiate(Res.Load<GameObject>("Prefabs/TargetEffect")) as GameObject;
                _status.CharacterOper.SetTargetEffect(targetEffectPrefab);
                targetEffectPrefab.layer = _status.Owner.layer;
            }
            DebugHelper.LogFormat("角色載入完成, player:{0}, role:{1}, skin:{2}", _status.PlayerID, _status.ModelName, _status.ModelSkin);

            // LoD is turned on for other players' models only.
            _status.CharacterOper.OpenLoD(!_status.IsMine);
            // HP and SP maximums and current HP are written back unchanged, and SP is refilled: HP
            // 40/100 and SP 10/100 become HP 40/100 and SP 100/100. The change flags are
            // discarded, so no HP or SP events fire here.
            float maxHp = _status.GetMaxEnergy(PlayerStatus.EnergyType.HP);
            float maxSp = _status.GetMaxEnergy(PlayerStatus.EnergyType.SP);
            float curHp = _status.GetCurEnergy(PlayerStatus.EnergyType.HP);

            _status.SetMaxEnergy(PlayerStatus.EnergyType.HP, maxHp);
            _status.SetMaxEnergy(PlayerStatus.EnergyType.SP, maxSp);
            _status.SetCurEnergy(PlayerStatus.EnergyType.HP, curHp);
            _status.SetCurEnergy(PlayerStatus.EnergyType.SP, maxSp);

            _status.CharacterOper.SetParentAndPosition(_status.Owner.transform);

            if (_status.Frame != null)
            {
                _status.Frame.SetLayer(_status.Owner.layer);
            }

            // ClearModel above has already dropped any weapon, so this always loads the weapon
            // again by WeaponID; SetWeapon does nothing when WeaponID is empty.
            if (_status.WeaponOper == null)
            {
                SetWeapon(_status);
            }

            // Only DIED hides the new model; ALIVE and QuickRespawn show it.
            SetPlayerDisplay(_status.PlayerID, !(_status.Alive == PlayerStatus.AliveState.DIED));

            if (Event_RoleModelChanged != null)
            {
                Event_RoleModelChanged(_status.PlayerID);
            }
        }
        /// <summary>
        /// 取得角色的CharacterID
        /// </summary>
        /// <param name="_playerID"></param>
        /// <returns></returns>
        public string GetPlayerCharacterID(int _playerID)
        {
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null)
            {
                return null;
            }
            return pStatus.CharacterID;
        }

        /// <summary>
        /// 取得角色模型名稱
        /// </summary>
        /// <param name="_playerID"></param>
        /// <returns></returns>
        public string GetPlayerModelName(int _playerID)
        {
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null)
            {
                return null;
            }
            return pStatus.ModelName;
        }

        /// <summary>
        /// 取得角色模型皮膚
        /// </summary>
        /// <param name="_playerID"></param>
        /// <returns></returns>
        public string GetPlayerModelSkin(int _playerID)
        {
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null)
            {
                return null;
            }
            return pStatus.ModelSkin;
        }
        #endregion

        #region 角色武器

        /// <summary>
        /// 設置角色武器
        /// </summary>
        /// <param name="_playerID"></param>
        /// <param name="_weaponID"></param>
        public void SetPlayerWeapon(int _playerID, string _weaponID)
        {
            // Nothing is reloaded when the ID is unchanged and a weapon is loaded. Otherwise the
            // ID is stored and SetWeapon runs, and Event_RoleModelChanged fires even if the new
            // weapon failed to load.
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null)
            {
                return;
            }

            if (string.Equals(pStatus.WeaponID, _weaponID) && pStatus.WeaponOper != null)
            {
                // 武器沒換，不重新初始化
                return;
            }

            pStatus.WeaponID = _weaponID;
            SetWeapon(pStatus);

            if (Event_RoleModelChanged != null)
            {
                Event_RoleModelChanged(_playerID);
            }
        }

        /// <summary>
        /// 取得角色武器
        /// </summary>
        /// <param name="_playerID"></param>
        /// <returns></returns>
        public string GetPlayerWeapon(int _playerID)
        {
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null)
            {
                return null;
            }
            return pStatus.WeaponID;
        }
        #endregion

        #region 角色操作物件相關

        /// <summary>
        /// 取得角色操作物件(可取得角色正在使用的模型)
        /// </summary>
        /// <param name="_playerID"></param>
        /// <returns></returns>
        public CharacterOperator GetPlayerOperator(int _playerID)
        {
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null)
            {
                return null;
            }
            return pStatus.CharacterOper;
        }

        /// <summary>
        /// 取得武器操作物件(可取得角色正在使用的武器模型)
        /// </summary>
        /// <param name="_playerID"></param>
        /// <returns></returns>
        public WeaponOperator GetWeaponOperator(int _playerID)
        {
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null)
            {
                return null;
            }

            return pStatus.WeaponOper;
        }

        /// <summary>
        /// 取得死亡動畫的lookpt
        /// </summary>
        /// <param name="_playerID"></param>
        /// <returns></returns>
        public Transform GetRagDollLookPt(int _playerID)
        {
            // The look point on a death is the ragdoll's body point, so it is null until
            // SetRagdoll has run.
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null || pStatus.RagDoll == null) return null;

            return pStatus.RagDoll.RoleBodyPt;
        }
        #endregion

        /// <summary>
        /// Buff目前所有數據。
        /// </summary>
        /// <param name="_playerID"></param>
        /// <returns></returns>
        public ArrayList GetBuffList(int _playerID)
        {
            // Collects the buff ID strings for one player. It is null when there is no BuffManager
            // or no list, and empty IDs are skipped.
            if (BuffManager.Instance == null) return null;
            BuffData[] result = BuffManager.Instance.GetPlayerBuffList(_playerID);
            if (result == null) return null;
            ArrayList buffIDArray = new ArrayList();
            for (int i = 0; i < result.Length; i++)
            {
                if (!string.IsNullOrEmpty(result[i].BuffID))
                {
                    buffIDArray.Add(result[i].BuffID);
                }
            }

            return buffIDArray;
        }

        /// <summary>
        /// 取得語音
        /// </summary>
        /// <param name="_playerID"></param>
        /// <returns></returns>
        public VoiceChatPlayer GetChat(int _playerID)
        {
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null)
            {
                return null;
            }

            return pStatus.Chat;
        }

        public void SetWeaponDisplay(int _playerID, bool _display)
        {
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null)
            {
                return;
            }
            if (pStatus.WeaponOper != null)
            {
                pStatus.WeaponOper.DisplayWeapon(_display);
            }
        }
        #region 其他

        /// <summary>
        /// 移除所有角色資料
        /// </summary>
        private void RemoveAllPlayer()
        {
            // Every Owner GameObject is destroyed after its model, weapon and ragdoll are cleared.
            // Then Table, both team lists and both pools are emptied.
            Dictionary<int, PlayerStatus>.ValueCollection.Enumerator itr = Table.Values.GetEnumerator();
            while (itr.MoveNext())
            {
                PlayerStatus pStatus = itr.Current;
                if (pStatus != null)
                {
                    pStatus.ClearModel();
                    pStatus.ClearRagDoll();
                    if (pStatus.Owner != null)
                    {
                        GameObject.Destroy(pStatus.Owner);
                    }
                    pStatus.Owner = null;
                }
            }
            Table.Clear();
            mTeam1Tables.Clear();
            mTeam2Tables.Clear();

            ModelTable.Clear();
            WeaponTable.Clear();
        }

        /// <summary>
        /// Refills HP and SP before switching to ALIVE, so listeners of the state change see full
        /// bars. It then asks BuffManager for a buff on the player from itself, with the literal ID
        /// and value shown.
        /// </summary>
        private void Respawn(int _playerID, PlayerStatus _status)
        {
            SetPlayerHpToMax(_playerID);
            SetPlayerSPToMax(_playerID);
            SetAliveState(_playerID, PlayerStatus.AliveState.ALIVE);
            if (BuffManager.Instance != null)
            {
                BuffManager.Instance.SetPlayerBuff(_playerID,
                    _playerID, "55006", 4f);
            }
        }

        /// <summary>
        ///  是自己
        /// </summary>
        /// <param name="_rid"></param>
        /// <returns></returns>
        private bool mIsMe(int _rid)
        {
            // Compared against ClientData's room Rid, the same value IsMe uses.
            return (ClientData.Instance.GameRoom.Rid == _rid);
        }

        #region Player Motion
        /// <summary>
        /// Only affects the local player. With _useOriginalDirection the direction is just
        /// normalized. Otherwise it is flattened, a random axis is chosen if almost nothing is
        /// left, and an upward part of 25/45 to 1 is added. Straight up (0,5,0) flattens to zero,
        /// may become (1,0,0), and with an up factor of 0.8 normalizes to about (0.78, 0.62, 0).
        /// </summary>
        public void AddForceToPlayer(int _playerID, Vector3 _direction, float _magnitude, bool _useOriginalDirection, RepulseType _repulseType = RepulseType.NormalRepulse)
        {
            if (IsMe(_playerID))
            {
                if (_useOriginalDirection)
                {
                    GetRoleController().AddForce(_direction.normalized, _magnitude, _repulseType);
                }
                else //這邊是無法控制力道方向時使用
                {
                    Vector3 directionNoY = new Vector3(_direction.x, 0f, _direction.z).normalized;
                    // A near-zero flat direction cannot be normalized meaningfully, so one of four
                    // horizontal axes is picked instead.
                    if (directionNoY.magnitude <= 0.01f) //此處避免玩家身體與武器座標重疊。
                    {
                        // The integer Range excludes its upper bound, giving 0 to 3, one case per
                        // axis.
                        int randomAxis = UnityEngine.Random.Range(0, 4);
                        switch (randomAxis)
                        {
                            case 0: directionNoY.x++; break;
                            case 1: directionNoY.x--; break;
                            case 2: directionNoY.z++; break;
                            case 3: directionNoY.z--; break;
                        }
                    }
                    // The upward factor is between about 0.56 and 1, so against a unit flat vector
                    // the push rises at roughly 29 to 45 degrees.
                    Vector3 newDirection = (directionNoY + Vector3.up * (UnityEngine.Random.Range(25f, 45f) / 45f)).normalized;
                    GetRoleController().AddForce(newDirection, _magnitude, _repulseType);
                }
            }
        }

        /// <summary>
        /// Only the local follower is steered. It gets the header's frame transform when active and
        /// the header is registered, and null, which stops the seeking, otherwise.
        /// </summary>
        public void ForcePlayerSeekTransform(int _headerID, int _followerID, bool _active)
        {
            if (IsMe(_followerID))
            {
                Transform header = null;
                if (_active)
                {
                    PlayerStatus pStatus = GetPlayerStatus(_headerID);
                    if (pStatus != null)
                    {
                        header = pStatus.Frame.transform;
                    }
                }
                GetRoleController().ForceSeekSomeone(header);
            }
        }

        public void PullPlayerToDestination(int _playerID, Vector3 _destination, float _pullDuraiton)
        {
            if (IsMe(_playerID))
            {
                GetRoleController().BePulledToDestination(_destination, _pullDuraiton);
            }
        }

        /// <summary>
        /// Creates a missing KD record from RoleInfo with zero counts. Indexing RoleInfo needs the
        /// ID to be there, which is why callers test ContainsKey first.
        /// </summary>
        PlayerKD GetPlayerKdData(int _rid)
        {
            Dictionary<int, PlayerKD> _playerKdDict = ClientData.Instance.GameKD;
            PlayerKD _kdData;
            if (!_playerKdDict.TryGetValue(_rid, out _kdData))
            {
                _kdData = _playerKdDict[_rid] = new PlayerKD(ClientData.Instance.GameRoom.RoleInfo[_rid], _rid, 0, 0, 0, 0, 0);
            }

            return _kdData;
        }
        #endregion

        #region Player Status

        /// <summary>
        /// Stores the state on the status and then updates the scene. ALIVE re-enables frame and
        /// controller, shows the model and removes the ragdoll. DIED removes the rescue entry,
        /// disables control, builds the ragdoll and, for players this client maintains, ends the
        /// stun and moves them to a spawn point. QuickRespawn changes only the data.
        /// </summary>
        public void SetAliveState(int _playerID, PlayerStatus.AliveState _aliveState)
        {
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null)
            {
                return;
            }

			pStatus.SetAliveState(_aliveState);
            switch (_aliveState)
            {
                case PlayerStatus.AliveState.ALIVE:
                    if (pStatus.Frame != null)
                    {
                        pStatus.Frame.SetAliveState(_aliveState);
                    }
                    if (pStatus.CharacterCtrl != null)
                    {
                        pStatus.CharacterCtrl.enabled = true;
                    }
                    SetPlayerDisplay(_playerID, true);
                    pStatus.ClearRagDoll();

                    break;
                case PlayerStatus.AliveState.DIED:
                    pStatus.RemoveInteractItem();   // 角色死了要移除讀條物件

                    if (pStatus.Frame != null)
                    {
                        pStatus.Frame.SetAliveState(_aliveState);
                    }
                    if (pStatus.CharacterCtrl != null)
                    {
                        pStatus.CharacterCtrl.enabled = false;
                    }
                    SetRagdoll(pStatus);

                    // The Owner is moved to a spawn point right away, while the ragdoll built just
                    // before stays where the model was.
                    if (pStatus.IsMaintainByMine)
                    {
                        pStatus.stanTime = 0f;
                        GotoRespawn(_playerID);
                    }
                    break;
            }
        }

        /// <summary>
        /// 取得角色狀態
        /// </summary>
        /// <param name="_playerID"></param>
        /// <returns></returns>
        public PlayerStatus.AliveState GetAliveState(int _playerID)
        {
            // An unknown player is reported as DIED.
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null)
            {
                return PlayerStatus.AliveState.DIED;
            }

            return pStatus.Alive;
        }
        #endregion

        #region Player HP

		/// <summary>
		/// Negative heals are rejected, but zero is accepted. The heal is added to current HP and
		/// passed to SetPlayerHP without clamping here.
		/// </summary>
		public void HealPlayer(int _targetID, int _fromWho, float _healAmount)
		{
			if (_healAmount < 0f)
			{
				DebugHelper.LogWarningFormat("Heal amount {0} is illegal.",_healAmount);
				return;
			}
			PlayerStatus _status = GetPlayerStatus(_targetID);
			if (_status == null)
			{
				DebugHelper.LogWarningFormat("{0} want to heal {1} but failed because of null target.",_fromWho,_targetID);
				return;
			}

			float _curHp = _status.GetCurEnergy(PlayerStatus.EnergyType.HP);
			_curHp += _healAmount;
			
			SetPlayerHP(_status,_curHp);
		}

        /// <summary>
        /// 受攻擊
        /// </summary>
        /// <param name="_victim"></param>
        /// <param name="_murderer"></param>
        /// <param name="_damageAmount"></param>
        /// <returns></returns>
        public float DamagePlayer(int _victimID, int _murdererID, float _damageAmount, emHitType _hitType = emHitType.Normal ,bool directDamage = false)
        {
            // Damage must be negative; zero or positive is logged and ignored. A 30-point hit is
            // passed as -30.
            if (_damageAmount >= 0f)
            {
                DebugHelper.LogWarningFormat("Damage amount {0} is illegal.", _damageAmount);
                return 0f;
            }
            PlayerStatus _victimStatus = GetPlayerStatus(_victimID);
            if (_victimStatus == null)
            {
                DebugHelper.LogWarningFormat("{0} want to damage {1} but failed because of null victim.", _murdererID, _victimID);
                return 0f;
            }

            float _curHp = _victimStatus.GetCurEnergy(PlayerStatus.EnergyType.HP);
            // Direct damage skips invincibility, shields, life link, lock-blood and revive, and
            // the event gets the full amount.
            if (directDamage)
            {
                _curHp += _damageAmount;
                Event_RoleDamaged(_murdererID, _victimID, _hitType, _damageAmount);
            }
            else
            {
                // Invincibility or a fully absorbed hit returns 0 before any event. Example: HP
                // 80, hit -50, shield 20. The shield leaves -30, a LifeLink modifier of 0.25
                // scales it to -22.5, and HP becomes 57.5. A lock-blood floor of 50, min(80,
                // 100*0.5), does not change it.
                if (IsInvincible(_victimID)) return 0f;
                if (!CheckShield(ref _damageAmount, _victimStatus)) return 0f; 
                Event_RoleDamaged(_murdererID, _victimID, _hitType, _damageAmount);
                CheckLifeLink(ref _damageAmount, _victimID);

                _curHp += _damageAmount;
                CheckLockBlood(ref _curHp, _victimID);
                CheckDirectRevive(ref _curHp, _victimStatus);
            }

            // Writing HP raises the energy change events only. Death is handled by KillPlayer,
            // which in single mode comes from the manager below.
            SetPlayerHP(_victimStatus, _curHp);

            // Damage numbers appear only when this client maintains the attacker or the victim,
            // and only if a head point exists.
            if (GameLogic.IsMaintainByMine(_murdererID) || GameLogic.IsMaintainByMine(_victimID))
            {
                Transform victordHead = _victimStatus.TargetHead();
                if (victordHead != null)
                {
                    DamageMonitor.Show(_damageAmount, victordHead.position, _hitType);
                }
            }

            // A resulting HP of 0 or below counts as a kill. A registered murderer takes the full
            // path with kill types and assists; an unregistered one takes the ID overload.
            if (GameLogic.IsSingleMode)
            {
                PlayerStatus _murdererStatus = GetPlayerStatus(_murdererID);
                if (_murdererStatus != null)
                {
                    mSingleDamageManager.OnSomeoneDamaged(_murdererStatus, _victimStatus, _curHp <= 0f, _hitType == emHitType.HeadShot);
                }
                else
                {
                    mSingleDamageManager.OnSomeoneDamaged(_murdererID, _victimStatus, _curHp <= 0f, _hitType == emHitType.HeadShot);
                }
            }
            
            // Returns the damage after shields and life link. Lock-blood and revive change only
            // the HP, so the value returned can be larger than the HP actually lost.
            return _damageAmount;
        }

        /// <summary>
        /// 設置角色HP
        /// </summary>
        /// <param name="_playerID"></param>
        public void SetPlayerHpToMax(int _playerID)
        {
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null)
            {
                return;
            }

            float _curHp = pStatus.GetMaxEnergy(PlayerStatus.EnergyType.HP);

            SetPlayerHP(pStatus, _curHp);
        }

        /// <summary>
        /// An unknown ID reaches the private overload as null and does nothing.
        /// </summary>
        public void SetPlayerHP(int _playerID, float _resultValue)
        {
            PlayerStatus _status = GetPlayerStatus(_playerID);
            SetPlayerHP(_status, _resultValue);
        }

        /// <summary>
        /// OnEnergyChange is called only when CombatEnergy reports a change, so writing the same HP
        /// is silent.
        /// </summary>
        private void SetPlayerHP(PlayerStatus playerStatus, float _resultValue)
        {
            if (playerStatus == null)
            {
                return;
            }

            bool bChanged = playerStatus.SetCurEnergy(PlayerStatus.EnergyType.HP, _resultValue);
            if (bChanged)
            {
                OnEnergyChange(playerStatus, PlayerStatus.EnergyType.HP);
            }
        }
        #endregion

        #region Player SP

        /// <summary>
        /// 設置角色SP
        /// </summary>
        /// <param name="_playerID"></param>
        /// <param name="_resultValue"></param>
        public void SetPlayerSP(int _playerID, float _resultValue)
        {
            PlayerStatus _status = GetPlayerStatus(_playerID);
            SetPlayerSP(_status, _resultValue);
        }

        /// <summary>
        /// 
        /// <para> 加SP數值 </para>
        /// </summary>
        /// <param name="_playerID"></param>
        /// <param name="_addAmount"></param>
        public void AddPlayerSP(int _playerID, float _addAmount)
        {
            PlayerStatus playerStatus = GetPlayerStatus(_playerID);
            if (playerStatus == null)
            {
                return;
            }

            // A negative amount consumes SP; the sum is passed to SetCurEnergy as is.
            float targetVal = playerStatus.GetCurEnergy(PlayerStatus.EnergyType.SP) + _addAmount;
            SetPlayerSP(playerStatus, targetVal);
        }

        public void SetPlayerSPToMax(int _playerID)
        {
            PlayerStatus playerStatus = GetPlayerStatus(_playerID);
            if (playerStatus == null)
            {
                return;
            }

            float newMaxBlock = playerStatus.GetMaxEnergy(PlayerStatus.EnergyType.SP);

            SetPlayerSP(playerStatus, newMaxBlock);
        }


        private void SetPlayerSP(PlayerStatus playerStatus, float _resultValue)
        {
            if (playerStatus == null)
            {
                return;
            }

            bool bChanged = playerStatus.SetCurEnergy(PlayerStatus.EnergyType.SP, _resultValue);
            if (bChanged)
            {
                OnEnergyChange(playerStatus, PlayerStatus.EnergyType.SP);
            }
        }
        #endregion

        #region Player Shield
        /// <summary>
        /// A shield counts as active if either pool is above zero.
        /// </summary>
        public bool IsShieldActive(int _playerID)
        {
            PlayerStatus playerStatus = GetPlayerStatus(_playerID);
            if (playerStatus == null)
            {
                return false;
            }

            float sepValue = playerStatus.GetCurEnergy(PlayerStatus.EnergyType.SEP);
            float sbpValue = playerStatus.GetCurEnergy(PlayerStatus.EnergyType.SBP);

            return (sepValue > 0f || sbpValue > 0f);
        }

		/// <summary>
		/// A positive _sep sets both the shield maximum and its current value, so Shield becomes 1.
		/// A positive _sbp sets only the block count, whose maximum stays as InitEnergy set it
		/// unless changed elsewhere. Each raises the shield event with true, and the local player's
		/// UI is told as well.
		/// </summary>
		public void ActivePlayerShield(int _playerID, float _sep, float _sbp)
		{
			PlayerStatus playerStatus = GetPlayerStatus(_playerID);
			if(playerStatus == null)
			{
				DebugHelper.LogFormat("find player {0} status null, can't ActivePlayerShield" , _playerID);
				return;
			}
			if(_sep > 0f)
			{
				playerStatus.SetMaxEnergy(PlayerStatus.EnergyType.SEP,_sep); 
				playerStatus.SetCurEnergy(PlayerStatus.EnergyType.SEP,_sep); 
				Event_RoleShieldChanged(true,_playerID,PlayerStatus.EnergyType.SEP,playerStatus.Shield);
			}
			if(_sbp > 0f)
			{
				playerStatus.SetCurEnergy(PlayerStatus.EnergyType.SBP,_sbp); 
				Event_RoleShieldChanged(true,_playerID,PlayerStatus.EnergyType.SBP,playerStatus.Block);
			}
			if(playerStatus.IsMine)
			{
				ActiveMineShield(_sep, _sbp);
			}
        }

        /// <summary>
        /// 
        /// <para> 能量護盾相關 </para>
        /// <list type="number">
        /// <item>護盾:</item>
        /// <item>護甲:</item>
        /// </list>
        /// </summary>
        /// <param name="_playerID"></param>
        /// <param name="_energyType"></param>
        /// <param name="_value"></param>
        public void SetPlayerShieldPoint(int _playerID, int _energyType, float _value, bool _max = false)
        {
            PlayerStatus playerStatus = GetPlayerStatus(_playerID);
            if (playerStatus == null)
            {
                return;
            }

            SetPlayerShieldPoint(playerStatus, _energyType, _value, _max);
        }

        /// <summary>
        /// With _max the value argument is ignored and the pool is filled to its maximum.
        /// </summary>
        private void SetPlayerShieldPoint(PlayerStatus _status, int _energyType, float _value, bool _max = false)
        {
            if (_max)
            {
                _value = _status.GetMaxEnergy(_energyType);
            }

            bool bChanged = _status.SetCurEnergy(_energyType, _value);
            if (bChanged)
            {
                OnEnergyChange(_status, _energyType);
            }
        }

        /// <summary>
        /// HP for the local player updates the UI only; for others it raises Event_RoleHpChanged.
        /// SP only updates the local UI. Shield and block update the local UI and always raise
        /// Event_RoleShieldChanged.
        /// </summary>
        private void OnEnergyChange(PlayerStatus _status, int _energyType)
        {
            switch (_energyType)
            {
                case PlayerStatus.EnergyType.HP:
                    if (_status.IsMine)
                    {
                        UpdateMineHP_UI(_status);
                    }
                    else
                    {
                        Event_RoleHpChanged(_status.PlayerID, _status.Blood);
                    }
                    break;
                case PlayerStatus.EnergyType.SP:
                    if (_status.IsMine)
                    {
                        UpdateMineSP_UI(_status);
                    }
                    break;
                case PlayerStatus.EnergyType.SEP:
                    if (_status.IsMine)
                    {
                        UpdateMineSEP_UI(_status);
                    }
					Event_RoleShieldChanged(false,_status.PlayerID, _energyType, _status.Shield);
                    break;
                case PlayerStatus.EnergyType.SBP:
                    if (_status.IsMine)
                    {
                        UpdateMineSBP_UI(_status);
                    }
					Event_RoleShieldChanged(false,_status.PlayerID, _energyType, _status.Block);
                    break;
                default:
                    DebugHelper.LogWarningFormat("OnEnergyChange 未處理的EnergyType: {0} ", _energyType);
                    break;
            }
        }
        #endregion

        #region Player kill someone

        /// <summary>
        /// Only an alive victim is processed, so repeated calls for one death do nothing. It sets
        /// the respawn time (the constant in single mode, the DieStayTime field otherwise),
        /// switches to DIED, updates single-mode KD and AI death counts and local kill stats, then
        /// raises the kill events.
        /// </summary>
        public void KillPlayer(int _victim, int _murderer, KillType[] _killTypes = null, int _serialKillCount = 1, bool _assist = false)
        {
            PlayerStatus _victimPlayerStatus = GetPlayerStatus(_victim);
            if (_victimPlayerStatus == null)
            {
                DebugHelper.Log("KillPlayer Failed because victimPlayerStatus == null");
                return;
            }

            if (_victimPlayerStatus.IsAlive)
            {
                bool _isHeadShot = false;
                if (_killTypes != null)
                {
                    foreach (var item in _killTypes)
                    {
                        if (item == KillType.head_shot)
                        {
                            _isHeadShot = true;
                        }
                    }
                }

                // Respawn time is set before SetAliveState so the timer is ready when the death
                // state applies.
                _victimPlayerStatus.RespawnTime = GameLogic.IsSingleMode ? DIED_STAY_TIME : DieStayTime;
                SetAliveState(_victim, PlayerStatus.AliveState.DIED);

                if (GameLogic.IsSingleMode)
                {
                    // KD counts change only for IDs in RoleInfo, matching GetPlayerKdData's need
                    // for that entry.
                    if (ClientData.Instance.GameRoom.RoleInfo.ContainsKey(_murderer))
                    {
                        GetPlayerKdData(_murderer).Kill++;                                      
                    }
                    if (ClientData.Instance.GameRoom.RoleInfo.ContainsKey(_victim))
                    {
                        GetPlayerKdData(_victim).Die++;                        
                    }
                     //紀錄AI被擊殺數量
                    Data_Character_AI _ai = BotManager.GetTable(_victim);
                    if (_ai != null)
                    {
                        ClientData.Instance.GameStatus.AddAiDeath(_ai.PK);

                    }
                        
                }

                if (GameLogic.IsMaintainByMine(_murderer))
                {
                    if (GameLogic.IsSingleMode)
                    {
                        // Keeps the best streak: a stored 3 and a new kill with streak 5 store 5.
                        if (ClientData.Instance.GameStatus.serial_kill < _serialKillCount)
                        {
                            ClientData.Instance.GameStatus.serial_kill = _serialKillCount;
                        }
                        if (_isHeadShot)
                        {
                            ClientData.Instance.GameStatus.headshot++;
                        }
                    }
                    if (Event_UserKillSomeone != null)
                    {
                        Event_UserKillSomeone.Invoke(_serialKillCount,_isHeadShot);
                    }
                }
				// The assist event is independent of who killed, so the local client can be
				// credited with an assist on another player's kill.
				if(_assist && Event_UserAssist != null)
				{
					Event_UserAssist.Invoke();
				}
                if (Event_RoleKilled != null)
                {
                    Event_RoleKilled(_victim, _murderer);
                }

                // Kill types come only from the single-mode PlayerStatus path, so the other
                // callers shown raise no broadcast.
                if (_killTypes != null && Event_BroadCastKill != null)
                {
                    Event_BroadCastKill(_victim, _murderer, _killTypes);
                }
            }
        }
        #endregion

        #region others

        /// <summary>
        /// 取得能量值 (透過type來訂)
        /// </summary>
        /// <param name="_playerID"></param>
        /// <param name="_energyType"></param>
        /// <param name="_isGetMax"></param>
        /// <returns></returns>
        public float GetPlayerEnergy(int _playerID, int _energyType, bool _isGetMax = false)
        {
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null)
            {
                return 0f;
            }

            return _isGetMax ? pStatus.GetMaxEnergy(_energyType) : pStatus.GetCurEnergy(_energyType);
        }

        /// <summary>
        ///   檢查是否免死(護盾護甲)
        /// </summary>
        /// <param name="_varHP"></param>
        /// <param name="_status"></param>
        /// <returns></returns>
        private bool CheckShield(ref float _varHP, PlayerStatus _status)
        {
            // Block goes first: any positive block absorbs the whole hit and loses one point, so a
            // block of 3 stops three hits of any size. The shield then absorbs up to its value.
            // Shield 20 against -50 leaves -30 of damage and an empty shield. Against -15 it
            // leaves shield 5 and no damage, and an exact -20 empties the shield and blocks the
            // hit.
            bool bApplyDamage = true;

            #region 護甲
            float sbpValue = _status.GetCurEnergy(PlayerStatus.EnergyType.SBP);
            if (sbpValue > 0f)
            {
                sbpValue = Mathf.Clamp(sbpValue - 1f, 0f, _status.GetMaxEnergy(PlayerStatus.EnergyType.SBP));
                _status.SetCurEnergy(PlayerStatus.EnergyType.SBP, sbpValue);

                // OnEnergyChange is called directly here, without checking a change flag.
                OnEnergyChange(_status, PlayerStatus.EnergyType.SBP);

                return false;
            }
            #endregion

            #region 護盾,吃強度
            float sepValue = _status.GetCurEnergy(PlayerStatus.EnergyType.SEP);
            if (sepValue > 0f)
            {
                float afterSep = sepValue - Mathf.Abs(_varHP);

                if (afterSep < 0f)
                {
                    _varHP = afterSep;
                    _status.SetCurEnergy(PlayerStatus.EnergyType.SEP, 0f);

                    bApplyDamage = true;
                }
                else
                {
                    _status.SetCurEnergy(PlayerStatus.EnergyType.SEP, afterSep);
                    bApplyDamage = false;
                }

                OnEnergyChange(_status, PlayerStatus.EnergyType.SEP);
            }

            #endregion

            return bApplyDamage;
        }

        /// <summary>
        /// 檢查抗奶效果
        /// </summary>
        /// <returns></returns>
        private void CheckLifeLink(ref float _varHP, int _victimID)
        {
            // Scale is 1 minus the total LifeLink modifier and is used only when below 1, so it
            // can reduce damage but never increase it. A modifier of 0.3 turns -40 into -28. The
            // per-sender totals in mLifeLinkDict are not used here.
            float _lifeLinkScale = GetLifeLinkAdjusting(_victimID);
            if (_lifeLinkScale < 1.0f)
            {
                _varHP = _varHP * _lifeLinkScale;
            }
        }
        /// <summary>
        /// 鎖血
        /// </summary>
        /// <returns></returns>
        private void CheckLockBlood(ref float _currentHp, int _playerID)
        {
            // The floor is the smaller of HP before the hit and the lock-blood HP. With max 100
            // and LockBlood 0.2, HP 50 hit down to 10 is raised to 20, while HP already at 15
            // keeps a floor of 15. With no LockBlood the floor is 0, so overkill is held at
            // exactly 0, which the later checks still treat as lethal.
            float blood = Mathf.Min(GetPlayerStatus(_playerID).GetCurEnergy(PlayerStatus.EnergyType.HP), GetLockBlood(_playerID));
            if (_currentHp < blood)
            {
                _currentHp = blood;
            }
        }

        /// <summary>
        /// A lethal result with Revive active is replaced by max HP times ReviveHP: 50 of 100 with
        /// the default 0.5. All of the player's buffs are then cleared through BuffManager. The HP
        /// is now positive, so DamagePlayer does not report a kill.
        /// </summary>
        private void CheckDirectRevive(ref float _currentHp, CharacterStatus.PlayerStatus _status)
        {
            // 若 是致命傷害 , 且自己有復活機制
            if (_currentHp <= 0f && HasBuff(_status, BuffStatus.Revive))
            {
                _currentHp = _status.GetMaxEnergy(PlayerStatus.EnergyType.HP) * ReviveHP;

                MonoSingletonBase<BuffManager>.Instance.ClearPlayerAllBuff(_status.PlayerID);
            }
        }

        /// <summary>
        /// 打在角色範圍內， 對指定layermask的角色 ，回傳打中數量
        /// </summary>
        /// <param name="_playerID"></param>
        public int GetArroundPlayerCount(int _playerID, int _layerMask, float _radius = 5f)
        {
            // _layerMask is a layer index turned into a mask, so 9 becomes 512. Each collider in
            // the radius that has a NetworkFrame belonging to someone else is counted, so one
            // player with several such colliders counts more than once.
            CharacterOperator oper = GetPlayerOperator(_playerID);
            int mask = 1 << _layerMask;
            Collider[] hits = Physics.OverlapSphere(oper.transform.position, _radius, mask);
            int drunkFriend = 0;
            for (int i = 0; i < hits.Length; i++)
            {
                NetworkFrame _frame = hits[i].GetComponent<NetworkFrame>();

                if (_frame != null && _frame.PlayerID != _playerID)
                {
                    drunkFriend++;
                }
            }

            return drunkFriend;
        }

        public bool HasBuff(int _playerID, BuffStatus _buffType)
        {
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null)
            {
                return false;
            }

            return HasBuff(pStatus, _buffType);
        }

        /// <summary>
        /// Any of the three invincibility levels makes the player immune on the normal damage path.
        /// </summary>
        public bool IsInvincible(int _playerID)
        {
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null)
            {
                return false;
            }

            bool isInvincible = HasBuff(pStatus, BuffStatus.Invincible_Lv1)
                 || HasBuff(pStatus, BuffStatus.Invincible_Lv2)          
                 || HasBuff(pStatus, BuffStatus.Invincible_Lv3);
           
            return isInvincible;
        }

        public bool HasBuff(PlayerStatus _status, BuffStatus _buffType)
        {
            return _status.Buff.HasBuff(_buffType);
        }
        /// <summary>
        /// 着上施加Buff效果
        /// </summary>
        /// <param name="_playerID"></param>
        /// <param name="_buffType"></param>
        /// <param name="_isApply"></param>
        public void ApplyPlayerBuff(int _playerID, BuffStatus _buffType, bool _isApply)
        {
            // bChanged compares the state before the change with the request. Revive, Stealth and
            // Fake are on/off flags that do not stack. Blind and every other type are counters,
            // and Blind also sets camera blur for a locally maintained player from the resulting
            // count. Blind applied twice and removed once leaves count 1 with blur still on. That
            // removal still raises the event, because the buff was active and the request was
            // false.
            PlayerStatus _status = GetPlayerStatus(_playerID);
            if (_status == null)
            {
                return;
            }

            bool bChanged = (HasBuff(_playerID, _buffType) != _isApply);
            switch (_buffType)
            {
                case BuffStatus.Revive:
                case BuffStatus.Stealth:
                case BuffStatus.Fake:
                    if (_isApply)
                    {
                        _status.SetBuffStatusFlag(_buffType, 1);
                    }
                    else
                    {
                        _status.SetBuffStatusFlag(_buffType, 0);
                    }
                    break;
                case BuffStatus.Blind:
                    if (_isApply)
                    {
                        _status.AddBuffStatusFlag(_buffType, 1);
                    }
                    else
                    {
                        _status.AddBuffStatusFlag(_buffType, -1);
                    }
                    // 一定增減 Buff 次數 
                    // 判斷是否數量為0
                    bool bApply = (_status.GetBuffStatusFlag(BuffStatus.Blind) > 0);

                    if (GameLogic.IsMaintainByMine(_playerID) && CameraControlManager.IsExists)
                    {
                        CameraControlManager.Instance.SetCameraBlur(bApply);
                    }
                    break;
                default:
                    // 一定增減 Buff 次數
                    if (_isApply)
                    {
                        _status.AddBuffStatusFlag(_buffType, 1);
                    }
                    else
                    {
                        _status.AddBuffStatusFlag(_buffType, -1);
                    }
                    break;
            }

            if (bChanged && Event_RoleBuffChanged != null)
            {
                Event_RoleBuffChanged(_playerID, _buffType, _isApply);
            }
        }

        /// <summary>
        /// 取得角色傷害修正 , (0.0, ∞)
        /// </summary>
        /// <param name="_playerID"></param>
        /// <returns></returns>
        public float GetDamageAdjusting(int _playerID)
        {
            // Multiplier of 1 plus the Damage modifier, floored at 0, and 0 for an unknown player.
            // A modifier of -1.5 gives 0.
            PlayerStatus playerStatus = GetPlayerStatus(_playerID);
            if (playerStatus == null)
            {
                return 0f;
            }

            float param = 1f + playerStatus.GetStatusParam(ParamType.Damage);
            return param < 0 ? 0 : param;
        }

        /// <summary>
        /// 設定角色傷害修正 , 請先用GetDamageAdjusting做 +=
        /// </summary>
        /// <param name="_playerID"></param>
        /// <param name="_value"></param>
        public void AddDamageAdjusting(int _playerID, float _value)
        {
            PlayerStatus playerStatus = GetPlayerStatus(_playerID);
            if (playerStatus == null)
            {
                return;
            }
            playerStatus.AddStatusParam(ParamType.Damage, _value);
        }

        /// <summary>
        /// 取得角色毀壞修正 , (0.0~∞)
        /// </summary>
        /// <param name="_playerID"></param>
        /// <returns></returns>
        public float GetDemolishAdjusting(int _playerID)
        {
            // Same shape as damage: 1 plus the Demolish modifier, floored at 0.
            PlayerStatus playerStatus = GetPlayerStatus(_playerID);
            if (playerStatus == null)
            {
                return 0f;
            }

            float param = 1f+playerStatus.GetStatusParam(ParamType.Demolish);
            return param < 0 ? 0 : param;
        }

        /// <summary>
        /// 設定角色毀壞修正 , 請先用GetDemolishAdjusting做 +=
        /// </summary>
        /// <param name="_playerID"></param>
        /// <param name="_value"></param>
        public void AddDemolishAdjusting(int _playerID, float _value)
        {
            PlayerStatus playerStatus = GetPlayerStatus(_playerID);
            if (playerStatus == null)
            {
                return;
            }
            playerStatus.AddStatusParam(ParamType.Demolish, _value);
        }


        /// <summary>
        /// 取得角色防禦修正 , (0.0~∞)
        /// </summary>
        /// <param name="_playerID"></param>
        /// <returns></returns>
        public float GetDefenceAdjusting(int _playerID)
        {
            // 1 plus the Defence modifier, floored at mMinDefenceParam.
            PlayerStatus playerStatus = GetPlayerStatus(_playerID);
            if (playerStatus == null)
            {
                return 0f;
            }

            float param = 1f + playerStatus.GetStatusParam(ParamType.Defence);
            return  param < mMinDefenceParam ? mMinDefenceParam : param;
        }

        /// <summary>
        /// 設定角色防禦修正 , 請先用GetDefenceAdjusting做 +=
        /// </summary>
        /// <param name="_playerID"></param>
        /// <param name="_value"></param>
        public void AddDefenceAdjusting(int _playerID, float _value)
        {
            PlayerStatus playerStatus = GetPlayerStatus(_playerID);
            if (playerStatus == null)
            {
                return;
            }
            playerStatus.AddStatusParam(ParamType.Defence, _value);
        }


        /// <summary>
        /// 取得角色移動速度修正 ,[0.0~∞)
        /// </summary>
        /// <param name="_playerID"></param>
        /// <returns></returns>
        public float GetSpeedAdjusting(int _playerID)
        {
            // 1 plus the Speed modifier, floored at 0; a -0.3 slow gives 0.7.
            PlayerStatus playerStatus = GetPlayerStatus(_playerID);
            if (playerStatus == null)
            {
                return 0f;
            }

            float param = 1f+playerStatus.GetStatusParam(ParamType.Speed);

            return param < 0 ? 0 : param;
        }

        /// <summary>
        /// 設定角色移動速度修正 , 請先用GetSpeedAdjusting做 +=
        /// </summary>
        /// <param name="_playerID"></param>
        /// <param name="_value"></param>
        public void AddSpeedAdjusting(int _playerID, float _value)
        {
            // The new multiplier goes to the frame at once, so the player must have a frame.
            PlayerStatus playerStatus = GetPlayerStatus(_playerID);
            if (playerStatus == null)
            {
                return;
            }
            playerStatus.AddStatusParam(ParamType.Speed, _value);
            playerStatus.Frame.SetMoveDirectionScaleValue(GetSpeedAdjusting(_playerID));
        }
        /// <summary>
        /// 鎖血 percent
        /// </summary>
        /// <returns></returns>
        public float GetLockBlood(int _playerID)
        {
            // Returns absolute HP, not a percent: max HP 120 with a modifier of 0.25 gives 30.
            PlayerStatus playerStatus = GetPlayerStatus(_playerID);
            if (playerStatus == null) return 0f;
            float _blood = playerStatus.GetMaxEnergy(PlayerStatus.EnergyType.HP) * playerStatus.GetStatusParam(ParamType.LockBlood);
            return _blood;
        }

        public void AddLockBloodAdjusting(int _playerID, float _value)
        {
            PlayerStatus playerStatus = GetPlayerStatus(_playerID);
            if (playerStatus == null) return;
            playerStatus.AddStatusParam(ParamType.LockBlood, _value);
        }

        /// <summary>
        /// 技能冷卻時間調整
        /// </summary>
        /// <param name="_playerID"></param>
        /// <returns></returns>
        public float GetCoolDownAdjusting(int _playerID)
        {
            // 1 plus the CoolDown modifier with no floor, and 1 for an unknown player instead of
            // 0.
            PlayerStatus playerStatus = GetPlayerStatus(_playerID);
            if (playerStatus == null)
            {
                return 1f;
            }
            return playerStatus.GetStatusParam(ParamType.CoolDown) + 1f;
        }
        public void AddCoolDownAdjusting(int _playerID, float _value)
        {
            PlayerStatus playerStatus = GetPlayerStatus(_playerID);
            if (playerStatus == null)
                return;
            playerStatus.AddStatusParam(ParamType.CoolDown, _value);
        }
        /// <summary>
        ///   射速 
        /// </summary>
        /// <param name="_playerID"></param>
        /// <returns></returns>
        public float GetFiringRateAdjusting(int _playerID)
        {
            // 1 plus the FiringRate modifier with no floor, and 1 for an unknown player.
            PlayerStatus playerStatus = GetPlayerStatus(_playerID);
            if (playerStatus == null) return 1f;
            return playerStatus.GetStatusParam(ParamType.FiringRate) + 1f;
        }
        public void AddFiringRateAdjusting(int _playerID, float _value)
        {
            PlayerStatus playerStatus = GetPlayerStatus(_playerID);
            if (playerStatus == null)
                return;
            playerStatus.AddStatusParam(ParamType.FiringRate, _value);
        }
        /// <summary>
        ///   生命連結2
        /// </summary>
        /// <param name="_playerID"></param>
        /// <returns></returns>
        public float GetLifeLinkAdjusting(int _playerID)
        {
            // 1 minus the total LifeLink modifier with no floor: 0.3 and 0.4 from two sources give
            // 0.3.
            PlayerStatus playerStatus = GetPlayerStatus(_playerID);
            if (playerStatus == null)
                return 1f;
            float value = 1f - playerStatus.GetStatusParam(ParamType.LifeLink);
            return value;
        }

        /// <summary>
        ///   lifelink by id
        /// </summary>
        /// <param name="_playerID"></param>
        /// <param name="_murderID"></param>
        /// <returns></returns>
        public float GetLifeLinkBySenderId(int _playerID, int _murderID)
        {
            PlayerStatus playerStatus = GetPlayerStatus(_playerID);
            if (playerStatus == null)
                return 0f;

            return playerStatus.GetLifeLink(_murderID);
        }
        /// <summary>
        /// Updates both the total modifier used by CheckLifeLink and the per-murderer entry read by
        /// GetLifeLinkBySenderId.
        /// </summary>
        public void AddLifeLinkAdjusting(int _playerID, int _murderID, float _value)
        {
            PlayerStatus playerStatus = GetPlayerStatus(_playerID);
            if (playerStatus == null)
                return;
            playerStatus.AddStatusParam(ParamType.LifeLink, _value);
            playerStatus.AddLifeLink(_murderID, _value);
        }

        /// <summary>
        /// 透過角色ID取得模型ID(由roleID搜尋character的名稱)
        /// </summary>
        /// <param name="_roleID"></param>
        /// <returns></returns>
        public string GetCharacterByRole(string _roleID)
        {
            // Linear scan of the character table for the entry whose 名稱 equals the role ID. It
            // returns that entry's key, or an empty string when there is no match; no match is
            // detected as the default pair from FirstOrDefault.
            if (Data.Character == null || string.IsNullOrEmpty(_roleID))
            {
                return string.Empty;
            }

            var element = Data.Character.rawData.Where(unit => string.Equals(unit.Value.名稱, _roleID)).FirstOrDefault();
            if (element.Equals(default(KeyValuePair<string, Data_Character>)))
            {
                return string.Empty;
            }
            return element.Key;
        }

        /// <summary>
        /// The model getters below fall back to 100 for HP, SP and GP, or an empty string for name
        /// and path, when the table or entry is missing.
        /// </summary>
        public float GetModelHP(string _characterID)
        {
            if (Data.Character == null || Data.Character[_characterID] == null)
            {
                return 100f;            // 帶入預設值100
            }
            return Data.Character[_characterID].HP值;
        }

        public float GetModelSP(string _characterID)
        {
            if (Data.Character == null || Data.Character[_characterID] == null)
            {
                return 100f;            // 帶入預設值100
            }
            return Data.Character[_characterID].SP值;
        }

        public float GetModelGP(string _characterID)
        {
            if (Data.Character == null || Data.Character[_characterID] == null)
            {
                return 100f;            // 帶入預設值100
            }
            return Data.Character[_characterID].GP值;
        }

        public string GetModelName(string _characterID)
        {
            if (Data.Character == null || Data.Character[_characterID] == null)
            {
                return string.Empty;
            }
            return Data.Character[_characterID].名稱;
        }

        public string GetModelPath(string _characterID)
        {
            if (Data.Character == null || Data.Character[_characterID] == null)
            {
                return string.Empty;
            }
            return Data.Character[_characterID].模型圖號;
        }

        /// <summary>
        /// Builds the pool key used by SetPlayerModel and SetRagdoll. Role "A" and skin "B" give
        /// "A_B", and either part empty gives an empty string.
        /// </summary>
        public string GetModelPath(string _roleID, string _skinID)
        {
            if (string.IsNullOrEmpty(_roleID) || string.IsNullOrEmpty(_skinID))
            {
                return string.Empty;
            }
            return string.Format("{0}_{1}", _roleID, _skinID);
        }

        // 靜止時恢復SP的量
        public float GetIdleRecoverSpeedSP(int _playerID)
        {
            // The SP and GP recovery getters look up the player's CharacterID and return 0 when
            // the player or the table entry is missing.
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null)
            {
                return 0f;
            }

            if (Data.Character == null || Data.Character[pStatus.CharacterID] == null)
            {
                return 0f;
            }
            return Data.Character[pStatus.CharacterID].不動時恢復SP量;
        }

        public float GetMoveRecoverSpeedSP(int _playerID)
        {
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null)
            {
                return 0f;
            }

            if (Data.Character == null || Data.Character[pStatus.CharacterID] == null)
            {
                return 0f;
            }
            return Data.Character[pStatus.CharacterID].移動時恢復SP量;
        }

        public float GetZoneRecoverSpeedSP(int _playerID)
        {
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null)
            {
                return 0f;
            }

            if (Data.Character == null || Data.Character[pStatus.CharacterID] == null)
            {
                return 0f;
            }
            return Data.Character[pStatus.CharacterID].靠掩體時恢復SP量;
        }

        public float GetRecoverSpeedGP(int _playerID)
        {
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null)
            {
                return 0f;
            }

            if (Data.Character == null || Data.Character[pStatus.CharacterID] == null)
            {
                return 0f;
            }
            return Data.Character[pStatus.CharacterID].GP恢復量;
        }
        // 自被擊/閃躲時消耗SP
        public float GetDodgeConsumeSP(int _playerID)
        {
            // An unknown player gives 0, but a missing table entry gives 40 instead.
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null)
            {
                return 0f;
            }

            if (Data.Character == null || Data.Character[pStatus.CharacterID] == null)
            {
                return 40f;
            }
            return Data.Character[pStatus.CharacterID].閃躲消耗SP;
        }
        // 一般走路的速度:
        public float GetWalkSpeed(int _playerID)
        {
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null)
            {
                return 0f;
            }

            if (Data.Character == null || Data.Character[pStatus.CharacterID] == null)
            {
                return 0f;
            }
            return Data.Character[pStatus.CharacterID].普通速度;
        }
        // 翻滾的速度:
        public float GetDodgeSpeed(int _playerID)
        {
            // Unlike the getters above, dodge and crouch speed read the table without checking
            // Data.Character or the entry.
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null)
            {
                return 0f;
            }

            return Data.Character[pStatus.CharacterID].翻滾速度;
        }
        // 蹲下走路的速度
        public float GetCrouchSpeed(int _playerID)
        {
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null)
            {
                return 0f;
            }

            return Data.Character[pStatus.CharacterID].蹲下速度;
        }
        // 武器被中彈時的衝擊力:
        public float GetWeaponImpluse(int _playerID)
        {
            // Reads the 死亡慣性力 field of the player's current weapon item. It gives 0 when there is
            // no player, no weapon ID or no item entry.
            PlayerStatus pStatus = GetPlayerStatus(_playerID);
            if (pStatus == null)
            {
                return 0f;
            }

            if (string.IsNullOrEmpty(pStatus.WeaponID))
            {
                return 0f;
            }

            if (Data.Item == null || Data.Item[pStatus.WeaponID] == null)
            {
                return 0f;
            }

            return Data.Item[pStatus.WeaponID].死亡慣性力;
        }

        /// <summary>
        /// Ignores weapon changes until the local player is registered, then loads the new weapon
        /// by its item ID.
        /// </summary>
        private void OnChangeAttackStyle(IWeapon _weapon)
        {
            PlayerStatus mineStatus = GetPlayerStatus(mMinePlayerID);
            if (mineStatus == null)
            {
                return;
            }

            SetPlayerWeapon(mMinePlayerID, _weapon.WData.ID);
        }

        private void OnStageTimeUp()
        {
            SetPlayerFreeze(MinePlayerID, true);
        }

        /// <summary>
        /// Moves the Owner to a spawn point chosen by SpawnPointManager. With no manager or no
        /// point it does nothing.
        /// </summary>
        public void GotoRespawn(int _playerID)
        {
            // 修正單機模式，越界回歸
            PlayerStatus _status = GetPlayerStatus(_playerID);
            if (_status == null)
            {
                return;
            }
            if (SpawnPointManager.IsExists)
            {
                Transform _spawnPoint = SpawnPointManager.Instance.GetSpawnPoint_Cube(_playerID, true);
                if (_spawnPoint == null)
                {
                    return;
                }
                _status.Owner.transform.position = _spawnPoint.position;
                _status.Owner.transform.rotation = _spawnPoint.rotation;
            }
        }

        ///	取得 自己的 NetworkFrame
        public NetworkFrame GetLocalPlayer()
        {
            // The local frame getters index Table directly and need the local player to be
            // registered.
            return Table[MinePlayerID].Frame;
        }

        ///	取得 自己的 NetworkFrame 的 RolePose
        public RolePose GetLocalPlayerRolePose()
        {
            return Table[MinePlayerID].Frame.CurRolePose;
        }

        ///	取得 自己的 NetworkFrame 的 ActionState
        public ActionState GetLocalPlayerActionState()
        {
            return Table[MinePlayerID].Frame.CurrentActionState;
        }

        /// <summary>
        /// 取得本地玩家的角色Body位置
        /// </summary>
        public Vector3 GetLocalPlayerBodyPoint()
        {
            // Returns Vector3.zero when the local player or model is missing.
            if (Table.ContainsKey(MinePlayerID))
            {
                CharacterOperator oper = Table[MinePlayerID].CharacterOper;
                if (oper != null)
                {
                    return oper.RoleBodyPt.position;
                }
            }
            return Vector3.zero;
        }

        /// <summary>
        /// 取得本地玩家的角色Look PT
        /// </summary>
        public Transform GetLocalPlayerLookPtTrans()
        {
            if (Table.ContainsKey(MinePlayerID))
            {
                CharacterOperator oper = Table[MinePlayerID].CharacterOper;
                if (oper != null)
                {
                    return oper.RoleLookPt;
                }
            }
            return null;
        }

        /// <summary>
        /// 取得本地玩家的角色Look PT
        /// </summary>
        public Vector3 GetLocalPlayerLookPoint()
        {
            if (Table.ContainsKey(MinePlayerID))
            {
                CharacterOperator oper = Table[MinePlayerID].CharacterOper;
                if (oper != null)
                {
                    return oper.RoleLookPt.position;
                }
            }
            return Vector3.zero;
        }

        /// <summary>
        /// 取得本地玩家目前正在使用的槍口位置
        /// </summary>
        public Vector3 GetLocalPlayerShootPoint()
        {
            // Logs and returns Vector3.zero when the shoot point cannot be read. CanInteract then
            // measures from the world origin.
            if (Table.ContainsKey(MinePlayerID))
            {
                WeaponOperator weaponOper = Table[MinePlayerID].WeaponOper;
                if (weaponOper != null)
                {
                    Transform pt = weaponOper.GetUsingShootPoint();
                    if (pt != null)
                    {
                        return pt.position;
                    }
                }
            }
            DebugHelper.LogWarning("取得自身武器ShootPoint點錯誤");
            return Vector3.zero;
        }

        /// <summary>
        /// Without a delay the animation plays at once. Otherwise a coroutine on this component
        /// waits first, and it stops if this object is destroyed.
        /// </summary>
        public void LocalPlayerPlaySkillAnimation(SkillData _skillData, Action<bool , SkillData> _callback, float _delayTime = 0f)
        {
            if (_delayTime <= 0f)
            {
                RoleController role = (RoleController)Table[MinePlayerID].Frame;
                role.PlaySkillAnimation(_skillData, _callback);
            }
            else
            {
                StartCoroutine(PlaySkillAnimation(_skillData, _callback, _delayTime));
            }
        }

        /// <summary>
        /// Table is read after the wait, so the animation plays on whatever frame the local player
        /// has when the delay ends.
        /// </summary>
        private IEnumerator PlaySkillAnimation(SkillData _skillData, Action<bool , SkillData> _callback, float _delayTime = 0f)
        {
            yield return new UnityEngine.WaitForSeconds(_delayTime);

            RoleController role = (RoleController)Table[MinePlayerID].Frame;
            role.PlaySkillAnimation(_skillData, _callback);
        }

        /// <summary>
        /// 取得第一人稱的OffSet（只有當地玩家有辦法用這個功能）
        /// </summary>
        public float GetLocalPlayerThrowOffset()
        {
            // Defaults to 0.35. Only the leaning poses use the model's ThrowOffset, and only when
            // it is positive.
            float _offset = 0.35f;

            switch (GetLocalPlayerRolePose())
            {
                case RolePose.AgainstL:
                case RolePose.AgainstR:
                    if (GetPlayerStatus(MinePlayerID).CharacterOper.ActData.ThrowOffset > 0f)
                    {
                        _offset = GetPlayerStatus(MinePlayerID).CharacterOper.ActData.ThrowOffset;
                    }
                    break;
            }
            return _offset;
        }

        /// <summary>
        /// 取得本地玩家的RoleController
        /// </summary>
        /// <returns></returns>
        public RoleController GetRoleController()
        {
            // Casts the local frame to RoleController; null when the local player or frame is
            // missing.
            PlayerStatus playerStatus = GetPlayerStatus(MinePlayerID);
            if (playerStatus == null || playerStatus.Frame == null)
            {
                return null;
            }
            return (RoleController)playerStatus.Frame;
        }

        public int GetMineTeam()
        {
            PlayerStatus playerStatus = GetPlayerStatus(MinePlayerID);
            if (playerStatus == null)
            {
                return 0;
            }

            return playerStatus.Team;
        }
        #endregion


        #region Setter

        /// <summary>
        /// Takes the weapon for WeaponID from the pool. A different instance replaces the old one,
        /// which is cleared and recycled. When loading fails, the old weapon is kept, or the method
        /// gives up if there was none. The kept weapon then gets LoD and its model setup.
        /// </summary>
        private void SetWeapon(PlayerStatus _status)
        {
            if (_status == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(_status.WeaponID))
            {
                return;
            }

            WeaponOperator operNew = WeaponTable.LoadRes(_status.WeaponID);
            if (operNew != null)
            {
                if (_status.WeaponOper != null && _status.WeaponOper != operNew)
                {
                    _status.WeaponOper.Clear();
                    WeaponTable.RecycleRes(_status.WeaponOper.gameObject.name, _status.WeaponOper);
                }
                _status.WeaponOper = operNew;
            }
            else
            {
                if (_status.WeaponOper == null)
                {
                    DebugHelper.LogError("WeaponOperator is null, some funtion will failed.");
                    return;
                }
                else
                {
                    DebugHelper.LogWarning("New WeaponOperator can not be loaded, use old WeaponOperator.");
                }
            }

            if (_status.WeaponOper != null)
            {
                _status.WeaponOper.OpenLoD(!_status.IsMine);
                _status.WeaponOper.SetModel(_status);
            }
        }

        /// <summary>
        /// Hides the live model and loads its ragdoll from the pool under "role_skin_RagDoll",
        /// which the loader maps to the model's bundle. It then copies the model's pose onto the
        /// ragdoll and pushes it with the stored hit point and impulse. The weapon switches to
        /// ragdoll mode even without a model.
        /// </summary>
        private void SetRagdoll(PlayerStatus _status)
        {
            if (_status == null)
            {
                return;
            }

            if (_status.CharacterOper != null)
            {
                // 將重力搬到ragDoll + 設定ragDoll動畫
                SetPlayerDisplay(_status.PlayerID, false);
                
                string _filePath = GetRagdollFileName(GetModelPath(_status.ModelName, _status.ModelSkin));
                _status.RagDoll = ModelTable.LoadRes(_filePath);
                

                // Layers are not copied, so every matched bone of the ragdoll is moved to the
                // ragdoll layer.
                CopyTransformsRecurse(_status.CharacterOper.transform, _status.RagDoll.transform, false);
                if (_status.RagDoll.RagDollPt != null)
                {
                    _status.RagDoll.RagDollPt.AddForce(_status.HitPoint, _status.Impulse);
                }
            }

            if (_status.WeaponOper != null)
            {
                _status.WeaponOper.SetRagDoll();
            }
        }

        /// <summary>
        /// 暫時存放的位置
        /// </summary>
        /// <param name="_modelID"></param>
        /// <returns></returns>
        private static string GetRagdollFileName(string _modelID)
        {
            // Appends "_RagDoll": "A_B" becomes "A_B_RagDoll", the suffix LoadCharacterAsset
            // strips to find the bundle.
            return string.Format("{0}_{1}", _modelID, "RagDoll");
        }
        #endregion

        #region 回收機制
        /// <summary>
        /// Lets other code return a model instance to the pool under a given key. The ModelTable
        /// getter builds the pool when needed, so the null check always passes.
        /// </summary>
        public void RecycleModel(string _modelID, CharacterOperator _oper)
        {
            if (_oper == null)
            {
                return;
            }
            if (ModelTable != null)
            {
                ModelTable.RecycleRes(_modelID, _oper);
            }
        }
        #endregion

        #region 工具函式
        /// <summary>
        /// don't reference from PathologicalGames
        /// </summary>
        /// <param name="_src"></param>
        /// <param name="_dst"></param>
        /// <param name="_copyLayer"></param>
        private void CopyTransformsRecurse(Transform _src, Transform _dst, bool _copyLayer)
        {
            // Walks the destination hierarchy and matches each child by name among the source's
            // direct children. Positions or rotations with NaN or infinity are skipped, and
            // destination children with no same-named source child keep their own transforms.
            if (_src == null || _dst == null)
            {
                return;
            }
            if (!IsNaNOrInfinity(_src.position))
            {
                _dst.position = _src.position;
            }
            if (!IsNaNOrInfinity(_src.rotation))
            {
                _dst.rotation = _src.rotation;
            }
            if (_copyLayer)
            {
                _dst.gameObject.layer = _src.gameObject.layer;
            }
            else
            {
                _dst.gameObject.layer = LayerManager.RagdollLayerValue;
            }

            foreach (Transform child in _dst)
            {
                Transform curSrc = _src.Find(child.name);
                if (curSrc != null)
                {
                    CopyTransformsRecurse(curSrc, child, _copyLayer);
                }
            }
        }

        /// <summary>
        /// 防止參數的向量值會是non-number 或是 infinity
        /// </summary>
        /// <param name="_vector"></param>
        /// <returns>是"否": false ; 是"是":true</returns>
        public static bool IsNaNOrInfinity(Vector3 _vector)
        {
            // True if any component is NaN or infinite.
            bool bResult = false;

            if (float.IsInfinity(_vector.x) || float.IsNaN(_vector.x)
                || float.IsInfinity(_vector.y) || float.IsNaN(_vector.y)
                || float.IsInfinity(_vector.z) || float.IsNaN(_vector.z))
            {
                bResult = true;
            }
            return bResult;
        }

        /// <summary>
        /// 防止參數的向量值會是non-number 或是 infinity
        /// </summary>
        /// <param name="_quaternion"></param>
        /// <returns>是"否": false ; 是"是":true</returns>
        public static bool IsNaNOrInfinity(Quaternion _quaternion)
        {
            // True if any of the four components is NaN or infinite.
            bool bResult = false;

            if (float.IsInfinity(_quaternion.x) || float.IsNaN(_quaternion.x)
                || float.IsInfinity(_quaternion.y) || float.IsNaN(_quaternion.y)
                || float.IsInfinity(_quaternion.z) || float.IsNaN(_quaternion.z)
                || float.IsInfinity(_quaternion.w) || float.IsNaN(_quaternion.w))
            {
                bResult = true;
            }
            return bResult;
        }
        #endregion

        #region FreeGameUIManager Setting

        /// <summary>
        /// These UI updaters do nothing when there is no UIManager. HP, SP and shield send
        /// normalized fractions, while block sends its raw count.
        /// </summary>
        private void UpdateMineHP_UI(PlayerStatus _mineStatus)
        {
            if (UIManager.Instance == null)
            {
                return;
            }
            UIManager.Instance.SetPlayerHP(_mineStatus.Blood);
        }

        private void UpdateMineSP_UI(PlayerStatus _mineStatus)
        {
            if (UIManager.Instance == null)
            {
                return;
            }
            UIManager.Instance.SetPlayerSP(_mineStatus.Stamina);
        }

        private void UpdateMineSEP_UI(PlayerStatus _mineStatus)
        {
            if (UIManager.Instance == null)
            {
                return;
            }
            UIManager.Instance.SetPlayerSEP(_mineStatus.Shield);
        }

        private void UpdateMineSBP_UI(PlayerStatus _mineStatus)
        {
            if (UIManager.Instance == null)
            {
                return;
            }
            UIManager.Instance.SetPlayerSBP(_mineStatus.Block);
        }

        /// <summary>
        /// Passes the raw amounts to the UI, and only the ones above zero, matching
        /// ActivePlayerShield.
        /// </summary>
        private void ActiveMineShield(float _sep, float _sbp)
        {
            if (!UIManager.IsExists)
                return;
            if (_sep > 0f )
            {
                UIManager.Instance.ActiveSEP(_sep);
            }
            if (_sbp > 0f)
            {
                UIManager.Instance.ActiveSBP(_sbp);
            }
		}
		#endregion


		#region 工廠方法
		/// <summary>
		/// Baseline status: the energy pools are created, and PlayerID is int.MinValue until a real
		/// ID is assigned. Names and weapon are empty strings, the state is ALIVE, and no scene
		/// objects are linked.
		/// </summary>
		public static CharacterStatus.PlayerStatus CreatePlayerStatus()
		{
			CharacterStatus.PlayerStatus newStatus = new CharacterStatus.PlayerStatus();

			newStatus.InitEnergy();
			newStatus.IsMine = false;
			newStatus.IsPartner = false;
			newStatus.PlayerID = int.MinValue;
			newStatus.CharacterID = string.Empty;
			newStatus.ModelName = string.Empty;
			newStatus.ModelSkin = string.Empty;
            newStatus.WeaponID = string.Empty;
			newStatus.SetAliveState(CharacterStatus.PlayerStatus.AliveState.ALIVE);
			newStatus.IsFreeze = false;
			newStatus.CharacterCtrl = null;
			newStatus.CharacterOper = null;
			newStatus.Owner = null;
			newStatus.RagDoll = null;
			newStatus.HitPoint = Vector3.zero;
			newStatus.Impulse = 0f;

			return newStatus;
		}

		/// <summary>
		/// Without an instance it returns the baseline without role, skin or energy values.
		/// Otherwise each maximum is set before its current value, HP starts at _initialHP and SP
		/// starts full; _maxGP is not used here.
		/// </summary>
		public static CharacterStatus.PlayerStatus CreatePlayerStatus(string _roleID,string _skinID,float _initialHP,float _maxHP,float _maxSP,float _maxGP)
		{
			CharacterStatus.PlayerStatus newStatus = CreatePlayerStatus();
			if(Instance == null)
			{
				return newStatus;
			}


			newStatus.CharacterID = Instance.GetCharacterByRole(_roleID);
			newStatus.ModelName = _roleID;
			newStatus.ModelSkin = _skinID;
			newStatus.SetMaxEnergy(CharacterStatus.PlayerStatus.EnergyType.HP , _maxHP);
			newStatus.SetCurEnergy(CharacterStatus.PlayerStatus.EnergyType.HP , _initialHP);
			newStatus.SetMaxEnergy(CharacterStatus.PlayerStatus.EnergyType.SP, _maxSP);
			newStatus.SetCurEnergy(CharacterStatus.PlayerStatus.EnergyType.SP, _maxSP);

			return newStatus;
		}
		#endregion

		#region other
		/// <summary>
		/// Null for an unregistered ID. This is the lookup behind every null, 0 or false fallback
		/// in the per-player methods.
		/// </summary>
		private PlayerStatus GetPlayerStatus(int _playerID)
		{
			PlayerStatus pStatus = null;
			Table.TryGetValue(_playerID, out pStatus);
			return pStatus;
		}

		#endregion
		#endregion
	}
}
