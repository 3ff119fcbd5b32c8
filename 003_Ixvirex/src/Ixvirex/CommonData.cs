/*
 * Defines the data shapes for messages about skills, kills, revives, game state, match results,
 * rewards and capture points, plus client-side wrappers for player stats, attendance rewards,
 * friends and backpack items. Most types are plain serializable classes of public fields. Server
 * replies that derive from SCommonResult can also be filled by FromDict, which sets result and err
 * and then calls the virtual OnReadDict so a subclass such as SGameSweep can read its own keys.
 * GameStatus counts item uses and AI deaths during play, and ReadyParam copies those counts into
 * its public fields before the status is sent. ItemData.CreateItemData picks a concrete item
 * subclass from the first entry of an item-type list.
 */
using JsonFx.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Ixvirex
{

	#region Game Data
	
	//----------------------< SUpdateState >----------------------

	[System.Serializable]
	public class CUseSkill{
		/// <summary>
		/// Fields of a skill-use request; position and orientation are raw float arrays, and no
		/// code here checks their lengths.
		/// </summary>
		public float[] position;
		public float[] orientation;
		public string skillID;
		public int[] targetRID;
	}

	[System.Serializable]
	public class SUseSkill : SCommonResult{
		/// <summary>
		/// Extends SCommonResult, so a reply also carries result and err and can be checked with
		/// IsSucceed; rid and skillRID are kept as separate fields.
		/// </summary>
		public int rid;
		public string skillID;
		public int skillRID;
		public float[] position;
		public float[] orientation;
		public int[] targetRID;
	}

	[System.Serializable]
	public class SSkillState : SCommonResult{
		/// <summary>
		/// cooldown is a float, like the other timing values in these messages.
		/// </summary>
		public string skillID;
		public float cooldown;
	}

	[System.Serializable]
	public class SSkillObjectSpawn : SCommonResult{
		/// <summary>
		/// A spawned skill object has its own objectRID, apart from rid; SSkillObjectDestroy refers
		/// to the object by that objectRID.
		/// </summary>
		public int rid;
		public int objectRID;
		public string skillID;
		public float HP;
		public float[] position;
		public float[] orientation;
		public int[] targetRID;
	}

	[System.Serializable]
	public class SSkillObjectDestroy : SCommonResult{
		public int objectRID;
	}

	[System.Serializable]
	public class SSkillTarget : SCommonResult{
		public int skillRID;
		/// <summary>
		/// hitType is a plain int and is not mapped to an enum anywhere in this code.
		/// </summary>
		public int hitType;
		public float[] hitPosition;
		public int targetRID;
	}

    //----------------------< SStateUpdate >----------------------

    [System.Serializable]
    public class SKill
    {
        /// <summary>
        /// Every field defaults to zero. Flags such as firstBlood, terminated and headshot are
        /// stored as ints rather than bools.
        /// </summary>
        public int who = 0;
        public int victim = 0;
        public int serial = 0;
        public float timeout = 0f;
        public int firstBlood = 0;
        public int terminated = 0;
        public int headshot = 0;
        public int assist = 0;
    }

    [System.Serializable]
    public class SRevive
    {
        public int who = 0;
        /// <summary>
        /// hp is a float here, while BasePointData.PointData stores hp as an int.
        /// </summary>
        public float hp = 0;
        public float[] position;
        public float[] orientation;
    };

    //----------------------< SGameState >----------------------

    [System.Serializable]
    public class SPersonal
    {
        [System.Serializable]
        public class Data
        {
            public int who = 0;
            public int kills = 0;
            public int deaths = 0;
            public int assist = 0;
            public int score = 0;
            public int medal = 0;

            public int capture = 0;
            public int destroy = 0;
        }

        /// <summary>
        /// One Data entry for each player reported.
        /// </summary>
        public Data[] data;
    }

    [System.Serializable]
    public class GameStatus
    {
        /// <summary>
        /// Working lists that AddItemUse and AddAiDeath grow during play. The public item_using and
        /// aiDeath arrays are filled from them only when ReadyParam runs.
        /// </summary>
        private List<JfxItem> useItemRecord = new List<JfxItem>();
        private List<JfxAiDeath> aiDeathRecord = new List<JfxAiDeath>();

        public int kill = 0;
        public int serial_kill = 0;
        public int headshot = 0;
        public int hp_keeping = 0;
        /// <summary>
        /// Counters default to zero and are set from outside this class. Only kill and shisha_sosei
        /// are also written by ReadyParam.
        /// </summary>
        public int death_count = 0; // 總死亡人數
        public int highest_combo = 0; // 最高連斬次數
        /// <summary>
        /// Stays null until ReadyParam runs. It then holds a snapshot, so records added later
        /// appear only after ReadyParam runs again.
        /// </summary>
        public JfxItem[] item_using;
        public JfxAiDeath[] aiDeath;
        public int shisha_sosei = 0;
        public float total_dead_time = 0f; // 玩家從死亡至重生正常繼續遊戲的總時間

        /// <summary>
        /// Searches the list for the id and bumps its count. A new record starting at 1 is added
        /// only when none is found. For example, calls with "a", "b", "a" leave a:2 and b:1. The
        /// search is linear in the number of distinct ids.
        /// </summary>
        public void AddItemUse(string _itemID)
        {
            for (int i = 0; i < useItemRecord.Count; ++i)
            {
                if (useItemRecord[i].item_id == _itemID)
                {
                    ++useItemRecord[i].item_num;
                    return;
                }
            }
            JfxItem item = new JfxItem{ item_id = _itemID, item_num = 1 };
            useItemRecord.Add(item);
        }

        /// <summary>
        /// Same count-or-append logic as AddItemUse, keyed on the AI id. Repeated deaths of the
        /// same id increment die instead of adding a duplicate entry.
        /// </summary>
        public void AddAiDeath(string _aiPK)
        {
            for (int i = 0; i < aiDeathRecord.Count; ++i)
            {
                if (aiDeathRecord[i].aiID == _aiPK)
                {
                    ++aiDeathRecord[i].die;
                    return;
                }
            }
            JfxAiDeath aiDeath = new JfxAiDeath {aiID = _aiPK, die = 1 };
            aiDeathRecord.Add(aiDeath);
        }

        /// <summary>
        /// Must run before the status is sent, so that the public fields reflect the records
        /// gathered during play.
        /// </summary>
        public void ReadyParam()
        {
            PlayerKD kd = null;
            // Looks up the local player's PlayerKD by the current room's Rid. If no entry exists,
            // kill keeps its previous value.
            ClientData.Instance.GameKD.TryGetValue(ClientData.Instance.GameRoom.Rid, out kd);
            if (kd != null)
                kill = kd.Kill;

            item_using = useItemRecord.ToArray();
            aiDeath = aiDeathRecord.ToArray();

            // Copies the respawn handler's total used count at the moment this method is called.
            shisha_sosei = GameLogic.Instance.RespawnHandler.TotalUsedCount;
        }
    }

    [System.Serializable]
    public class JfxAiDeath
    {
        public string aiID;
        public int die;
    }

    public class PlayerKD
    {
        /// <summary>
        /// Medal kinds. The Medal property itself is a plain int, so nothing here enforces these
        /// values.
        /// </summary>
        public enum MedalType
        {
            None = 0,
            MVP = 1,
            Assist = 2,
            Kill = 3,
            Capture = 4,
            Destroy = 5,
        }

        public int Rid = 0;

        /// <summary>
        /// Static and shared by every PlayerKD. The empty default handler lets setters raise the
        /// event without a null check when no one has subscribed.
        /// </summary>
        public static event Action<PlayerKD> Event_SetKD = _player => { };

        public GameRoleData RoleData { get; set; }

        /// <summary>
        /// Each stat is held in an IntCode and read and written through its Value. The Kill, Die,
        /// Assist, Capture and Destroy setters also raise Event_SetKD; the Medal and Score setters
        /// do not.
        /// </summary>
        private IntCode mKill = new IntCode(0);
        public int Kill
        {
            get { return mKill.Value; }
            set
            {
                mKill.Value = value;
                Event_SetKD(this);
            }
        }
        private IntCode mDie = new IntCode(0);
        public int Die
        {
            get { return mDie.Value; }
            set
            {
                mDie.Value = value;
                Event_SetKD(this);
            }
        }
        private IntCode mAssist = new IntCode(0);
        public int Assist
        {
            get { return mAssist.Value; }
            set
            {
                mAssist.Value = value;
                Event_SetKD(this);
            }
        }

        private IntCode mCapture = new IntCode(0);
        public int Capture
        {
            get { return mCapture.Value; }
            set
            {
                mCapture.Value = value;
                Event_SetKD(this);
            }
        }

        private IntCode mDestroy = new IntCode(0);
        public int Destroy
        {
            get { return mDestroy.Value; }
            set
            {
                mDestroy.Value = value;
                Event_SetKD(this);
            }
        }

        private IntCode mMedal = new IntCode(0);
        public int Medal
        {
            get { return mMedal.Value; }
            set
            {
                mMedal.Value = value;
            }
        }

        private IntCode mScore = new IntCode(0);
        public int Score
        {
            get { return mScore.Value; }
            set
            {
                mScore.Value = value;
            }
        }

        /// <summary>
        /// Assigns through the property setters, so Event_SetKD fires three times during
        /// construction (Kill, Die, Assist). Capture and Destroy stay 0 without firing.
        /// </summary>
        public PlayerKD(GameRoleData _data, int _rid, int _kill, int _die, int _assist, int _score, int _medal)
        {
            RoleData = _data;

            Rid = _rid;
            Kill = _kill;
            Die = _die;
            Assist = _assist;
            Score = _score;
            Medal = _medal;
        }

        /// <summary>
        /// Fires Event_SetKD five times during construction, once each for Kill, Die, Assist,
        /// Capture and Destroy. Subscribers therefore see the object while it is only partly
        /// filled.
        /// </summary>
        public PlayerKD(GameRoleData _roleData, SPersonal.Data _gameData)
        {
            RoleData = _roleData;

            Rid = _gameData.who;
            Kill = _gameData.kills;
            Die = _gameData.deaths;
            Assist = _gameData.assist;
            Score = _gameData.score;
            Medal = _gameData.medal;
            Capture = _gameData.capture;
            Destroy = _gameData.destroy;
        }
    }

    [System.Serializable]
    public class SGameState
    {
        [System.Serializable]
        public class ShelterUnit
        {
            public int id = 0;
            public float hp = 0;
            public int rawID = 0;
            public float[] position;
            public float[] orientation;
            public float[] dimensions;
        }

        /// <summary>
        /// Groups the sections of a game-state message. EscortTargetData and EscortStateData
        /// declare no fields, so escortTarget and escortState carry no values when filled.
        /// </summary>
        public SPersonal personal;
        public SBuff[] buff;
        public SItemPoint itemPoint;
        public SScore score;
        public ShelterUnit[] shelter;
        public SRevive[] player;
        public OccupyPointData capturePoint;
        public OccupyStateData capturePointState;
        public EscortTargetData escortTarget;
        public EscortStateData escortState;
        public BasePointData.PointData[] points;

        /// <summary>
        /// Remaining match time as a float.
        /// </summary>
        public float remainingTime;
    }

    [System.Serializable]
    public class SScore
    {
        [System.Serializable]
        public class Data
        {
            public int team = 0;
            public int score = 0;
        }

        public Data[] data;
    }

    //----------------------< SMessage >----------------------

    [System.Serializable]
    public class SMessage
    {
	    public string msg;
    }

    //----------------------< SFinal >----------------------

    [System.Serializable]
    public class SFinal
    {
        /// <summary>
        /// Result values. TeamResultUnit.result is a plain int expected to hold one of these
        /// values.
        /// </summary>
        public enum ResultType
        {
            win = 1, // 勝利
            loss = -1, // 敗北
            tie = 0, // テイがく(+_+)
        }
        //VICTORY=1
        //DEFEAT=-1
        [System.Serializable]
        public class TeamResultUnit
        {
            public int team;
            public int result;
        }
        [System.Serializable]
        public class Reward : ISDataUpdated
        {
            /// <summary>
            /// The -1 defaults mark fields that were never filled. Updated reports false while
            /// gamoney is still -1. userExp defaults to 0 instead.
            /// </summary>
            public int gamoney = -1;
            public int roleExp = -1;
            public int userExp = 0;
            public int rankingScore;
            public string eventItem = string.Empty;
            public int eventItemNum = -1;

            [Serializable]
            public class DropUnit : Ixvirex.UI.Lobby.IRewardItem
            {
                public int item_num;
                public string item_id;
                public string BackPackID { get; set; }
                public int Type { get; set; }

                public string Id
                {
                    get
                    {
                        return item_id;
                    }
                }

                public int Count
                {
                    get
                    {
                        return item_num;
                    }
                }
            }

	        /// <summary>
	        /// Drop entries expose Id and Count through IRewardItem by reading item_id and
	        /// item_num.
	        /// </summary>
	        public DropUnit[] drop;
            public string chest;

            [Serializable]
            public class Activity : ISDataUpdated{
                public int gamoney = -1;
                public int roleExp = 0;
                public int userExp = 0;
                public int rankingScore = -1;
                public float bonus;

                /// <summary>
                /// Reports false only when both gamoney and rankingScore are still at their -1
                /// defaults. For example, gamoney -1 with rankingScore 40 still counts as updated.
                /// </summary>
                bool ISDataUpdated.Updated
                {
                    get
                    {
                        if (gamoney == -1 && rankingScore == -1) return false;
                        return true;
                    }
                }
            }
            public Activity activity;
            /// <summary>
            /// Only gamoney decides this. A reward with exp filled but gamoney left at -1 reports
            /// not updated.
            /// </summary>
            bool ISDataUpdated.Updated
            {
                get {
                    if (gamoney == -1) return false;
                    return true;
                }
            }
        }

        public int region = 1;
        public SPersonal personal;
        public TeamResultUnit[] teamResult;
        public Reward reward;
        public int multi_play_times;
        public double duo;
        public float partyRemainTime;

        /// <summary>
        /// Stays 0 until RecordReceivedTime is called. That call should happen when the message
        /// arrives, so the stored time matches its arrival.
        /// </summary>
        public float ReceivedTime { get; private set; }

        /// <summary>
        /// Stores Unity's Time.time, which is in seconds since the game started and so is
        /// comparable only with other Time.time readings.
        /// </summary>
        public void RecordReceivedTime()
        {
            ReceivedTime = UnityEngine.Time.time;
        }
    }

    //----------------------< SRookieReward >----------------------

    [System.Serializable]
    public class SRookieReward
    {
        [System.Serializable]
        public class Item
        {
            public string backpack_id;
            public string item_id;
            public int num;
        }

        public Item[] level_up;
        public Item[] loser_gift;
    }

    //----------------------< SCommonResult >----------------------

    [System.Serializable]
    public class SCommonResult
    {
        public string err;
        /// <summary>
        /// A result of 1 means success, as tested by IsSucceed. Any other value counts as failure.
        /// </summary>
        public int result;

        public bool IsSucceed
        {
            get
            {
                return result == 1;
            }
        }

        /// <summary>
        /// With a null dictionary, sets result to 0 and an error text and returns without calling
        /// OnReadDict. Otherwise result and err are read first, so an override of OnReadDict can
        /// already check IsSucceed.
        /// </summary>
        public void FromDict(Dictionary<string, object> _dict)
        {
	        if (_dict == null)
	        {
		        result = 0;
		        err = "invaild data";
		        return;
	        }

            result = _dict.GetIntValue("result");
            err = _dict.GetStringValue("err");

            OnReadDict(_dict);
        }
        /// <summary>
        /// Hook for subclasses that read extra keys. The base version does nothing.
        /// </summary>
        protected virtual void OnReadDict(Dictionary<string, object> _dict)
        {}
    }

    //----------------------< CGameFinish >----------------------

	[System.Serializable]
	public class CGameFinish
	{
		public int mode;
		public int[] score;
        public JfxItem[] item_consume;
        /// <summary>
        /// Created with every instance, so gameStatus is never null unless reassigned. ReadyParam
        /// still has to run on it before sending.
        /// </summary>
        public GameStatus gameStatus = new GameStatus();

        /// <summary>
        /// Reads score[0] and score[1] directly. The score array must be set and hold at least two
        /// entries before either property is read.
        /// </summary>
        public int Team1Score
        {
            get
            {
                return (score[0]);
            }
        }
        public int Team2Score
        {
            get
            {
                return (score[1]);

            }
        }
	}

    //----------------------< SGameFinish >----------------------

	[System.Serializable]
	public class SGameFinish : SCommonResult
	{
		[System.Serializable]
		public class DropUnit
		{
            /// <summary>
            /// left_time is a string here, unlike the int left_time in SCommonItem.
            /// </summary>
            public string left_time;
			public int item_num;
			public string item_id;
		}

		public string role;
		public int chapter;
		public int section;
		public int gamoney;
		public int exp;
		public int medal;
		public DropUnit[] drop;
		public int victory;
	}

	//----------------------< CGameSweep >----------------------

	[System.Serializable]
	public class CGameSweep
	{
		public int mode;
		public string role;
		public int chapter;
		public int section;
	}

	//----------------------< SGameSweep >----------------------

	[System.Serializable]
	public class SGameSweep : SCommonResult
	{
		[System.Serializable]
		public class DropUnit
		{
			public int item_num;
			public string item_id;
		}

		/// <summary>
		/// Sections kept as raw dictionaries; they are left null when the reply failed.
		/// </summary>
		public Dictionary<string, object> roles;
		public Dictionary<string, object> backpack;
		public Dictionary<string, object> stage;
		public Dictionary<string, object> user;
		public DropUnit[] drop;
		public int exp;
		public int gamoney;

		/// <summary>
		/// On failure, returns before reading anything, leaving every field at its default. This
		/// relies on FromDict having set result before it calls this method.
		/// </summary>
		protected override void OnReadDict(Dictionary<string, object> _dict)
		{
            if (!IsSucceed)
                return;

			roles = _dict.GetDictionaryValue("roles");
			backpack = _dict.GetDictionaryValue("backpack");
			stage = _dict.GetDictionaryValue("stage");
			user = _dict.GetDictionaryValue("user");

			Drops(_dict);

            exp = _dict.GetIntValue("exp");
            gamoney = _dict.GetIntValue("gamoney");
		}

		/// <summary>
		/// A missing drop list leaves drop null. Otherwise the array matches the list length, and
		/// an entry that is not a dictionary still becomes a DropUnit with a null id and a count of
		/// 0.
		/// </summary>
		private void Drops(Dictionary<string, object> _dict)
		{
			List<object> list = _dict.GetListValue("drop");
			if (list == null) return;

			drop = new DropUnit[list.Count];
			for (int i = 0; i < list.Count; i++)
			{
				var unit = drop[i] = new DropUnit();

				Dictionary<string, object> dict = list.GetDictionaryValue(i);
				if (dict == null) continue;

				unit.item_id = dict.GetStringValue("item_id");
				unit.item_num = dict.GetIntValue("item_num");
			}
		}
	}
	#endregion
	//----------------------< SLevelUP >----------------------

	[System.Serializable]
	public class SLevelUP : SCommonResult
	{
		[System.Serializable]
		public class User
		{
            public int[] stamina;
            public int[] level;
            public int unlock_mode;

            /// <summary>
            /// Requires both stamina and level to be present with exactly two elements each. Any
            /// other length counts as no data.
            /// </summary>
            public bool hasData
            {
                get
                {
                    return (stamina != null && stamina.Length == 2 &&
                            level != null && level.Length == 2);
                }
            }
		}

		[System.Serializable]
		public class Role
		{
            public int[] arm;
            public int[] level;
            public int[] hp;

            public bool hasData
            {
                get
                {
                    // All three arrays must be present with exactly two elements each.
                    return (arm    != null && arm.Length == 2 &&
                            level  != null && level.Length == 2 &&
                            hp     != null && hp.Length == 2);
                }
            }
		}

		public User user;
		public Role role;
	}

	//----------------------< CSetRound >----------------------

	[System.Serializable]
	public class ChangeRoundData
	{
		/// <summary>
		/// Carries only the team number, defaulting to 0.
		/// </summary>
		public int team = 0;
	}

    //----------------------< BasePointData >----------------------
    [Serializable]
    public class BasePointData
    {
        [Serializable]
        public class PointData
        {
            public int id;
            public int rid; // monster rid
            public int hp;
            public int maxHP;
            public int team;
            public ExtraData extra;
        }

        [Serializable]
        public class ExtraData
        {
            public string model;
        }

        /// <summary>
        /// Each PointData carries its own hp, maxHP and team; these are ints here, not floats.
        /// </summary>
        public PointData[] points;
    }

    //----------------------< EscortTargetData >----------------------
    public class EscortTargetData
    {
        [Serializable]
        public class ExtraData
        {
            public string model;
        }
    }

    public class EscortStateData
    {}

    public class EscortObstacleData
    {}

    //----------------------< OccupyPointData >----------------------

    [System.Serializable]
    public class OccupyPointData
    {
        /// <summary>
        /// Names for the status values. State casts status directly, so any other number becomes an
        /// unnamed enum value.
        /// </summary>
        public enum PointState
        {
            Init = 0, // 尚未開始計算控制時間
            Start = 1 // 開始計算控制時間
        }

        [System.Serializable]
        public class ExtraData
        {
            public string model;
            /// <summary>
            /// Per-point settings from extra: a time length, a speed-up factor, a centre position
            /// and a radius.
            /// </summary>
            public float timeLength;
            public float speedupFactor;
            public float[] position;
            public float radius;
        }

        public int id;
        public int status;
        public ExtraData extra;

        public PointState State
        {
            get { return (PointState)status; }
        }
    }

    //----------------------< CapturePointState >----------------------

    [System.Serializable]
    public class OccupyStateData
    {
        [System.Serializable]
        public class Players
        {
            public int[] rid;

            /// <summary>
            /// Returns 0 when rid is null instead of throwing.
            /// </summary>
            public int Count
            {
                get
                {
                    int count = rid == null ? 0 : rid.Length;
                    return (count);
                }
            }
        }

        public int id; // 拠点 id
        public Players[] players;
        public float progress; // 占領域値
        public int dominator; // 支配陣営
        public int toward; // 占領陣営

        /// <summary>
        /// Valid only when players is present with at least three entries.
        /// </summary>
        public bool IsValid()
        {
            return (players != null && players.Length >= 3);
        }
    }

    //----------------------< OccupyFreezeStart >----------------------
    [System.Serializable]
    public class OccupyFreezeStart
    {
        public int team;
    }

    //----------------------< OccupyFreezeEnd >----------------------
    [System.Serializable]
    public class OccupyFreezeEnd
    {
        public int team;
        public float sec;
    }

    #region AttendanceData
    public class AttendanceData
    {
        private Data_Item mRewardItem;

        /// <summary>
        /// Reads the reward id from index 0, the amount from index 1 (defaulting to 1) and the end
        /// time from index 2 (defaulting to -1, which IsForever treats as no end). UpdateType then
        /// sets the reward kind.
        /// </summary>
        public AttendanceData(int _dayIndex, List<object> _list)
        {
            DayID = _dayIndex;
            string rewardId = _list.GetStringValue(0);
            Amount = _list.GetIntValue(1, 1);
            LeftTime = _list.GetDoubleValue(2, -1);

            UpdateType(rewardId);
        }

        public RewardType Type { get; private set; }
        public int DayID { get; private set; }

        /// <summary>
        /// unixtime
        /// </summary>
        public double LeftTime { get; private set; }
        
        /// <summary>
        /// way to get item by id
        /// </summary>
        public string RewardItemID { get; private set; }

        /// <summary>
        /// override amount specify by data sheet
        /// </summary>
        public int Amount { get; private set; }

        /// <summary>
        /// item detail data
        /// </summary>
        public Data_Item RewardItem { get { return mRewardItem; } }

        /// <summary>
        /// data has no end date
        /// </summary>
        public bool IsForever { get { return LeftTime == -1; } }

        /// <summary>
        /// "diamond" and "gamoney" map to currency types without an item lookup. Any other id is
        /// looked up in the item table: grocery type 11 becomes Gun, other found items become Item,
        /// and an id that is not found gives None. RewardItemID is set only for ids found in the
        /// table.
        /// </summary>
        private void UpdateType(string _type)
        {
            switch (_type)
            {
                case "diamond":
                    Type = RewardType.Diamond;
                    break;
                case "gamoney":
                    Type = RewardType.Gold;
                    break;
                default:
                    if (Data.Item.TryGet(_type, out mRewardItem))
                    {
                        if (mRewardItem.IGrocery.Type == 11) Type = RewardType.Gun;
                        else Type = RewardType.Item;
                        RewardItemID = _type;
                    }
                    else Type = RewardType.None;
                    break;
            }
        }

        /// <summary>
        /// Converts the seconds between LeftTime and now into whole days. For example, 100000
        /// seconds left gives 1.157, which rounds to 1. A forever entry has LeftTime -1 and yields
        /// a large negative number, so check IsForever first.
        /// </summary>
        public string RemainDays()
        {
            double now = ClientData.Instance.NowUnixTime;
            double left = LeftTime - now;

            return Mathf.RoundToInt((float)left / 86400).ToString();
        }
    }
    #endregion

    //----------------------< 活動禮碼 >----------------------
    [System.Serializable]
    public class CSerial_code_to_reward
    {
        public string serial_code;
    }

    [System.Serializable]
    public class SSerial_code_to_reward : SCommonResult
    {
        /// <summary>
        /// Rewards granted for a serial code, each exposing IRewardItem.
        /// </summary>
        public SCommonItem[] item;
    }

    [System.Serializable]
    public class SCommonItem : Ixvirex.UI.Lobby.IRewardItem
    {
        public int item_num;
        public string item_id;
        public int left_time;

        /// <summary>
        /// Explicit interface members, so Id and Count are reachable only through an IRewardItem
        /// reference, not on SCommonItem directly.
        /// </summary>
        string Ixvirex.UI.Lobby.IRewardItem.Id
        {
            get
            {
                return item_id;
            }
        }
        int Ixvirex.UI.Lobby.IRewardItem.Count
        {
            get
            {
                return item_num;
            }
        }

        public string BackPackID { get; set; }

        public int Type { get; set; }
    }

    #region FBFriendData
    /// <summary>
    /// Reads name, url and id once from the dictionary in the constructor. The public mToggle,
    /// mTexture and mSend fields can be changed from outside, while their matching properties are
    /// read-only.
    /// </summary>
    public sealed class FbFriendData
    {
        private string mName;
        private string mPictureURL;
        private string mFBId;
        public bool mToggle;
        public Texture mTexture;
        public bool mSend;
        public FbFriendData(Dictionary<string, object> dic)
        {
            mName = dic.GetStringValue("name");
            mPictureURL = dic.GetStringValue("url");
            mFBId = dic.GetStringValue("id");
        }

        public string Name
        {
            get { return mName; }
        }

        public string Picture
        {
            get { return mPictureURL; }
        }

        public string Id
        {
            get { return mFBId; }
        }

        public bool Toggle
        {
            get { return mToggle; }
        }

        public Texture Texture
        {
            get { return mTexture; }
        }

        public bool Send
        {
            get
            {
                return mSend;
            }
        }

    }
    #endregion

    #region FriendData
    public sealed class FriendData
    {
        private int mArm, mLevel;
        private string mUId;
        private RelationType mRelationship;
        private string mName, mRole;

        private int mDistance;

        private bool mIsOnline;
        private int mLastLoginDays;//user第一個角色歷經幾日無遊玩紀錄

        /// <summary>
        /// level defaults to 1 and last_login_time defaults to -1 when missing. distance is read as
        /// a float and truncated to an int, and online counts as true only when it equals 1.
        /// </summary>
        public FriendData(Dictionary<string, object> dic)
        {
            mArm = dic.GetIntValue("arm");
            mLevel = dic.GetIntValue("level", 1);
            mUId = dic.GetStringValue("fuid");
            mName = dic.GetStringValue("name");
            mRole = dic.GetStringValue("role");
            mDistance = (int)dic.GetFloatValue("distance");
            mIsOnline = dic.GetIntValue("online") == 1;
            mRelationship = (RelationType)dic.GetIntValue("relationship");
            mLastLoginDays = dic.GetIntValue("last_login_time",-1);
        }

        /// <summary>
        /// The relationship value from the dictionary is cast directly, so numbers outside these
        /// names are kept as unnamed enum values.
        /// </summary>
        public enum RelationType
        {
            None = -1,
            BeInvited = 0,
            Invite = 1,
            Friend = 2
        }

        public int Arm
        {
            get { return mArm; }
        }

        public int Level
        {
            get { return mLevel; }
        }

        public string UId
        {
            get { return mUId; }
        }

        public RelationType Relationship
        {
            get { return mRelationship; }
            set { mRelationship = value; }
        }

        public string Name
        {
            get { return mName; }
        }

        public string Role
        {
            get { return mRole; }
        }

        public int Distance
        {
            get { return mDistance; }
        }

        public bool IsOnline
        {
            get { return mIsOnline; }
        }

        public int LastLoginDays
        {
            get { return mLastLoginDays; }
        }

        /// <summary>
        /// Dispatches to the distance or last-login comparison. Callers that sort pass this flag
        /// through a lambda, since the signature does not match IComparable.
        /// </summary>
        public int CompareTo(FriendData comparePart, bool _byDistance)
        {
            if (_byDistance)
            {
                return CompareTo_Distance(comparePart);
            }
            else
            {
                return CompareTo_LastLogin(comparePart);
            }
        }

        /// <summary>
        /// Positive values sort ascending and go ahead of entries whose value is zero or negative
        /// (such as the -1 default). For example, 3 vs 5 gives -1, 3 vs -1 gives -1, and -1 vs 0
        /// gives 0. A null other entry sorts before this one.
        /// </summary>
        private int CompareTo_LastLogin(FriendData comparePart)
        {
            if (comparePart == null)
                return 1;

            if (mLastLoginDays > 0 && comparePart.mLastLoginDays > 0)
            {
                if (mLastLoginDays < comparePart.mLastLoginDays)
                    return -1;
                else if (mLastLoginDays > comparePart.mLastLoginDays)
                    return 1;
                else
                    return 0;
            }

            if (mLastLoginDays > 0)
                return -1;

            if (comparePart.mLastLoginDays > 0)
                return 1;

            return 0;
        }

        /// <summary>
        /// Same ordering as the last-login comparison, but applied to distance. Entries with
        /// distance 0 or less tie with each other and fall after every positive distance.
        /// </summary>
        private int CompareTo_Distance(FriendData comparePart)
        {
            if (comparePart == null)
                return 1;

            if (mDistance > 0 && comparePart.Distance > 0)
            {
                if (mDistance < comparePart.Distance)
                    return -1;
                else if (mDistance > comparePart.Distance)
                    return 1;
                else
                    return 0;
            }

            if (mDistance > 0)
                return -1;
            
            if (comparePart.Distance > 0)
                return 1;

            return 0;
        }

        /// <summary>
        /// Only the online flag can change after construction, apart from the Relationship setter.
        /// </summary>
        public void ChangeOnlineStatus(bool isOnline)
        {
            mIsOnline = isOnline;
        }
    }
    #endregion

    #region ItemData
    /// <summary>
    /// Base class for backpack items. It holds id, type code, count, creation time and expiry
    /// settings, and each subclass is chosen by CreateItemData from the type code.
    /// </summary>
    public abstract class ItemData : Ixvirex.UI.Lobby.IRewardItem
    {
        public enum LeftTimeType
        {
            Forever = 0,
            Remain = 1,
            Absolute = 2
        }    

        protected string mId;
        protected int mType;
        protected double mCreateUnixTime;
        protected int mCount;

        protected LeftTimeType mLeftType;
        /// <summary>
        /// How mLeftTime is read depends on mLeftType. IsExpired and GetRemainTime add it to
        /// mCreateUnixTime for any type other than Forever.
        /// </summary>
        protected int mLeftTime;

        protected Data_Item mDetail;

        /// <summary>
        /// The type code is the first entry of the list, or -1 when missing. left_type defaults to
        /// 1 (Remain). Detail is set only if the id is found in the item table.
        /// </summary>
        public ItemData(List<object> type, Dictionary<string, object> dict)
        {
            mType = type.GetIntValue(0, -1);
            mId = dict.GetStringValue("item_id");
            mCreateUnixTime = dict.GetDoubleValue("ctime");
            mCount = dict.GetIntValue("item_num");
            mLeftType = (LeftTimeType)(dict.GetIntValue("left_type", 1));
            mLeftTime = dict.GetIntValue("left_time");

            Data.Item.rawData.TryGetValue(mId, out mDetail);
        }

        public ItemData(BackpackUnit _unit)
        {
            // Same fields as the dictionary constructor, read from a BackpackUnit. GetInt(0, -1)
            // supplies -1 when the type array has no first entry.
            mType = _unit.item_type.GetInt(0, -1);
            mId = _unit.item_id;
            mCreateUnixTime = _unit.ctime;
            mCount = _unit.item_num;
            mLeftType = (LeftTimeType)_unit.left_type;
            mLeftTime = _unit.left_time;

            Data.Item.rawData.TryGetValue(mId, out mDetail);
        }

        public string Id { get { return mId; } }
        public int Type { get { return mType; } }
        public double CreateTime { get { return mCreateUnixTime; } }
        public int Count { get { return mCount; } }
        public LeftTimeType LeftType { get { return mLeftType; } }
        public int LeftTime { get { return mLeftTime; } }
        public string BackPackID { get; set; }
        public Data_Item Detail { get { return mDetail; } }

        /// <summary>
        /// Forever items never expire. Any other type expires once ctime plus left_time reaches
        /// now. For example, ctime 1000 and left_time 500 count as expired at now = 1500.
        /// </summary>
        public bool IsExpired()
        {
            if (mLeftType == LeftTimeType.Forever) return false;

            double now = ClientData.Instance.NowUnixTime;
            return mCreateUnixTime + mLeftTime <= now;
        }

        /// <summary>
        /// Returns 0 for Forever items and the seconds to expiry while the item is still valid.
        /// After expiry it returns the time left in a 604800-second window past expiry. For
        /// example, with expiry at 1000 and now 1200, it returns 1000 + 604800 - 1200 = 604600, and
        /// the value turns negative once that window has passed.
        /// </summary>
        public double GetRemainTime()
        {
            if (mLeftType == LeftTimeType.Forever) return 0;

            double now = ClientData.Instance.NowUnixTime;
            double expireTime = mCreateUnixTime + mLeftTime;

            if (expireTime > now) return expireTime - now;

            double buyTime = (expireTime + 604800d);
            return buyTime - now;
        }

        /// <summary>
        /// The upper bound equals the new value itself, so the clamp only stops the count from
        /// going below zero. For example, a count of 2 with -5 added becomes 0.
        /// </summary>
        public void AddCount(int _count)
        {
            mCount = Mathf.Clamp(mCount + _count, 0, mCount + _count);
        }

        /// <summary>
        /// Type 11 becomes a WeaponItem, and the other listed codes map to their subclasses. Any
        /// unlisted code, including the -1 given for an empty list, returns null, so callers must
        /// handle null.
        /// </summary>
        public static ItemData CreateItemData(List<object> type, Dictionary<string, object> dict)
        {
            int typeValue = type.GetIntValue(0, -1);

            if (typeValue == 11)
                return new WeaponItem(type, dict);

            switch (typeValue)
            {
                case 0:
                case 7:
                case 8:
                case 9:
                case 10:
                case 12:
                case 14:
                    return new NormalItem(type, dict);
                case 1:
                    return new CharacterExpItem(type, dict);
                case 2:
                    return new WeaponMaterialItem(type, dict);
                case 3:
                    return new InGameItem(type, dict);
                case 4:
                    return new ChestKeyItem(type, dict);
                case 5:
                    return new ChestItem(type, dict);
                case 6:
                    return new SkinMaterialItem(type, dict);
                default:
                    // item state data not found in user->items
                    return null;
            }
        }

        /// <summary>
        /// Takes the type from the first element of item_type, or -1 when the array is empty, which
        /// then returns null. Codes map to the same subclasses as the list-based overload.
        /// </summary>
        public static ItemData CreateItemData(BackpackUnit _unit)
        {
            int typeValue = _unit.item_type.Length > 0 ? _unit.item_type[0] : -1;

            if (typeValue == 11) 
                return new WeaponItem(_unit);

            switch (typeValue)
            {
                case 0:
                case 7:
                case 8:
                case 9:
                case 10:
                case 12:
                    return new NormalItem(_unit);
                case 1:
                    return new CharacterExpItem(_unit);
                case 2:
                    return new WeaponMaterialItem(_unit);
                case 3:
                    return new InGameItem(_unit);
                case 4:
                    return new ChestKeyItem(_unit);
                case 5:
                    return new ChestItem(_unit);
                case 6:
                    return new SkinMaterialItem(_unit);
                default:
                    // item state data not found in user->items
                    return null;
            }
        }

        /// <summary>
        /// Builds a one-entry type list and an item dictionary with the given count, then passes
        /// them through the list-based factory. Reward types other than Diamond and Gold return
        /// null.
        /// </summary>
        public static ItemData CreateMockItemData(RewardType type, int num)
        {
            List<object> itemType = new List<object>();
            Dictionary<string, object> dict = new Dictionary<string, object>();

            switch (type)
            {
                case RewardType.Diamond:
                    itemType.Add("0");
                    dict.Add("item_id", "diamond");
                    dict.Add("item_num", num);
                    return CreateItemData(itemType, dict);
                case RewardType.Gold:
                    itemType.Add("0");
                    dict.Add("item_id", "gold");
                    dict.Add("item_num", num);
                    return CreateItemData(itemType, dict);
                default:
                    return null;
            }
        }
    }
    #endregion
}
