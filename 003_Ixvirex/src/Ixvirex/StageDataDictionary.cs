/*
 * Indexes StageData by role key, then chapter, then section, through two nested dictionary types.
 * ChapterDict and SectionDict each cache a highest key and a current key that only ReCalc updates,
 * so ReCalc must run after entries change. GetCurrentSection reads those cached values. Lookups
 * return null rather than throwing when any level is missing.
 */
using System.Collections.Generic;

namespace Ixvirex
{
	public class StageDataDictionary : System.Collections.Generic.Dictionary<string, StageDataDictionary.ChapterDict>
	{
		public class ChapterDict : System.Collections.Generic.Dictionary<int, StageDataDictionary.SectionDict>
		{
			private int mLastChapter = 1;

			private int mCurrent = 1;

			public int LastChapter
			{
				get
				{
					return this.mLastChapter;
				}
			}

			public int Current
			{
				get
				{
					return this.mCurrent;
				}
			}

			/// <summary>
			/// LastChapter becomes the largest chapter key, and Current the largest chapter whose
			/// section 1 is unlocked, both floored at 1. For example, chapters 1–3 with chapter 3's
			/// first section locked give LastChapter 3 and Current 2. A chapter key above the
			/// running Current is indexed for section 1, so it must contain that section or the
			/// lookup throws.
			/// </summary>
			public void ReCalc()
			{
				this.mLastChapter = 1;
				this.mCurrent = 1;
				using (System.Collections.Generic.Dictionary<int, StageDataDictionary.SectionDict>.Enumerator enumerator = base.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						System.Collections.Generic.KeyValuePair<int, StageDataDictionary.SectionDict> current = enumerator.Current;
						if (current.Key > this.mLastChapter)
						{
							this.mLastChapter = current.Key;
						}
						if (current.Key > this.mCurrent && current.Value.Current > 0)
						{
							StageDataDictionary.SectionDict sectionDict = base[current.Key];
							if (sectionDict[1].IsUnlock)
							{
								this.mCurrent = current.Key;
							}
						}
					}
				}
			}

			/// <summary>
			/// Returns the existing SectionDict for the chapter or inserts an empty one; inserting
			/// does not run ReCalc.
			/// </summary>
			public StageDataDictionary.SectionDict GetOrNewDict(int _key)
			{
				StageDataDictionary.SectionDict sectionDict;
				if (!base.TryGetValue(_key, out sectionDict))
				{
					base[_key] = (sectionDict = new StageDataDictionary.SectionDict());
				}
				return sectionDict;
			}
		}

		public class SectionDict : System.Collections.Generic.Dictionary<int, StageData>
		{
			private int mLastSection = 1;

			private int mCurrent = 1;

			public int LastSection
			{
				get
				{
					return this.mLastSection;
				}
			}

			public int Current
			{
				get
				{
					return this.mCurrent;
				}
			}

			/// <summary>
			/// LastSection becomes the largest section key and Current the largest unlocked
			/// section, both at least 1; e.g. sections 1–5 with 1–3 unlocked give LastSection 5 and
			/// Current 3.
			/// </summary>
			public void ReCalc()
			{
				this.mLastSection = 1;
				this.mCurrent = 1;
				using (System.Collections.Generic.Dictionary<int, StageData>.Enumerator enumerator = base.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						System.Collections.Generic.KeyValuePair<int, StageData> current = enumerator.Current;
						if (current.Key > this.mLastSection)
						{
							this.mLastSection = current.Key;
						}
						if (current.Value.IsUnlock && current.Key > this.mCurrent)
						{
							this.mCurrent = current.Key;
						}
					}
				}
			}
		}

		public StageDataDictionary()
		{
		}

		public StageData GetStageData(Data_Single_Section_2 _data)
		{
			return this.GetStageData(_data.誰的關卡, _data.關卡章, _data.關卡節);
		}

		public StageData GetStageData(string _role, int _chapter, int _section)
		{
			StageDataDictionary.ChapterDict chapterDict;
			StageData result = null;
			if (base.TryGetValue(_role, out chapterDict) && chapterDict.TryGetValue(_chapter, out StageDataDictionary.SectionDict currentSectionDict))
			{
				currentSectionDict.TryGetValue(_section, out result);
			}
			return result;
		}

		public bool IsUnlock(Data_Single_Section_2 _data)
		{
			StageData stageData = this.GetStageData(_data);
			return stageData != null && stageData.IsUnlock;
		}

		/// <summary>
		/// Counts the chapter entries present, which can differ from LastChapter when chapter keys
		/// have gaps.
		/// </summary>
		public int GetChapterCount(string _roleKey)
		{
			StageDataDictionary.ChapterDict chapterDict;
			if (base.TryGetValue(_roleKey, out chapterDict))
			{
				return chapterDict.Count;
			}
			return 0;
		}

		/// <summary>
		/// Uses the cached Current values, so the result is only as fresh as the last ReCalc calls;
		/// returns null when the role, chapter or section is absent.
		/// </summary>
		public StageData GetCurrentSection(string _roleKey)
		{
			if (!base.TryGetValue(_roleKey, out StageDataDictionary.ChapterDict chapterDict))
			{
				return null;
			}
			if (!chapterDict.TryGetValue(chapterDict.Current, out StageDataDictionary.SectionDict sectionDict))
			{
				return null;
			}
			sectionDict.TryGetValue(sectionDict.Current, out StageData result);
			return result;
		}

		public StageData GetNextSection(string _role, int _chapter, int _section)
		{
			return this.GetNextSection(this.GetStageData(_role, _chapter, _section));
		}

		public StageData GetNextSection(Data_Single_Section_2 _data)
		{
			return this.GetNextSection(this.GetStageData(_data.誰的關卡, _data.關卡章, _data.關卡節));
		}

		/// <summary>
		/// Tries the next section in the same chapter, then section 1 of the next chapter, and
		/// otherwise returns the given stage itself, so the final stage maps to itself. For
		/// example, from 2-5 with no 2-6 it returns 3-1 if present. Unlock state is not checked,
		/// and a null input returns null.
		/// </summary>
		public StageData GetNextSection(StageData _current)
		{
			if (_current != null)
			{
				StageData stageData = this.GetStageData(_current.Role, _current.Chapter, _current.Section + 1);
				if (stageData == null)
				{
					stageData = this.GetStageData(_current.Role, _current.Chapter + 1, 1);
				}
				if (stageData == null)
				{
					stageData = _current;
				}
				return stageData;
			}
			return _current;
		}

		/// <summary>
		/// Returns the role's ChapterDict, inserting an empty one on first use.
		/// </summary>
		public StageDataDictionary.ChapterDict GetOrNewDict(string _key)
		{
			StageDataDictionary.ChapterDict chapterDict;
			if (!base.TryGetValue(_key, out chapterDict))
			{
				base[_key] = (chapterDict = new StageDataDictionary.ChapterDict());
			}
			return chapterDict;
		}
	}
}
