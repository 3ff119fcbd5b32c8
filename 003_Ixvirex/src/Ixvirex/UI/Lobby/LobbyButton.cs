/*
 * Bundles a lobby button's root object, Button and label for inspector assignment.
 */
namespace Ixvirex.UI.Lobby
{
    using UnityEngine;
    using UnityEngine.UI;

    [System.Serializable]
    public class LobbyButton{
        public GameObject   ButtonRoot;
        public Button       Button;
        public Text         ButtonText;
    }
}
