/*
 * Holds the game's static data tables, plus the client's serializable payload classes and its
 * per-room state. Data keeps one DataUnitMan per table, each a dictionary from a row's Id to its
 * row object. Load starts a chain of coroutines that fetches the tables one after another, fills
 * those dictionaries and calls OnLoaded on every row. A table that cannot be fetched or cast, or
 * that has no rows, sets HasFailures and is skipped while the rest keep loading, so callers should
 * check HasFailures once the returned instruction finishes. Several of the payload classes extend
 * SCommonResult and override OnReadDict to parse nested lists or dictionaries, while RoomData
 * answers per-room questions such as the player's team or name.
 */
using DataStorage;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// Every field is static, so all code in the process reads the same dictionaries once Load has
    /// filled them.
    /// </summary>
    public class Data
    {
        static public DataUnitMan<Data_AccountRank> AccountRank = new DataUnitMan<Data_AccountRank>();
        static public DataUnitMan<Data_Attendance> Attendance = new DataUnitMan<Data_Attendance>();
        static public DataUnitMan<Data_Ballistic> Ballistic = new DataUnitMan<Data_Ballistic>();
        static public DataUnitMan<Data_CharacterSkill> CharacterSkill = new DataUnitMan<Data_CharacterSkill>();
        static public DataUnitMan<Data_CharacterRank> CharacterRank = new DataUnitMan<Data_CharacterRank>();
        static public DataUnitMan<Data_Item> Item = new DataUnitMan<Data_Item>();
        static public DataUnitMan<Data_LuckyBag> LuckyBag = new DataUnitMan<Data_LuckyBag>();
        static public DataUnitMan<Data_Mall> Mall = new DataUnitMan<Data_Mall>();
        static public DataUnitMan<Data_Material> Material = new DataUnitMan<Data_Material>();
        static public DataUnitMan<Data_Mission> Mission = new DataUnitMan<Data_Mission>();
        static public DataUnitMan<Data_Single_Section_1> Single_section_1 = new DataUnitMan<Data_Single_Section_1>();
        static public DataUnitMan<Data_Single_Section_2> Single_section_2 = new DataUnitMan<Data_Single_Section_2>();
        static public DataUnitMan<Data_Weapon_Level> Weapon_Level = new DataUnitMan<Data_Weapon_Level>();
        static public DataUnitMan<Data_Buff> Buff = new DataUnitMan<Data_Buff>();
        static public DataUnitMan<Data_Character> Character = new DataUnitMan<Data_Character>();
        static public DataUnitMan<Data_Character_AI> Character_AI = new DataUnitMan<Data_Character_AI>();
        static public DataUnitMan<Data_Monster> Monster = new DataUnitMan<Data_Monster>();
        static public DataUnitMan<Data_Monster_Skill> Monster_Skill = new DataUnitMan<Data_Monster_Skill>();
        static public DataUnitMan<Data_Drop_Item> Drop_Item = new DataUnitMan<Data_Drop_Item>();
        static public DataUnitMan<Data_Pay_Ui> Pay_Ui = new DataUnitMan<Data_Pay_Ui>();
        static public DataUnitMan<Data_Capsule_Type> Gacha = new DataUnitMan<Data_Capsule_Type>();
        static public DataUnitMan<Data_Star> Star = new DataUnitMan<Data_Star>();
        static public DataUnitMan<Data_CharacterSkillTree> CharacterSkillTree = new DataUnitMan<Data_CharacterSkillTree>();
        /// <summary>
        /// Skin, Iap and DirectPurchase use their own manager types, but TableLoader passes them
        /// where a DataUnitMan&lt;T&gt; is expected, so they can be used as one.
        /// </summary>
        static public DataUnitMan_Skin<Data_Character_Skin> Skin = new DataUnitMan_Skin<Data_Character_Skin>();
        static public Data_Iap.DataUnitMan_Iap<Data_Iap> Iap = new Data_Iap.DataUnitMan_Iap<Data_Iap>();
        static public DataUnitMan<Data_Rank_Reward> Rank_Reward = new DataUnitMan<Data_Rank_Reward>();
        static public DataUnitMan<Data_Parameters> Params = new DataUnitMan<Data_Parameters>();
        static public DataUnitMan_DirectPurchase<Data_DirectPurchase> DirectPurchase = new DataUnitMan_DirectPurchase<Data_DirectPurchase>();

        /// <summary>
        /// Set on the first Load call. Because it is private and nothing in this class clears it,
        /// tables are requested at most once, and Clear does not reset it.
        /// </summary>
        static bool Inited = false;

        /// <summary>
        /// True once any table has failed during the current Load. It is reset to false only at the
        /// start of Load and is set from the nested TableLoader, which can reach the private
        /// setter.
        /// </summary>
        static public bool HasFailures
        {
            get;
            private set;
        }

        /// <summary>
        /// Empties the dictionaries of the managers listed here and leaves Inited set, so a later
        /// Load call returns null and does not refill them.
        /// </summary>
        static public void Clear()
        {
            AccountRank.Clear();
            Attendance.Clear();
            Ballistic.Clear();
            CharacterSkill.Clear();
            CharacterRank.Clear();
            Item.Clear();
            Mall.Clear();
            Material.Clear();
            Mission.Clear();
            Single_section_1.Clear();
            Single_section_2.Clear();
            Weapon_Level.Clear();
            Buff.Clear();
            Character.Clear();
            Monster.Clear();
            Monster_Skill.Clear();
            Drop_Item.Clear();
            Pay_Ui.Clear();
            Gacha.Clear();
            Star.Clear();
            Skin.Clear();
            Iap.Clear();
            Params.Clear();
            DirectPurchase.Clear();
        }

        /// <summary>
        /// On the first call this returns the coroutine that fills the tables. Later calls return
        /// null, which a Unity coroutine yielding on it treats as a one-frame wait, not as waiting
        /// for loading. HasFailures is reset before the coroutine starts, so it reflects only this
        /// run.
        /// </summary>
        static public YieldInstruction Load()
        {
            if (Inited)
                return null;
            Inited = true;
            HasFailures = false;
            return Undead.StartCo(Load_co());
        }

        /// <summary>
        /// Wraps a fresh TableLoader so that the instruction returned by Load completes only after
        /// every table has been attempted.
        /// </summary>
        static IEnumerator Load_co()
        {
            var loader = new TableLoader();
            yield return loader.Load();
        }

        /// <summary>
        /// Loads tables strictly in sequence: each LoadTable call starts its own coroutine and
        /// Load_co yields on it before starting the next, so only one table is in flight at a time.
        /// </summary>
        class TableLoader
        {
            public YieldInstruction Load()
            {
                return Undead.StartCo(Load_co());
            }

            IEnumerator Load_co()
            {
                // Each call pairs the row type, the stored asset type and a table name, and that
                // name serves as both the path suffix and the asset name. For example,
                // "account_rank" gives path "data/account_rank" and asset "account_rank". OnLoaded
                // hooks of earlier tables run before later tables have any rows.
                yield return LoadTable<Data_AccountRank, DataStorage_Account_Rank>("account_rank", AccountRank);
                yield return LoadTable<Data_Attendance, DataStorage_Attendance>("attendance", Attendance);
                yield return LoadTable<Data_Ballistic, DataStorage_Ballistic>("ballistic", Ballistic);
                yield return LoadTable<Data_CharacterSkill, DataStorage_Character_Skill>("character_skill", CharacterSkill);
                yield return LoadTable<Data_CharacterRank, DataStorage_Character_Rank>("character_rank", CharacterRank);
                yield return LoadTable<Data_Item, DataStorage_Item>("item", Item);
                yield return LoadTable<Data_LuckyBag, DataStorage_LuckyBag>("luckybag", LuckyBag);
                yield return LoadTable<Data_Mall, DataStorage_Mall>("mall", Mall);
                yield return LoadTable<Data_Material, DataStorage_Material>("material", Material);
                yield return LoadTable<Data_Mission, DataStorage_Mission>("mission", Mission);
                yield return LoadTable<Data_Single_Section_1, DataStorage_Single_Section_1>("single_section_1", Single_section_1);
                yield return LoadTable<Data_Single_Section_2, DataStorage_Single_Section_2>("single_section_2", Single_section_2);
                yield return LoadTable<Data_Weapon_Level, DataStorage_Weapon_Level>("weapon_level", Weapon_Level);
                yield return LoadTable<Data_Buff, DataStorage_Buff>("buff", Buff);
                yield return LoadTable<Data_Character, DataStorage_Character>("character", Character);
                yield return LoadTable<Data_Character_AI, DataStorage_Character_AI>("character_ai", Character_AI);
                yield return LoadTable<Data_Monster, DataStorage_Monster>("monster", Monster);
                yield return LoadTable<Data_Monster_Skill, DataStorage_Monster_Skill>("monster_skill", Monster_Skill);
                yield return LoadTable<Data_Drop_Item, DataStorage_Drop_Item>("drop_item", Drop_Item);
                yield return LoadTable<Data_Pay_Ui, DataStorage_Pay_Ui>("pay_ui", Pay_Ui);
                yield return LoadTable<Data_Capsule_Type, DataStorage_Capsule_Type>("capsule_type", Gacha);
                yield return LoadTable<Data_Star, DataStorage_Star>("star", Star);
                yield return LoadTable<Data_CharacterSkillTree, DataStorage_CharacterSkillTree>("character_skill_tree", CharacterSkillTree);
                yield return LoadTable<Data_Character_Skin, DataStorage_Character_Skin>("character_skin", Skin);
                yield return LoadTable<Data_Iap, DataStorage_Iap>("iap", Iap);
                yield return LoadTable<Data_Rank_Reward, DataStorage_Rank_Reward>("rank_reward", Rank_Reward);
                // This table name is mixed case, so the path requested is "data/Direct_Purchase"
                // and the asset name is "Direct_Purchase".
                yield return LoadTable<Data_DirectPurchase, DataStorage_DirectPurchase>("Direct_Purchase", DirectPurchase);
            }

            /// <summary>
            /// T is the row type stored in the manager. T2 is the ScriptableObject type the asset
            /// is requested as, and it must also implement IDataStorage&lt;T&gt; for the cast in
            /// LoadTable_co to succeed.
            /// </summary>
            YieldInstruction LoadTable<T, T2>(string _tableName, DataUnitMan<T> _unitMan)
                where T : DataUnit, new()
                where T2 : ScriptableObject
            {
                return Undead.StartCo(LoadTable_co<T, T2>(_tableName, _unitMan));
            }

            IEnumerator LoadTable_co<T, T2>(string _tableName, DataUnitMan<T> _unitMan)
                where T : DataUnit, new()
                where T2 : ScriptableObject
            {
                // Fetches the container at "data/" plus the table name and waits for it. On
                // failure it logs the loader's error, flags HasFailures and abandons only this
                // table.
                var load = AssetMan.Load("data/" + _tableName, true);
                yield return load.Wait();
                if (!load.IsSucceed)
                {
                    Data.HasFailures = true;
                    DebugHelper.LogErrorFormat("下載datatable失敗 : {0}", load.Error);
                    yield break;
                }

                // Asks the loaded target for an asset named exactly as the table, typed as T2, and
                // waits for the asynchronous request.
                var loadReq = load.Target.LoadAssetAsync<T2>(_tableName);
                yield return loadReq;

                // The asset must implement IDataStorage<T>. A missing asset, or one of another
                // type, gives null here and is logged with the table name and the expected
                // interface.
                var table = loadReq.asset as IDataStorage<T>;
                if (table == null)
                {
                    Data.HasFailures = true;
                    DebugHelper.LogErrorFormat("轉型失敗 [{0}] : {1}", _tableName, typeof(IDataStorage<T>).Name);
                    yield break;
                }

                // A null list and an empty list are logged with different messages, but both flag
                // HasFailures and add no rows from this table.
                if (table.datas == null)
                {
                    Data.HasFailures = true;
                    DebugHelper.LogErrorFormat("資料清單為空 [{0}] : {1}", _tableName, typeof(IDataStorage<T>).Name);
                    yield break;
                }

                if (table.datas.Count < 1)
                {
                    Data.HasFailures = true;
                    DebugHelper.LogErrorFormat("無資料 [{0}] : {1}", _tableName, typeof(IDataStorage<T>).Name);
                    yield break;
                }

                // Rows are keyed by Id, so a duplicate Id replaces the earlier row while OnLoaded
                // still runs for both. Rows left from an earlier fill stay unless an Id replaces
                // them. Each row's OnLoaded runs right after it is stored, so it can see earlier
                // rows of this table but not later ones.
                for (int i = 0; i < table.datas.Count; ++i)
                {
                    var data = table.datas[i];
                    _unitMan.rawData[data.Id] = data;
                    data.OnLoaded();
                }
            }
        }
    }

    /// <summary>
    /// Base for every table row: Id is the key DataUnitMan stores it under, and OnLoaded is an
    /// overridable hook called once per row as the loader stores it.
    /// </summary>
    public class DataUnit
    {
        public string Id;
        public virtual void OnLoaded() { }
    }

    public class DataUnitMan<T> where T : DataUnit
    {
        /// <summary>
        /// Public and written directly by TableLoader, bypassing the indexer.
        /// </summary>
        public Dictionary<string, T> rawData = new Dictionary<string, T>();

        /// <summary>
        /// Used only to name the row type in the missing-key warning.
        /// </summary>
        System.Type mDataType = typeof(T);

        /// <summary>
        /// The getter logs a warning naming the id and row type when the id is absent, then returns
        /// null. A null id reaches Dictionary.TryGetValue, which throws ArgumentNullException. The
        /// setter adds or replaces without any check.
        /// </summary>
        public T this[string _id]
        {
            get
            {
                T result;
                if (!rawData.TryGetValue(_id, out result))
                    DebugHelper.LogWarningFormat("Can't find [{0}] in [{1}]", _id, mDataType.Name);
                return result;
            }
            set
            {
                rawData[_id] = value;
            }
        }

        /// <summary>
        /// Unlike the indexer, this logs nothing. A null or empty id returns false without touching
        /// the dictionary, and an id stored with a null value also returns false, so true always
        /// comes with a non-null row.
        /// </summary>
        public bool TryGet(string _id, out T _ouput)
        {
            if (string.IsNullOrEmpty(_id))
            {
                _ouput = null;
                return false;
            }

            var result = rawData.TryGetValue(_id, out _ouput);
            return result && _ouput != null;
        }

        public void Clear()
        {
            rawData.Clear();
        }
    }

    /// <summary>
    /// Stores a field name passed to the constructor, whose parameter is _filedName. The value is
    /// exposed as fieldName, which is readable anywhere and set only here.
    /// </summary>
    public class DataMappingAttribute : System.Attribute
    {
        public DataMappingAttribute(string _filedName)
        {
            fieldName = _filedName;
        }

        public string fieldName { get; private set; }
    }
}

