/*
 * Displays one of the player's top roles with its equipped weapon. UpdateData shows the cell and
 * fills the position, level, role icon and weapon section. Hide hides the cell. PlayerInfoMain
 * calls one or the other for each cell.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.PreferenceMenu.PlayerInfo
{
    public class RoleCellView : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_WeaponRoot;

        [SerializeField]
        private RawImage m_RoleIcon;

        [SerializeField]
        private Text m_RoleRank;

        [SerializeField]
        private Text m_RoleLevel;

        [SerializeField]
        private Image m_WeaponBg;

        [SerializeField]
        private RawImage m_WeaponIcon;

        [SerializeField]
        private Image m_WeaponRank;

        [SerializeField]
        private Text m_WeaponName;

        [SerializeField]
        private Image[] m_WeaponStars = new Image[]{};

        public void UpdateData(ClientData.PlayerDetailData.RoleData _role, int _index)
        {
            gameObject.SetActive(true);

            // Position is one-based, so index 0 shows "1".
            m_RoleRank.text = (_index + 1).ToString();
            m_RoleLevel.text = string.Format("Lv.{0}", _role.Level);

            var roleIconPath = AssetManUtility.GetRoleHeadIconSmallPath(_role.Role, _role.EquippedSkin);
            AssetManUtility.SetIconFromBundle(m_RoleIcon, roleIconPath);

            // A role without a WeaponID hides the whole weapon section, and the weapon widgets
            // keep whatever they showed before.
            if (string.IsNullOrEmpty(_role.WeaponID))
            {
                m_WeaponRoot.SetActive(false);
            }
            else
            {
                m_WeaponRoot.SetActive(true);
                m_WeaponName.text = Localization.Utility.GetItemName(_role.WeaponID);
                m_WeaponRank.sprite = Ixvirex.Lobby.GetWeaponRankSprite(_role.WeaponRank);
                m_WeaponBg.sprite = Ixvirex.Lobby.GetBGRankSprite(_role.WeaponRank);

                // The icon path is built from the weapon's icon number under pic/item.
                var weaponPath = string.Format("pic/item/{0}", _role.WeaponIcon);
                AssetManUtility.SetIconFromBundle(m_WeaponIcon, weaponPath);

                Ixvirex.Lobby.SetStarSpritesByWeaponLevel(_role.WeaponLevel, m_WeaponStars);
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
