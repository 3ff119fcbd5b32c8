/*
 * Describes one single-player stage of a role by chapter and section, built from the server's
 * per-stage record. A null record means a locked stage whose times, medal and MedalCount all stay
 * -1. Otherwise the medal value is a 3-bit mask: CountMedal counts its set bits into MedalCount,
 * and StarStatus reads it per star.
 */
using System.Collections;

namespace Ixvirex
{
	public class StageData
	{
		private string mRole;

		private bool mIsUnlock;

		private int mChapter = -1;

		private int mSection = -1;

		private int mChallengeTimes = -1;

		private int mResultMedal = -1;

		private int mMedalCount = -1;

		public StageData(string _role, int _chapter, int _section, IDictionary _dict)
		{
			this.mRole = _role;
			this.mChapter = _chapter;
			this.mSection = _section;
			if (_dict != null)
			{
				this.mChallengeTimes = DataExtension.GetInt(_dict, "times");
				this.mResultMedal = DataExtension.GetInt(_dict, "medal");
				this.mMedalCount = this.CountMedal(this.Medal);
				this.mIsUnlock = true;
			}
		}

		public string Role
		{
			get
			{
				return this.mRole;
			}
		}

		public int Chapter
		{
			get
			{
				return this.mChapter;
			}
		}

		public int Section
		{
			get
			{
				return this.mSection;
			}
		}

		public int Times
		{
			get
			{
				return this.mChallengeTimes;
			}
		}

		public int Medal
		{
			get
			{
				return this.mResultMedal;
			}
		}

		public int MedalCount
		{
			get
			{
				return this.mMedalCount;
			}
		}

		public bool IsUnlock
		{
			get
			{
				return this.mIsUnlock;
			}
		}

		/// <summary>
		/// Counts the set bits among 1, 2 and 4, e.g. 5 gives 2; other bits are ignored and a
		/// negative value gives 0.
		/// </summary>
		private int CountMedal(int _medalStatus)
		{
			if (_medalStatus < 0)
			{
				return 0;
			}
			int num = 0;
			if ((_medalStatus & 1) > 0)
			{
				num++;
			}
			if ((_medalStatus & 2) > 0)
			{
				num++;
			}
			if ((_medalStatus & 4) > 0)
			{
				num++;
			}
			return num;
		}

		public bool IsCompleted
		{
			get
			{
				return this.Medal >= 0;
			}
		}

		public bool GetStarStatus(int _index)
		{
			return StageData.StarStatus(this.Medal, _index);
		}

		/// <summary>
		/// Star 1 maps to bit 4, star 2 to bit 2 and star 3 to bit 1, so medal 5 lights stars 1 and
		/// 3; an index outside 1–3 or a negative medal gives false.
		/// </summary>
		public static bool StarStatus(int _medal, int _index)
		{
			return _index >= 1 && _index <= 3 && _medal >= 0 && (_medal & 1 << (3 - _index & 31)) > 0;
		}

		public override string ToString()
		{
			return string.Format("{0}'s {1}-{2}", this.Role, this.Chapter, this.Section);
		}

		/// <summary>
		/// Orders by chapter, then by section, and any null sorts before any stage; the sign of a
		/// non-zero result comes from subtracting the two numbers.
		/// </summary>
		public static int Comparsion(StageData x, StageData y)
		{
			if (x == null)
			{
				if (y == null)
				{
					return 0;
				}
				return -1;
			}
			else
			{
				if (y == null)
				{
					return 1;
				}
				if (x.Chapter == y.Chapter)
				{
					if (x.Section == y.Section)
					{
						return 0;
					}
					return x.Section - y.Section;
				}
				else
				{
					return x.Chapter - y.Chapter;
				}
			}
		}
	}
}
