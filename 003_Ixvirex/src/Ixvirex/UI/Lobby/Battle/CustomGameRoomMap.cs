/*
 * Shows the selected map's picture and localized name, and turns the arrow buttons into dispatcher
 * calls that the room model handles. The panel starts locked, with the arrows hidden, until
 * CustomGameRoomMain unlocks it for a host.
 */
namespace Ixvirex.UI.Lobby.Battle
{
    using UnityEngine;
    using UnityEngine.UI;

    public class CustomGameRoomMap : MonoBehaviour
    {    
        /*****************************************************************/
        /*********************        Editor        **********************/
        /*****************************************************************/
        [SerializeField]
        private RawImageEx m_Map;
        [SerializeField]
        private Text m_MapName;
        [SerializeField]
        private Button m_PreviousButton;
        [SerializeField]
        private Button m_NextButton;

        private FastestIconLoader mLoader;

        /*****************************************************************/
        /*******************        MonoBehaviour        *****************/
        /*****************************************************************/
        private void Awake()
        {
            // One loader is reused for every map change, created with the Keep pre-action.
            mLoader = new FastestIconLoader(m_Map, Undead.Instance, IconLoadPreAction.Keep);
            m_PreviousButton.onClick.AddListener(this.OnClick_PreviousButton);
            m_NextButton.onClick.AddListener(this.OnClick_NextButton);
            // Starts with no name and locked arrows, so a non-host never briefly sees them.
            m_MapName.text = string.Empty;
            this.Lock();
        }

        private void OnDestroy()
        {
            m_PreviousButton.onClick.RemoveListener(this.OnClick_PreviousButton);
            m_NextButton.onClick.RemoveListener(this.OnClick_NextButton);
        }

        /*****************************************************************/
        /***********************        Method        ********************/
        /*****************************************************************/
        public void Lock()
        {
            m_PreviousButton.interactable = false;
            m_NextButton.interactable = false;
            m_PreviousButton.gameObject.SetActive(false);
            m_NextButton.gameObject.SetActive(false);
        }

        public void Unlock()
        {
            m_PreviousButton.interactable = true;
            m_NextButton.interactable = true;
            m_PreviousButton.gameObject.SetActive(true);
            m_NextButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// An empty or null id loads the default stage picture with no name. Otherwise the id fills
        /// both the localized name key and the picture path; for id "3" the picture is
        /// pic/pve/pic_stage_sence_3, with the default path passed as the second argument.
        /// </summary>
        public void Show(string _mapID)
        {
            if (string.IsNullOrEmpty(_mapID) == true)
            {
                m_MapName.text = string.Empty;
                this.mLoader.Load("pic/pve/pic_stage_default", string.Empty);
            }
            else
            {
                m_MapName.text = Localization.GetFormat("地圖名稱/{0}", _mapID);
                this.mLoader.Load(string.Format("pic/pve/pic_stage_sence_{0}", _mapID), "pic/pve/pic_stage_default");
            }
        }

        /// <summary>
        /// The dispatcher calls go to whatever model is subscribed; this panel does not change its
        /// own display until that model raises Event_ChangeMap.
        /// </summary>
        private void OnClick_PreviousButton()
        {
            CustomGameRoomEventDispatcher.PreviousMap();
        }

        private void OnClick_NextButton()
        {
            CustomGameRoomEventDispatcher.NextMap();
        }
    }
}
