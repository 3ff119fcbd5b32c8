/*
 * Fills a tutorial copy of the chapter select screen with static data for the ace chapter.
 * GetTables gathers every section row whose owner field is ace, sorted by section number. SetData
 * labels one title slot per row and shows the first row's details, and along the way SetItem
 * records the drop icon ids. Load then streams the backgrounds and those drop icons into their
 * slots, so it has to run after SetData, and Start calls them in that order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tutorials.Lobby
{
    public class ChapterSelect : MonoBehaviour
    {
        [SerializeField]
        private RawImage[] m_BGs = new RawImage[0];
        [SerializeField]
        private Text m_MainTitle = null;
        [SerializeField]
        private Text[] m_Titles = new Text[0];
        [SerializeField]
        private Text[] m_Forces = new Text[0];
        [SerializeField]
        private Text[] m_Fires = new Text[0];
        [SerializeField]
        private Text m_Story = null;
        [SerializeField]
        private Text[] m_Conditions = new Text[0];
        [SerializeField]
        private Text m_Reward = null;
        [SerializeField]
        private Text m_Exp = null;
        [SerializeField]
        private Text m_Coin = null;
        [SerializeField]
        private Text m_Challenge = null;
        [SerializeField]
        private Text m_DropTitle = null;
        [SerializeField]
        private RawImage[] m_DropItems = new RawImage[0];
        [SerializeField]
        private Text[] m_DropItemsCount = new Text[0];
        [SerializeField]
        private Text m_QuickPlay = null;
        [SerializeField]
        private Text m_StartButtonTitle = null;
        [SerializeField]
        private Text m_StartButtonTip = null;

        /// <summary>
        /// Background file names by slot; m_BGs must not have more entries than this array.
        /// </summary>
        private string[] mBgFiles = new string[]
        {
            "stage_sence_001",
            "stage_sence_004",
            "stage_sence_003",
            "stage_sence_002",
            "stage_sence_001",
        };

        /// <summary>
        /// Ace section rows in section order, where row i feeds title slot i, so there must be at
        /// least as many rows as m_Titles entries.
        /// </summary>
        private List<Data_Single_Section_2> mCachedTables = new List<Data_Single_Section_2>();
        /// <summary>
        /// Icon ids, in drop order, of drops that have a positive count and exist in the item
        /// table; SetItem fills it and Load reads it.
        /// </summary>
        private List<string> mItemIDList = new List<string>(); 

        #region Unity methods

        private void Start()
        {
            // Cleared first so the list holds only the drops recorded by this SetData pass.
            mItemIDList.Clear();
            SetData();
            StartCoroutine(Load());
        }

        #endregion

        private void SetData()
        {
            m_MainTitle.text = string.Format("Ace {0}", Localization.Get("介面文字/章節"));
            mCachedTables = GetTables();

            m_Story.text = Localization.GetFormat("小節故事/ace/1_1");

            // m_Forces and m_Fires use the same index, so they need at least m_Titles.Length
            // entries; titles use 1-based section keys, so slot 0 shows section 1_1.
            for (int i = 0; i < m_Titles.Length; i++)
            {
                var table = mCachedTables[i];
                if (i == 0)
                {
                    this.SetDetail(table); 
                }

                m_Titles[i].text = Localization.GetFormat("小節名稱/ace/1_{0}", i + 1);
                m_Forces[i].text = string.Format("{0} : {1}", Localization.Get("介面文字/建議戰力"), table.建議戰力);
                m_Fires[i].text = string.Format("{0} : {1}", Localization.Get("介面文字/建議火力"), table.建議火力);
            }
        }

        private void SetDetail(Data_Single_Section_2 _table)
        {
            // Star conditions 1 to 3 fill the first three condition slots, and the four drop slots
            // are filled in drop-column order.
            m_Conditions[0].text = Localization.Utility.GetStarCondition(_table, 1);
            m_Conditions[1].text = Localization.Utility.GetStarCondition(_table, 2);
            m_Conditions[2].text = Localization.Utility.GetStarCondition(_table, 3);

            m_Reward.text = Localization.Get("介面文字/獎勵");
            m_Exp.text = string.Format("{0} : {1}", Localization.Get("介面文字/經驗值"), _table.獎勵經驗);
            m_Coin.text = string.Format("{0} : {1}", Localization.Get("介面文字/戰幣"), _table.獎勵戰幣);
            m_DropTitle.text = Localization.Get("介面文字/可能掉落");

            this.SetItem(_table.隨機掉落1, _table.隨機掉落1數量, m_DropItemsCount[0]);
            this.SetItem(_table.隨機掉落2, _table.隨機掉落2數量, m_DropItemsCount[1]);
            this.SetItem(_table.隨機掉落3, _table.隨機掉落3數量, m_DropItemsCount[2]);
            this.SetItem(_table.隨機掉落4, _table.隨機掉落4數量, m_DropItemsCount[3]);

            // The challenge count is shown as zero used out of the row's limit.
            this.m_Challenge.text = string.Format("{0}{1}/{2}", Localization.Get("介面文字/挑戰次數"), "0", _table.挑戰次數上限);
            m_QuickPlay.text = Localization.Get("介面文字/掃蕩");
            m_StartButtonTitle.text = Localization.Get("介面文字/闖關");
            m_StartButtonTip.text = string.Format("{0}{1}", Localization.Get("介面文字/能量消耗"), _table.消耗能量);
        }

        private void SetItem(string _id, int _count, Text _tip)
        {
            // A count of 3 shows X3, and a count of zero or less leaves the label empty and
            // records no icon. Icons are therefore packed in order: if drop 2 has no count, drop
            // 3's icon goes into the second icon slot.
            _tip.text = _count > 0 ? string.Format("X{0}", _count) : string.Empty;

            Data_Item item;

            if(_count > 0 && Data.Item.TryGet(_id, out item))
            {
                mItemIDList.Add(item.ICON圖號);
            }
        }

        private IEnumerator Load()
        {
            for (int i = 0; i < m_BGs.Length; i++)
            {
                var path = string.Format("pic/pve/{0}", mBgFiles[i]);
                yield return AssetManUtility.SetIconFromBundle(m_BGs[i], path).Wait();
            }

            // Icon slots beyond the number of recorded ids are cleared; with two ids, for example,
            // slots 2 and 3 get a null texture.
            int itemIDCount = mItemIDList.Count;
            for (int i = 0; i < m_DropItems.Length; i++)
            {
                if(i >= itemIDCount)
                {
                    m_DropItems[i].texture = null;
                }
                else
                {
                    string path = string.Format("pic/item/{0}", mItemIDList[i]);
                    SetIconFromBoundleUnit dropUnit = AssetManUtility.SetIconFromBundle(m_DropItems[i], path);
                    yield return dropUnit;
                }
            }

            // Waits one more frame before the coroutine ends.
            yield return null;
        }

        private List<Data_Single_Section_2> GetTables()
        {
            // Only the row values are kept, ordered by the section number field.
            var tableList = Data.Single_section_2.rawData
                .Where(c => c.Value.誰的關卡.Equals("ace"))
                .OrderBy(c => c.Value.關卡節)
                .ToList();
            var list = new List<Data_Single_Section_2>();
            for (int i = 0; i < tableList.Count; i++)
            {
                var pair = tableList[i];
                list.Add(pair.Value);
            }

            return list;
        }
    }
}