namespace Ixvirex
{
    /// <summary>
    /// The hits array uses JfxHits, the same per-target result type that SHit and SItemHit carry.
    /// </summary>
    [System.Serializable]
    public class SHP
    {
        // 誰被打了
        public int who;
        // 打中誰
        public JfxHits[] hits;
        // 對血量造成什麼影響
        public string buff;
    }
}

namespace Ixvirex
{
    [System.Serializable]
    class SSP
    {
        public int who;  //  誰
        public float patch;  // 補丁(可不用)
    }

    [System.Serializable]
    public class SBuff
    {
        /// <summary>
        /// The status field below is an int, not this enum, so compare through a cast: Off is 0, On
        /// is 1 and Immediate is 2.
        /// </summary>
        public enum BuffStatus : int
        {
            Off,
            On,
            Immediate
        }

        // 誰被重置 (重跑 ability瀏覽<- 服務端自行判定)
        public int who;
        //  runtime ID
        public int rid;
        // buff ID
        public string id;
        // 狀態 off/on
        public int status;
        //持續時間(off無功能)
        public int duration;
        //效果  Effect別名
        public Effect[] effects;

        /// <summary>
        /// Each effect pairs a numeric command with an integer argument array; nothing here fixes
        /// the array's length.
        /// </summary>
        [System.Serializable]
        public class Effect
        {
            public int cmd;  //  指令
            public int[] args;  //  參數(list)
        }
    }

