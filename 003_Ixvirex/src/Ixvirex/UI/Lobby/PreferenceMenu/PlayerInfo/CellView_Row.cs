/*
 * Shows one stat row: SetData_Internal copies the RowData entry's Title and Value strings into the
 * two labels.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.PreferenceMenu.PlayerInfo
{
    class CellView_Row : CellView
    {
        [SerializeField]
        private Text m_Title;

        [SerializeField]
        private Text m_Value;

        private BattleRecordModel.RowData mRowData;

        protected override void SetData_Internal(BattleRecordModel.IData _data)
        {
            mRowData = _data as BattleRecordModel.RowData;
            m_Title.text = mRowData.Title;
            m_Value.text = mRowData.Value;
        }
    }
}
