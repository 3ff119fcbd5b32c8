/*
 * A button component that opens the lobby item detail dialog for ItemID on click; it adds its
 * listener in Awake and removes the same listener in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Store
{
    public class StoreItemTip : MonoBehaviour
    {
        [SerializeField]
        private Button m_ItemTip = null;

        public string ItemID = string.Empty;

        private void Awake()
        {
            m_ItemTip.onClick.AddListener(ShowItemTip);
        }

        private void OnDestroy()
        {
            m_ItemTip.onClick.RemoveListener(ShowItemTip);
        }

        private void ShowItemTip()
        {
            LobbyModal.Instance.ItemDetailDialog.Show(ItemID);
        }
    }
}
