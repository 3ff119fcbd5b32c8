/*
 * Holds a read-only snapshot of one guild, copied field by field from either of two server
 * records. A Guilds record fills only the summary fields. A GuildUnit record also fills the
 * experience pair, the introduction and the message. Fields that a constructor does not set keep
 * their defaults: zero for the experience ints and null for the two strings.
 */
namespace Ixvirex {
	public sealed class GuildData {
		private string mId;
		private string mName;
		private string mMaster;
		private int mLevel;
		private int mExpNow;
		private int mExpMax;
		private int mMemberNum;
		private int mMaxMemberNum;
		private string[] mIcon;
		private string mIntroduce;
		private string mMessage;
		public GuildData (Guilds _data) {
			mId = _data.guild_id;
			mName = _data.name;
			mMaster = _data.master;
			mLevel = _data.level;
			// member must hold at least two entries: index 0 is stored as the current count and
			// index 1 as the maximum.
			mMemberNum = _data.member [0];
			mMaxMemberNum = _data.member [1];
			// The array reference itself is stored, so later changes to the record's icon array
			// show through Icon.
			mIcon = _data.icon;
		}

		public GuildData (GuildUnit _data) {
			mId = _data.guild_id;
			mName = _data.name;
			mMaster = _data.master;
			mLevel = _data.level;
			// exp follows the same layout as member: index 0 is the current value and index 1 the
			// maximum.
			mExpNow = _data.exp [0];
			mExpMax = _data.exp [1];
			mMemberNum = _data.member [0];
			mMaxMemberNum = _data.member [1];
			mIcon = _data.icon;
			mIntroduce = _data.introduce;
			mMessage = _data.msg;
		}

		public string Guild_Id {
			get {
				return mId;
			}
		}

		public string Name {
			get {
				return mName;
			}
		}

		public string Master {
			get {
				return mMaster;
			}
		}

		public int Level {
			get {
				return mLevel;
			}
		}

		public int ExpNow {
			get {
				return mExpNow;
			}
		}

		public int ExpMax {
			get {
				return mExpMax;
			}
		}

		public int MemberNum {
			get {
				return mMemberNum;
			}
		}

		public int MaxMemberNum {
			get {
				return mMaxMemberNum;
			}
		}

		public string[] Icon {
			get {
				return mIcon;
			}
		}

		public string Introduce {
			get {
				return mIntroduce;
			}
		}

		public string Message {
			get {
				return mMessage;
			}
		}
	}
}
