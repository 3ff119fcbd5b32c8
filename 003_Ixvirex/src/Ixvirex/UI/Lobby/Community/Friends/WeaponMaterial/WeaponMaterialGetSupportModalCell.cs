/*
 * One row of the support list. It shows the supporter's nickname, the localized supports-you
 * label, and the item name with its amount: a name N with Amount 3 renders as Nx3. A null entry
 * blanks the nickname and item text but keeps the label.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;


namespace Ixvirex.UI.Lobby.Community.Friends.WeaponMaterial
{
    public class WeaponMaterialGetSupportModalCell : EnhancedScrollerCellView 
    {
        [SerializeField]
        private Text m_Nickname;
        [SerializeField]
        private Text m_SupportYou;
        [SerializeField]
        private Text m_ItemAndAmount;

        public void UpdateData(WeaponMaterialSupportData data)
        {
            m_SupportYou.text = Ixvirex.Localization.Get("好友求碎片/訊息7", "支援您");

            if(data == null)
            {
                m_Nickname.text = m_ItemAndAmount.text = string.Empty;
            }
            else
            {
                m_Nickname.text = data.Nickname;
                m_ItemAndAmount.text = string.Format("{0}x{1}", Localization.Get(string.Format("道具名稱/{0}", data.ItemId)), data.Amount);
            }

        }
    }
}
