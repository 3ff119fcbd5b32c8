/*
 * Shows a section heading by copying the SubTitleData entry's Title into its single label whenever
 * the scroller assigns data.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.PreferenceMenu.PlayerInfo
{
    class CellView_SubTitle : CellView
    {
        [SerializeField]
        private Text m_Title;

        private BattleRecordModel.SubTitleData mSubTitleData;

        protected override void SetData_Internal(BattleRecordModel.IData _data)
        {
            mSubTitleData = _data as BattleRecordModel.SubTitleData;
            m_Title.text = mSubTitleData.Title;
        }
    }
}
