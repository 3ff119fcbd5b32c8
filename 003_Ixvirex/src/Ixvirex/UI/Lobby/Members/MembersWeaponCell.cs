/*
 * Renders one weapon entry in an EnhancedScroller list from a WeaponCellData. UpdateData stores
 * the data and calls RefreshCellView. RefreshCellView fills the rank background, icon, name and
 * status panel through UpdateDetail, then draws the selection frame and the notify icon. Owned or
 * equipped weapons show an equip or time badge, and weapons that are not owned show material
 * progress. Clicks pass the stored data to CellClicked.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

namespace Ixvirex.UI.Lobby.Members
{
    [AddComponentMenu("GunsRush/UI/Lobby/Members/MembersWeaponCell")]
    public class MembersWeaponCell : EnhancedScrollerCellView
    {
        /// <summary>
        /// Serialized text and background colour pairs for the badge states; values set in the
        /// inspector override these defaults.
        /// </summary>
        [System.Serializable]
        private class ImageColors
        {
            public Color EquippingTxtColor = Color.black;
            public Color EquippingBgColor = Color.white;

            public Color ExpiredTxtColor = Color.white;
            public Color ExpiredBgColor = Color.red;

            public Color NotExpiredTxtColor = Color.white;
            public Color NotExpiredBgColor = new Color(0.0f, 0.47f, 0.78f);

            public Color MallItemTxtColor = Color.white;
            public Color MallItemBgColor = new Color(1f, 0.5f, 0.0f);
        }

        [System.Serializable]
        private class EquipInfo
        {
            public GameObject Root;
            public Image EquipedImage;
            public Text EquipedText;
        }

        [System.Serializable]
        private class MaterialInfo
        {
            public GameObject Root;
            public Image NotReadyImage;
            public Text ProgressText;
        }

        [SerializeField]
        private Button m_Button = null;

        [SerializeField]
        private Image m_BackgroundImage = null;

        [SerializeField]
        private RawImage m_IconImage = null;

        [SerializeField]
        private Text m_NameText = null;

        [SerializeField]
        private Image m_RankImage = null;
        
        [SerializeField]
        private Image m_SelectedImage = null;

        [SerializeField]
        private ImageColors m_Color = null;

        [SerializeField]
        private EquipInfo m_EquipInfo = null;

        [SerializeField]
        private MaterialInfo m_MaterialInfo = null;

        [SerializeField]
        private Image m_NotifyIcon = null;

        /// <summary>
        /// Receives the cell's current data on click and is cleared in OnDestroy.
        /// </summary>
        public UnityAction<WeaponCellData> CellClicked;

        private IconLoader mIconLoader;

        private WeaponCellData mCellData;

        /// <summary>
        /// Localized strings are cached once in Awake; mLeftTimeDay and mLeftTimeHour are used as
        /// format strings taking the day or hour count as {0}.
        /// </summary>
        private string mEquipedText = string.Empty;
        private string mExpiredText = string.Empty;
        private string mLeftTimeDay = string.Empty;
        private string mLeftTimeHour = string.Empty;

        private void Awake()
        {
            m_Button.onClick.AddListener(CellButton_OnClick);
            //防止每次顯示都取，直接在awake確保只取一次
            mEquipedText = Localization.Get("調整武器/介面訊息4");
            mExpiredText = Localization.Get("介面文字/過期");
            mLeftTimeDay = Localization.Get("介面文字/武器期限2");
            mLeftTimeHour = Localization.Get("介面文字/武器期限小時2");
        }

        private void OnDestroy()
        {
            m_Button.onClick.RemoveListener(CellButton_OnClick);
            CellClicked = null;
        }

        private void CellButton_OnClick()
        {
            if(CellClicked != null)
            {
                CellClicked(mCellData);
            }
        }

        /// <summary>
        /// The loader is created only on the first call; later calls ignore _mono. Until this runs,
        /// UpdateDetail skips loading the icon.
        /// </summary>
        public void InitIconLoader(MonoBehaviour _mono)
        {
            if(mIconLoader == null)
            {
                mIconLoader = new IconLoader(m_IconImage, _mono, IconLoadPreAction.Default);
            }
        }

        public void UpdateData(WeaponCellData data)
        {
            mCellData = data;
            this.RefreshCellView();
        }

        /// <summary>
        /// Requires mCellData to be set, normally through UpdateData. Selected cells get the larger
        /// size, the white frame sprite and a white tint; unselected cells get the "empty" sprite
        /// and gray.
        /// </summary>
        public override void RefreshCellView()
        {
            this.UpdateDetail();

            if(mCellData.selected)
            {
                m_SelectedImage.rectTransform.sizeDelta = Ixvirex.Lobby.CELL_SELECTED_SIZE;
                m_SelectedImage.sprite = SpriteSheet.GetSprite("pic_white_on");
                m_SelectedImage.color = Color.white;
            }
            else
            {
                m_SelectedImage.rectTransform.sizeDelta = Ixvirex.Lobby.CELL_UNSELECTED_SIZE;
                m_SelectedImage.sprite = SpriteSheet.GetSprite("empty");
                m_SelectedImage.color = Color.gray;
            }

            // The notify icon appears only on permanent weapons, and only when material is
            // updated, the weapon is upgradable or it is exchangeable.
            if(mCellData.LeftType != ItemData.LeftTimeType.Forever)
            {
                m_NotifyIcon.enabled = false;
            }
            else
            {
                m_NotifyIcon.enabled = mCellData.IsMaterialUpdated || mCellData.IsUpgradable || mCellData.IsExchangeable;
            }
        }

        private void UpdateDetail()
        {
            // A null Detail is drawn as an empty slot: black background, no icon, rank or name,
            // and both info panels hidden.
            if(mCellData.Detail != null)
            {
                m_BackgroundImage.sprite = Ixvirex.Lobby.GetBGRankSprite(mCellData.Detail.品級);
                m_BackgroundImage.color = Color.white;
                m_RankImage.sprite = Ixvirex.Lobby.GetWeaponRankSprite(mCellData.Detail.品級);
                m_NameText.text = Localization.Get(string.Format("道具名稱/{0}", mCellData.Detail.Id));

                if(mIconLoader != null)
                {
                    string url = string.Format("pic/item/{0}", mCellData.Detail.ICON圖號);
                    mIconLoader.Load(url, string.Empty);
                }

                // Any other state leaves both panels as the reused cell last had them.
                switch(mCellData.State)
                {
                case MemberItemState.Owned:
                case MemberItemState.Equiped:
                    this.ShowOwnedDetail();
                    break;
                case MemberItemState.NotOwned:
                case MemberItemState.EnoughToExchange:
                    this.ShowNotOwnedDetail();
                    break;
                }
            }
            else
            {
                m_BackgroundImage.color = Color.black;
                m_IconImage.texture = null;
                m_RankImage.sprite = null;
                m_NameText.text = string.Empty;
                m_EquipInfo.Root.SetActive(false);
                m_MaterialInfo.Root.SetActive(false);
            }
        }

        private void ShowOwnedDetail()
        {
            bool isEquiped = mCellData.State == MemberItemState.Equiped;
            // The backpack lookup is cast with as, giving null if the item is not a WeaponItem; it
            // is read only when the weapon is not equipped.
            var weaponItem = ClientData.Instance.GetItemInBackpack(mCellData.backpackID) as WeaponItem;

            m_EquipInfo.Root.SetActive(true);
            m_MaterialInfo.Root.SetActive(false);
            // Badge priority is equipped, then expired, then time-limited; a permanent weapon that
            // is neither equipped nor expired hides the badge.
            if(isEquiped)
            {
                m_EquipInfo.EquipedText.text = mEquipedText;
                m_EquipInfo.EquipedText.color = m_Color.EquippingTxtColor;
                m_EquipInfo.EquipedImage.color = m_Color.EquippingBgColor;
            }
            else if(weaponItem.IsExpired())
            {
                m_EquipInfo.EquipedText.text = mExpiredText;
                m_EquipInfo.EquipedText.color = m_Color.ExpiredTxtColor;
                m_EquipInfo.EquipedImage.color = m_Color.ExpiredBgColor;
            }
            else if(weaponItem.LeftType != ItemData.LeftTimeType.Forever)
            {
                double remainSec = weaponItem.GetRemainTime();
                // Example: 90000 s uses the day format with GetDays, 7200 s the hour format, 2000
                // s one fixed string and 600 s another.
                if(remainSec > 86400.0)
                {
                    m_EquipInfo.EquipedText.text = string.Format(mLeftTimeDay, TimeTool.GetDays(remainSec));
                }
                else if(remainSec > 3600.0 && remainSec <= 86400.0)
                {
                    m_EquipInfo.EquipedText.text = string.Format(mLeftTimeHour, TimeTool.GetHours(remainSec));
                }
                else if(remainSec > 1800.0 && remainSec <= 3600.0)
                {
                    m_EquipInfo.EquipedText.text = Localization.Get("介面文字/武器期限分2");
                }
                else if(remainSec <= 1800.0)
                {
                    m_EquipInfo.EquipedText.text = Localization.Get("介面文字/武器期限分4");
                }

                m_EquipInfo.EquipedText.color = m_Color.NotExpiredTxtColor;
                m_EquipInfo.EquipedImage.color = m_Color.NotExpiredBgColor;
            }
            else
            {
                m_EquipInfo.Root.SetActive(false);
            }
        }

        private void ShowNotOwnedDetail()
        {
            m_EquipInfo.Root.SetActive(false);
            m_MaterialInfo.Root.SetActive(true);
            // Exchangeable weapons show a plain count such as "10/10". Otherwise the not-ready
            // image appears and the owned count is shown in red rich text, such as
            // "<color=red>3</color>/10".
            if(mCellData.State == MemberItemState.EnoughToExchange)
            {
                m_MaterialInfo.NotReadyImage.enabled = false;
                m_MaterialInfo.ProgressText.text = string.Format("{0}/{1}", mCellData.OwnedMaterial, mCellData.Detail.所需數量);
            }
            else
            {
                m_MaterialInfo.NotReadyImage.enabled = true;
                m_MaterialInfo.ProgressText.text = string.Format("<color=red>{0}</color>/{1}", mCellData.OwnedMaterial, mCellData.Detail.所需數量);
            }
        }
    }
}