    [System.Serializable]
    class SBuffExtra
    {
        /// <summary>
        /// Starts as an empty string rather than null, so it can be read before any value is
        /// assigned.
        /// </summary>
        public string effect = string.Empty;
        public int rid;
        public int[] shield;
    }
}

namespace Ixvirex
{
    // 語音頻道
    [System.Serializable]
    public class CVoiceChannel
    {
        public int channel;
    }

    /// <summary>
    /// Extends SCommonResult, so besides the channel number it carries whatever common result
    /// fields and parsing that base defines.
    /// </summary>
    [System.Serializable]
    public class SVoiceChannel : SCommonResult
    {
        public int channel;
    }
}

namespace Ixvirex
{
    // 擊中
    [System.Serializable]
    public class SHit
    {
        // 射線起點
        public float[] origin;
        // 射線打到哪
        public float[] hitPosition;
        // 射線方向
        public float[] direction;
        // 道具類型
        public string item;
        // 技能類型
        public string skillID;
        // 打誰
        public int who;
        // 直接攻擊
        public JfxHits[] hits;
    }

    [System.Serializable]
    public class JfxHits
    {
        // 誰中拉
        public int target;
        // 補丁
        public float patch;
        // 結果
        public float result;
        /// <summary>
        /// headshot and critical are held as ints rather than bools.
        /// </summary>
        public int headshot;
        public int critical;
    }
}

