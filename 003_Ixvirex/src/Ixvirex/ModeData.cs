/*
 * Holds one game mode's active flag plus an optional limit window and two optional bonus windows,
 * each kept as start and end strings; a window counts as set only when both of its strings are
 * non-empty.
 */
namespace Ixvirex
{
	public class ModeData
	{
		public GameMode Mode;

		public bool IsActive;

		public string LimitStart = string.Empty;

		public string LimitEnd = string.Empty;

		public string BonusStart1 = string.Empty;

		public string BonusEnd1 = string.Empty;

		public string BonusStart2 = string.Empty;

		public string BonusEnd2 = string.Empty;

		public bool IsLimited
		{
			get
			{
				return !string.IsNullOrEmpty(this.LimitStart) && !string.IsNullOrEmpty(this.LimitEnd);
			}
		}

		public bool IsBonusTime1
		{
			get
			{
				return !string.IsNullOrEmpty(this.BonusStart1) && !string.IsNullOrEmpty(this.BonusEnd1);
			}
		}

		public bool IsBonusTime2
		{
			get
			{
				return !string.IsNullOrEmpty(this.BonusStart2) && !string.IsNullOrEmpty(this.BonusEnd2);
			}
		}
	}
}
