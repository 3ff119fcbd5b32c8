/*
 * Shows the player's rank group icon and one line for each group from Bronze to Diamond with its
 * recorded rank. Awake sets the fixed labels and blanks the lines. SetData_Internal picks the icon
 * and calls SetRecord for all five groups, and shows the tip only when none of them has a positive
 * rank.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.PreferenceMenu.PlayerInfo
{
    class CellView_Rank : CellView
    {
        [SerializeField]
        private Text m_MainTitle;

        [SerializeField]
        private Text m_RankGroupTitle;

        [SerializeField]
        private Text m_DataTitle;

        [SerializeField]
        private RawImage m_RankGroupIcon;

        [SerializeField]
        private Text[] m_Contents = new Text[]{};

        [SerializeField]
        private Texture2D[] m_RankGroupTextures = new Texture2D[]{};

        [SerializeField]
        private Text m_Tip;

        private BattleRecordModel.RankData mRankData;

        private void Awake()
        {
            m_MainTitle.text = Localization.Get("lobby/組織同盟/介面訊息01");
            m_RankGroupTitle.text = Localization.Get("介面文字/目前階級");
            m_DataTitle.text = Localization.Get("介面文字/賽季紀錄");
            m_Tip.text = Localization.Get("介面文字/尚未結算");

            // Set empty.
            for (var i = 0; i < m_Contents.Length; ++i)
            {
                m_Contents[i].text = string.Empty;
            }
        }

        protected override void SetData_Internal(BattleRecordModel.IData _data)
        {
            mRankData = _data as BattleRecordModel.RankData;
            // A group's value maps to texture index value minus one, so a group with value 3 uses
            // m_RankGroupTextures[2]. A zero value also uses index 0.
            var rankIconIndex = mRankData.RankGroup != 0 ? (int)(mRankData.RankGroup - 1) : 0;

            m_RankGroupIcon.texture = m_RankGroupTextures[rankIconIndex];

            // With the |= form, SetRecord still runs for every group, so each line is shown or
            // hidden even after an earlier one succeeds. m_Contents needs at least five entries.
            var hasField = false;
            hasField |= SetRecord(m_Contents[0], RankGroupType.Bronze, mRankData.RankRecord[RankGroupType.Bronze]);
            hasField |= SetRecord(m_Contents[1], RankGroupType.Silver, mRankData.RankRecord[RankGroupType.Silver]);
            hasField |= SetRecord(m_Contents[2], RankGroupType.Gold, mRankData.RankRecord[RankGroupType.Gold]);
            hasField |= SetRecord(m_Contents[3], RankGroupType.Platinum, mRankData.RankRecord[RankGroupType.Platinum]);
            hasField |= SetRecord(m_Contents[4], RankGroupType.Diamond, mRankData.RankRecord[RankGroupType.Diamond]);

            m_Tip.gameObject.SetActive(!hasField);
        }

        private bool SetRecord(Text _txt, RankGroupType _rankGroup, int _rank)
        {
            // A rank of zero or less hides the line. PlayerInfoModel's default record uses -1 for
            // every group, which hides all lines and shows the tip.
            if (_rank <= 0)
            {
                _txt.gameObject.SetActive(false);
                return false;
            }
            // The string returned for the group's integer value is then used as a format string,
            // with the rank as its argument.
            var nameFormat = Localization.GetFormat("排行榜/個人資訊_{0}", (int)_rankGroup);
            _txt.text = string.Format(nameFormat, _rank);
            _txt.gameObject.SetActive(true);
            return true;
        }
    }
}