namespace Ixvirex
{
    /// <summary>
    /// A count and a sleep value fixed by the constructor; the private setters mean no outside code
    /// can change them afterwards.
    /// </summary>
    public class csThreadTestSet
    {
        public csThreadTestSet(int _count, int _sleep)
        {
            Count = _count;
            Sleep = _sleep;
        }

        public int Count
        {
            get;
            private set;
        }

        public int Sleep
        {
            get;
            private set;
        }
    }
}

namespace Ixvirex
{
    [System.Serializable]
    public class CBuySceneItem
    {
        // 道具id
        public string item_id;
        public int mode;
    }

    [System.Serializable]
    public class CUseItem
    {
        public float[] position;
        public float[] orientation;
        public string itemID;
    }

    [System.Serializable]
    public class SBuySceneItem : SCommonResult
    {
        // 獲得道具內容
        public Ixvirex.JfxItem[] get_item;
        // 感知道具內容
        public Ixvirex.JfxUser user;
    }

    [System.Serializable]
    public class SItemChange : SCommonResult
    {
        //道具id
        public string itemID;
        //冷卻時間
        public float cooldown;
        //剩餘數量
        public int amount;
        //patch
        public int patch;
        //是否拿取
        public int acquired;
    }

    [System.Serializable]
    public class SUseItem : SCommonResult
    {
        //誰
        public int rid;
        //道具id
        public string itemID;
        //位置
        public float[] position;
        //方向
        public float[] orientation;
        //道具rid
        public int itemRID;

