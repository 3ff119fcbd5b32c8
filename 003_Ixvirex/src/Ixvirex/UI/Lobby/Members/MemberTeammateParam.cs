/*
 * Holds the UI references for one teammate slot. Init creates the head-icon loader once on the
 * given host. Show, which needs that loader, activates the slot and toggles between the ready mask
 * and the role name. It then sets the player name and loads the role head icon with a default
 * fallback. Hide only deactivates the root.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Members {
    [System.Serializable]
    public class MemberTeammateParam {
        [SerializeField]
        private GameObject m_Root;
        [SerializeField]
        private RawImageEx m_RoleRawImage;
        [SerializeField]
        private Text m_RoleNameText;
        [SerializeField]
        private Text m_PlayerNameText;
        [SerializeField]
        private GameObject m_ReadyMaskImage;

        private IconLoader mRoleHeadLoader;

        public void Init(MonoBehaviour _mono) {
            // Guarded so repeated Init calls keep the first loader and host.
            if (mRoleHeadLoader == null) {
                mRoleHeadLoader = new IconLoader(m_RoleRawImage, _mono,
                    IconLoadPreAction.Default);
            }
        }

        public void Show(string _roleName, string _skinName,
            string _playerName, bool _ready) {
            // activeSelf checks skip redundant SetActive calls.
            if (!m_Root.activeSelf) {
                m_Root.SetActive(true);
            }
            if (_ready) {
                if (!m_ReadyMaskImage.activeSelf) {
                    m_ReadyMaskImage.SetActive(true);
                }
                if (m_RoleNameText.gameObject.activeSelf) {
                    m_RoleNameText.gameObject.SetActive(false);
                }
            }
            else {
                if (m_ReadyMaskImage.activeSelf) {
                    m_ReadyMaskImage.SetActive(false);
                }
                if (!m_RoleNameText.gameObject.activeSelf) {
                    m_RoleNameText.gameObject.SetActive(true);
                }
                // An empty role name shows "---" instead of a localized name.
                m_RoleNameText.text = string.IsNullOrEmpty(_roleName)
                    ? "---"
                    : Localization.Get(string.Format("角色名稱/{0}", _roleName));
            }
            m_PlayerNameText.text = _playerName;
            // With no role name the skin is forced to "001", so the path is built from an empty
            // role and "001".
            string headIconPath = AssetManUtility.GetRoleHeadIconSmallPath(_roleName,
                string.IsNullOrEmpty(_roleName) ? "001" : _skinName);       
            // Passed as the fallback, so the loader tries it when the role icon fails.
            string defIconPath = AssetManUtility.GetRoleHeadIconSmallPath("role",
                "default");
            mRoleHeadLoader.Load(headIconPath, defIconPath);
        }

        public void Hide() {
            if (m_Root.activeSelf) {
                m_Root.SetActive(false);
            }
        }
    }
}
