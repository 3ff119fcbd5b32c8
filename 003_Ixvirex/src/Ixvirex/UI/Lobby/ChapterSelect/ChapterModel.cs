/*
 * Lazily created shared holder of one character's section list. LoadData rebuilds Datas from every
 * section in Data.Single_section_2 whose owner equals the id, in rawData's enumeration order. Each
 * unit gets its list position as Index, and GetSectionIndex maps a chapter and section back to
 * that position.
 */
using System;
using EnhancedUI;


namespace Ixvirex.UI.Lobby.ChapterSelect
{
    public class ChapterModel
    {
        private static ChapterModel mInstance;

        private SmallList<DataUnit> mData = new SmallList<DataUnit>();

        public static ChapterModel Instance
        {
            get
            {
                mInstance = mInstance ?? new ChapterModel();
                return mInstance;
            }
        }

        public static StageData GetLatestSection(string _id)
        {
            StageDataDictionary stageData = ClientData.Instance.Stages;
            return stageData.GetCurrentSection(_id);
        }

        public SmallList<DataUnit> Datas
        {
            get { return mData; }
        }

        public void LoadData(string _id)
        {
            Datas.Clear();

            foreach (var kv in Data.Single_section_2.rawData)
            {
                if (kv.Value.誰的關卡.Equals(_id))
                {
                    DataUnit unit = new DataUnit();
                    unit.Index = Datas.Count;
                    unit.SectionData = kv.Value;

                    Datas.Add(unit);
                }
            }
        }

        /// <summary>
        /// Linear search that returns 0 both for negative input and when nothing matches, so a
        /// missing section resolves to the first entry. For example, (2, 3) stored at position 5
        /// returns 5, while an absent (9, 9) returns 0.
        /// </summary>
        public int GetSectionIndex(int _chapter, int _section)
        {
            if (_chapter < 0 || _section < 0)
            {
                return 0;
            }

            for (int i = 0; i < Datas.Count; i++)
            {
                DataUnit unit = Datas[i];
                if (unit.SectionData.關卡章 == _chapter && unit.SectionData.關卡節 == _section)
                {
                    return i;
                }
            }

            return 0;
        }

        public class DataUnit
        {
            public int Index { get; set; }
            public Data_Single_Section_2 SectionData { get; set; }
        }
    }
}