        /// <summary>
        /// True only when position has exactly three components and orientation exactly four; a
        /// null array or any other length fails. For example, position [1,0,2] with a three-element
        /// orientation gives false. Check this before reading either array by index.
        /// </summary>
        public bool IsValid
        {
            get
            {
                bool isValidPosition = position != null && position.Length == 3;
                bool isValidOrientation = orientation != null && orientation.Length == 4;

                return isValidPosition && isValidOrientation;
            }
        }
    }

    [System.Serializable]
    public class SItemHit : SCommonResult
    {
        //道具id
        public string itemID;
        //道具rid
        public int itemRID;
        //被打到誰
        public int who;
        //位置
        public float[] position;
        //打到的東西
        public JfxHits[] hits;
    }

    [System.Serializable]
    public class SItemPoint
    {
        /// <summary>
        /// Inside SItemPoint the name Data refers to this nested class, not to Ixvirex.Data with
        /// its static tables, so code here must qualify the outer one.
        /// </summary>
        [System.Serializable]
        public class Data
        {
            public int id;
            public int open;
            public float[] position;
            public float[] orientation;
            public float[] dimensions;
        }
        public Data[] data;
    }
}

namespace Ixvirex
{
    public class BattleMemberPanelSetting
    {
        public GameMode     Mode;
        public bool         KeepSelected;   // 會繼續保持選中 不會被重置 會保留武器、角色、技能清單什麼的
        public bool         NeedCreateTeam; // 需要建立隊伍 
        public bool         IsRetryGame;    // 是否再戰模式
        public bool         IsCustomGame;   // 是否出模式
    }

