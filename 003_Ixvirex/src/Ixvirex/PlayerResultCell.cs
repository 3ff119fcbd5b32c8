/*
 * Shows one player's row on the match scoreboard: level, name, three mode-dependent stat columns,
 * final score, medal and head icon. It also offers an add-friend button. TeamResultPanel sets IsMe
 * and BackgroundColor and then calls RefreshData. ShowAddFriendBtn is called only on the final
 * scoreboard. LastRid remembers which player the row last showed, so ResultPanel can find the row
 * for a single stat update and the head icon is reloaded only when the player changes.
 */
using Ixvirex.UI;
using Ixvirex.UI.Lobby;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
    public class PlayerResultCell : MonoBehaviour
    {
        [SerializeField]
        private Image m_BackgroundImage;
        [SerializeField]
        private RawImage m_HeadShotImage;
        [SerializeField]
        private Image m_MedalImage;
        [SerializeField]
        private Button m_AddFriendButton;
        [SerializeField]
        private Texts m_Texts;
        [SerializeField]
        private MiniSpriteSheet m_SpriteSheet;

        /// <summary>
        /// Created in Awake, so it exists before the first RefreshData.
        /// </summary>
        private IIconLoader mHeadIconLoader;
        /// <summary>
        /// Starts false, so the setter's early return means font colours are only written once IsMe
        /// first becomes true.
        /// </summary>
        private bool mIsMe;

        [System.Serializable]
        private class Texts
        {
            public Text Lv;
            public Text Name;
            public Text Score1;
            public Text Score2;
            public Text Score3;
            public Text FinalScore;
        }

        /// <summary>
        /// -1 until the first RefreshData. Add-friend lookups and ResultPanel's per-player search
        /// use this rid.
        /// </summary>
        private int mLastRid = -1;

        private void Awake()
        {
            mHeadIconLoader = new IconLoader(m_HeadShotImage, this, IconLoadPreAction.Default);
            m_AddFriendButton.onClick.AddListener(OnAddFriendButtonClick);
        }

        /// <summary>
        /// The button is disabled before any lookup, so repeated taps cannot send several requests.
        /// It stays disabled even when the method returns early: no role entry for LastRid, or a
        /// Fuid of "-1" or "0".
        /// </summary>
        private void OnAddFriendButtonClick()
        {
            m_AddFriendButton.interactable = false;
            
            GameRoleData gameRoleData = null;
            if (!ClientData.Instance.GameRoom.RoleInfo.TryGetValue(LastRid, out gameRoleData)) 
            {
                return;
            }
            
            if (gameRoleData.Fuid.Equals("-1") || gameRoleData.Fuid.Equals("0")) 
            {
                return;
            }
            
            FriendUtility.AddFriendByUID(gameRoleData.Fuid);
        }
        
        public bool IsMe
        {
            get { return mIsMe; }
            // Only the name, score and final-score texts are recoloured. The level text keeps its
            // own colour.
            set
            {
                if (mIsMe == value) {
                    return;
                }

                mIsMe = value;
                if (mIsMe) 
                {
                    m_Texts.Name.color = m_Texts.FinalScore.color = 
                        m_Texts.Score3.color = m_Texts.Score2.color = 
                        m_Texts.Score1.color = m_Texts.Name.color = ColorSetting.MyFont;
                }
                else 
                {
                    m_Texts.Name.color = m_Texts.FinalScore.color = 
                        m_Texts.Score3.color = m_Texts.Score2.color = 
                        m_Texts.Score1.color = m_Texts.Name.color = ColorSetting.OtherFont;
                }
            }
        }

        public int LastRid
        { 
            get { return mLastRid; } 
        }

        public Color BackgroundColor
        {
            set { m_BackgroundImage.color = value; }
        }

        /// <summary>
        /// Stat columns depend on the room's game mode and match the headers TeamResultPanel sets.
        /// Occupy shows kills, assists and captures. DeathMatch shows kills, assists and destroys.
        /// Any other mode shows kills, deaths and assists. The level is zero-padded to two digits,
        /// so level 7 reads "Lv.07".
        /// </summary>
        public void RefreshData(PlayerKD data)
        {
            this.m_Texts.Name.text = data.RoleData.NickName;
            this.m_Texts.Lv.text = string.Format("Lv.{0:D2}", data.RoleData.Level);
            this.m_Texts.Score1.text = data.Kill.ToString();

            switch (ClientData.Instance.GameRoom.GameMode) 
            {
                case GameMode.Occupy:
                    this.m_Texts.Score2.text = data.Assist.ToString();
                    this.m_Texts.Score3.text = data.Capture.ToString();
                    break;
                case GameMode.DeathMatch:
                    this.m_Texts.Score2.text = data.Assist.ToString();
                    this.m_Texts.Score3.text = data.Destroy.ToString();
                    break;
                default:
                    this.m_Texts.Score2.text = data.Die.ToString();
                    this.m_Texts.Score3.text = data.Assist.ToString();
                    break;
            }

            this.m_Texts.FinalScore.text = data.Score.ToString();
            UpdateMedal(data.Medal);

            // update head
            if (mLastRid != data.Rid) 
            {
                mLastRid = data.Rid;

                string modelName = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerModelName(data.Rid);
                string modelSkin = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerModelSkin(data.Rid);

                if (!string.IsNullOrEmpty(modelName) && !string.IsNullOrEmpty(modelSkin)) 
                {
                    string headPath = AssetManUtility.GetRoleHeadIconSmallPath(modelName, modelSkin);
                    this.mHeadIconLoader.Load(headPath, string.Empty);
                }
            }
        }

        /// <summary>
        /// Maps the medal code to a sprite from the sheet. An unknown code leaves no sprite, and
        /// the image is then disabled instead of drawing an empty box.
        /// </summary>
        private void UpdateMedal(int _medalType)
        {
            switch ((PlayerKD.MedalType)_medalType) 
            {
                case PlayerKD.MedalType.MVP:
                    m_MedalImage.sprite = m_SpriteSheet.GetSprite("pic_box_mvp");
                    break;
                case PlayerKD.MedalType.Assist:
                    m_MedalImage.sprite = m_SpriteSheet.GetSprite("pic_box_ast");
                    break;
                case PlayerKD.MedalType.Kill:
                    m_MedalImage.sprite = m_SpriteSheet.GetSprite("pic_box_kill");
                    break;
                case PlayerKD.MedalType.Capture:
                    m_MedalImage.sprite = m_SpriteSheet.GetSprite("pic_box_cap");
                    break;
                case PlayerKD.MedalType.Destroy: 
                    m_MedalImage.sprite = m_SpriteSheet.GetSprite("pic_box_dmk");
                    break;
                default:
                    m_MedalImage.sprite = null;
                    break;
            }

            m_MedalImage.enabled = m_MedalImage.sprite != null;
        }

        /// <summary>
        /// Hidden for the local player and for a role whose Fuid is "0". Shown when no role entry
        /// exists for LastRid. Visibility and interactable are set together, which re-enables a
        /// button that an earlier click disabled.
        /// </summary>
        public void ShowAddFriendBtn()
        {
            GameRoleData gameRoleData = null;

            bool isHide = false;
            if (mIsMe) 
            {
                isHide = true;
            }
            else if (ClientData.Instance.GameRoom.RoleInfo.TryGetValue(LastRid, out gameRoleData)) 
            {
                isHide = gameRoleData.Fuid.Equals("0");
            }
            
            m_AddFriendButton.gameObject.SetActive(!isHide);
            m_AddFriendButton.interactable = !isHide;
        }
    }
}