    [System.Serializable]
    public class CTeamCreate
    {
        public int mode;
        public string weapon;
        public string role;
        public string skin;
        public string friend;
        public int nteam;
        public int team_size;
        public string map;
        public int teamNO;
        public int chapter;
        public int section;
        public int region;
        public Ixvirex.JfxItem[] item;
    }

    [System.Serializable]
    public class STeamCreate : SCommonResult
    {
        public int mode;
        public string weapon_id;
        public string team_id;
        public string role;
        public string skin;
        /// <summary>
        /// Default kept when nothing overwrites it during deserialization; STeamJoin starts the
        /// same field at 8.
        /// </summary>
        public int party_size = 4;
        public int nteam;
        public int team_size;
        public int region;
        public int teamNO;
    }

    [System.Serializable]
    class CMemberInvite
    {
        public string fuid;
    }

    [System.Serializable]
    class CMemberInviteByName
    {
        public string name;
    }

    [System.Serializable]
    public class STeamInvite : SCommonResult
    {
        public int mode;
        public string team_id;
        /// <summary>
        /// Starts at 1, the same region default used by STeamJoin and RoomData.
        /// </summary>
        public int region = 1;
        public string name;
    }

    [System.Serializable]
    class CTeamJoin
    {
        public string team_id;
        public string weapon;
        public string role;
        public string skin;
        public JfxItem[] item;
    }

    [System.Serializable]
    public class STeamJoin : SCommonResult
    {
        public int mode;
        public string team_id;
        public string weapon_id;
        public string role;
        public string skin;
        public int party_size = 8;
        public int region = 1;
    }

    [System.Serializable]
    public class STeamInfo : SCommonResult
    {
        public JfxMember[] members;
        public string map;

        public List<string> Team1 = new List<string>();
        public List<string> Team2 = new List<string>();

        /// <summary>
        /// Reads "team" as a list of lists: the first inner list fills Team1 and, if there is a
        /// second, it fills Team2, and any further entries are ignored. When "team" is absent,
        /// Team1 and Team2 keep their current values. Index 0 is read whenever the list is present,
        /// so a present list is expected to have at least one entry.
        /// </summary>
        protected override void OnReadDict(Dictionary<string, object> _dict)
        {
            var team = JsonFx.Json.ObjectUtility.GetListValue<string, object>(_dict, "team", null);
            if (team != null)
            {
                // An inner entry that is not a List<object> becomes null through the as cast, and
                // GetTeam turns null into an empty list.
                Team1 = GetTeam(team[0] as List<object>);
                if (team.Count > 1)
                {
                    Team2 = GetTeam(team[1] as List<object>);
                }
            }
        }

        /// <summary>
        /// Always returns a new list, empty for null input. Each element goes through
        /// Tools.ToString, so a list holding 12 and "ab" yields two strings, the first being
        /// whatever Tools.ToString(12) returns.
        /// </summary>
        List<string> GetTeam(List<object> _list)
        {
            var result = new List<string>();

            if (_list == null)
                return result;

            for (int i = 0; i < _list.Count; i++)
            {
                result.Add(Tools.ToString(_list[i]));
            }

            return result;
        }
    }

    [System.Serializable]
    public class SMemberCancel : SCommonResult
    {
        public string name = string.Empty;
    }

    [System.Serializable]
    public class SInviteList : SCommonResult
    {
        public FriendData[] friend;
    }

    [System.Serializable]
    public class SNearbyFriends : SCommonResult
    {
        public FriendData[] friend;
    }

    [System.Serializable]
    class CReadyStart
    {
        public string weapon;
        public string role;
        public string skin;
        public JfxItem[] item;
    }

    [System.Serializable]
    public class SReadyStart : SCommonResult
    {
        public string weapon;
        public string role;
        public string skin;
        public string weapon_id;
        public string name;
    }

    [System.Serializable]
    class SWaitingStart : SCommonResult
    {
        /// <summary>
        /// 30 is the starting value, kept if the payload does not set it.
        /// </summary>
        public float countdown = 30f;
    }

    [System.Serializable]
    class CTeamStart
    {
        public int mode;
        public int region;
        public int nteam;
        public int team_size;
        public int teamNO;
    }

    [System.Serializable]
    public class STeamStart : SCommonResult
    {
        public string map;
        public int region;
        public int mode;
        public int elo;
        public string team_id;
    }
}

namespace Ixvirex
{ 
    /// <summary>
    /// Inherits remainingTime from SRemainingTime, which extends SCommonResult, so one message
    /// carries the start settings, the time left and the common result fields.
    /// </summary>
    [System.Serializable]
    public class SGameBegin : SRemainingTime
    {
        public int mode;
        public int reconnected;
        public int multi_play_times;
        public int winningScore;
    }

    [System.Serializable]
    public class SRemainingTime : SCommonResult
    {
        public float remainingTime;
    }

    /// <summary>
    /// Mutable per-room state. Rid is the key that GetMineTeam and GetMySkillList look up in
    /// LoadingRoleTable and RoleInfo.
    /// </summary>
    public class RoomData
    {
        public int Rid;
        public string Gid = string.Empty;
        public string Map;
        public int Region = 1;
        public float Time = 300f;
        public GameMode GameMode;
        public Dictionary<int, GameRoleData> RoleInfo = new Dictionary<int, GameRoleData>();
        public Dictionary<string, int> ItemDict = new Dictionary<string, int>();
        public Dictionary<int, LoadingRoleData> LoadingRoleTable = new Dictionary<int, LoadingRoleData>();
        //單人模式基本資料
        public Data_Single_Section_2 SinglePlayInfo;

        /// <summary>
        /// Worked out from GameMode on every read: Single, Assassin and Tutorial give SinglePlayer,
        /// and every other mode, including any enum value added later, falls through to OnlineGame.
        /// </summary>
        public ClientType NetworkType
        {
            get
            {
                switch (GameMode)
                {
                case GameMode.Single:
                case GameMode.Assassin:
                case GameMode.Tutorial:
                    return ClientType.SinglePlayer;

                default:
                    return ClientType.OnlineGame;
                }
            }
        }

        // 我的隊伍(1/2)
        public int GetMineTeam()
        {
            // Takes Team from the LoadingRoleTable entry keyed by Rid. If the table is null or has
            // no such entry the result is 1; for example, Rid 5 with no entry returns team 1.
            int result = 0;
            if (LoadingRoleTable != null && LoadingRoleTable.ContainsKey(Rid))
            {
                result = LoadingRoleTable[Rid].Team;
            }
            else
            {
                result = 1;
            }
            return result;
        }

        /// <summary>
        /// Falls back to a generated label when the rid has no RoleInfo entry, so rid 7 gives
        /// "Player 7". An existing entry returns its NickName, even when that is empty.
        /// </summary>
        public string GetPlayerName(int _rid)
        {
            GameRoleData data;
            if (RoleInfo.TryGetValue(_rid, out data))
            {
                return data.NickName;
            }

            return string.Format("Player {0}", _rid);
        }

        /// <summary>
        /// Returns the list at index 0 of BattleSkillList for the entry keyed by Rid, or null when
        /// there is no entry. Index 0 is read unconditionally, so the entry needs at least one
        /// list. The same list object is returned, so changes made through it show in the entry.
        /// </summary>
        public List<string> GetMySkillList()
        {
            GameRoleData data;
            if (RoleInfo.TryGetValue(Rid, out data))
            {
                return data.BattleSkillList[0];
            }

            return null;
        }
    }

    /// <summary>
    /// Per-player record whose stats are kept as separate lists. It starts with empty lists, an
    /// empty nickname and a Fuid of "-1".
    /// </summary>
    public class GameRoleData
    {
        public string NickName = string.Empty;
        public string Fuid = "-1";
        public List<string> RoleList = new List<string>();
        public List<float> HpNowList = new List<float>();
        public List<float> HpMaxList = new List<float>();
        public List<float> SpNowList = new List<float>();
        public List<float> SpMaxList = new List<float>();
        public List<float> GpNowList = new List<float>();
        public List<float> GpMaxList = new List<float>();
        public List<string> SkinList = new List<string>();
        public List<WeaponExtra> WeaponList = new List<WeaponExtra>();
        /// <summary>
        /// A list of skill lists; GetMySkillList reads only the one at index 0.
        /// </summary>
        public List<List<string>> BattleSkillList = new List<List<string>>();
        public List<List<string>> PassiveSkillList = new List<List<string>>();
        public int Level;
        public int Team;
        public int Arm;
        public float FirePower;
    }

    // 武器額外資料
    public class WeaponExtra
    {
        public string ItemID = string.Empty;
        /// <summary>
        /// Level starts at 1, while every Ex value starts at zero until set.
        /// </summary>
        public int Level = 1;
        public float ExDamage;
        public float ExPenetrate;
        public float ExCritical;
        public float ExFireRate;
        public int ExClip;
        public float ExReloadSpeed;
        public float ExPreheatTime;
        public float ExBlastRange;
    }
}

namespace Ixvirex
{
    [System.Serializable]
    public class SMatchStart : SCommonResult
    {
        public string userid;
        public string name;
        public string role;
        public string skin;
        /// <summary>
        /// weapon is an int while weapon_id is a string; the two are separate fields carried side
        /// by side.
        /// </summary>
        public int weapon;
        public string weapon_id;

        public int region;
        public int mode;
        public int nteam;
        public int team_size;
        public string map;
        public string id;

        public int multi_play_times;

        
        public JfxSkill[] skill;
        public JfxItem[] item;
    }

    [System.Serializable]
    public class JfxItem
    {
        public string item_id;
        public int item_num;
    }

    [System.Serializable]
    public class JfxUser
    {
        public int[] money;
    }

    [System.Serializable]
    public class JfxSkill
    {
        public int skill_lv;
        public string skill_name;
        public string active_id;
        public string skill_id;
    }

    [System.Serializable]
    public class JfxMember
    {
        public string fuid;
        public string name;
        public string role;
        public string skin;
        public int ready;
    }
}

namespace Ixvirex
{
    // Lobby
    public class LoadingRoleData
    {
        public int Rid;
        public string Name;
        public string Role;
        public string Skin;
        public string PicURL;
        public bool HasPhoto { get; set; }
        public string Weapon;
        public int WeaponLevel;
        public float Force;
        public int Record;
        public int Level;
        //我的隊伍(1/2)
        public int Team;
        public float Progress;
        public int PanelIndx;
    }
}

namespace Ixvirex
{
    // 更新位置
    [System.Serializable]
    public class CUpdateLocation
    {
        public float[] location;
    }
}

namespace Ixvirex
{
    [System.Serializable]
    public class SGetTeamInviteCode : SCommonResult
    {
        public string localization = string.Empty;
        public Dictionary<string, string> args = new Dictionary<string, string>();

        /// <summary>
        /// Lets the base parse its common fields first, then reads "localization", which is empty
        /// if absent, and copies every "args" entry into the string dictionary. args is cleared
        /// first so an instance read twice keeps no keys from the earlier payload. Each value goes
        /// through GetStringValue with an empty-string default rather than a direct cast.
        /// </summary>
        protected override void OnReadDict(Dictionary<string, object> _dict)
        {
            base.OnReadDict(_dict);

            localization = JsonFx.Json.ObjectUtility.GetStringValue<string, object>(_dict, "localization", string.Empty);

            args.Clear();
            var argsDict = JsonFx.Json.ObjectUtility.GetDictionaryValue<string, object>(_dict, "args", null);
            if (argsDict != null)
            {
                foreach(var arg in argsDict)
                {
                    args[arg.Key] = JsonFx.Json.ObjectUtility.GetStringValue<string, object>(argsDict, arg.Key, string.Empty);
                }
            }
        }
    }

    /// <summary>
    /// Unset string fields start empty rather than null, while item stays null until assigned.
    /// </summary>
    [System.Serializable]
    public class CJoinTeamByInviteCode
    {
        public string code = string.Empty;
        public string weapon = string.Empty;
        public string role = string.Empty;
        public string skin = string.Empty;
        public JfxItem[] item = null;
    }
}
