/*
 * Shows a store weapon's details: name, rank badge, level-1 stars and level, element, description,
 * stat comparison and fire power. It also asks the lobby's WeaponStudio to show the weapon. Show
 * needs args[0] as the weapon's Data_Item and args[1] as its store cell data, and it fills the
 * base info and tags before the parameters. The stats use a cached WeaponItem for the weapon id,
 * compared with the gun equipped by the role that uses this weapon type. Hide turns off every part
 * that Show turned on, including the studio.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Ixvirex.UI.Lobby.Parameter;

namespace Ixvirex.UI.Lobby.Store
{
    [AddComponentMenu("GunsRush/UI/Lobby/Store/StoreWeaponDetailPanel")]
    public class StoreWeaponDetailPanel : PanelEx
    {
        #region Fields
        [SerializeField]
        private Image m_RankImage;
        [SerializeField]
        private Text m_NameText;
        [SerializeField]
        private Text m_FirePowerText;
        [SerializeField]
        private Text m_FirePowerTitleText;
        [SerializeField]
        private ExtraInfoPanel m_ExtraInfo;
        [SerializeField]
        private TagInfo m_TagInfo;
        [SerializeField]
        private WeaponParamInfo m_WeaponParam;

        private Data_Item mWeaponItemData;
        private StoreItemCellViewData mWeaponStoreData;
        /// <summary>
        /// Cached weapon item for the shown id, used for both the stat display and the fire power
        /// calculation.
        /// </summary>
        private WeaponItem mMockWeapon;

        private StoreDetailTagSetter mTagSetter = new StoreDetailTagSetter();

        #endregion Fields

        #region Methods
        protected override void Awake()
        {
            base.Awake();
            // The serialized reference is replaced by the WeaponParamInfo on the object that
            // InstantiateTo returns, and every later call uses that object.
            m_WeaponParam = GD_Extension.InstantiateTo(m_WeaponParam.gameObject, base.gameObject).GetComponent<WeaponParamInfo>();
            m_WeaponParam.Init(m_ExtraInfo);
            // The show button toggles the lobby's WeaponStudio, but only when a lobby instance
            // exists.
            m_WeaponParam.AddShowBtnEvent(() =>
            {
                if (Ixvirex.Lobby.Instance != null)
                    Ixvirex.Lobby.Instance.WeaponStudio.ToggleVisible();
            });
            m_FirePowerTitleText.text = Localization.Get("lobby/共用武器/介面訊息02");
        }

        public override void Show(params object[] args)
        {
            try
            {
                // The canvas is enabled first, so an exception in a later step leaves the panel
                // visible but partly filled.
                m_Canvas.enabled = true;
                mWeaponItemData = (Data_Item)args[0];
                mWeaponStoreData = (StoreItemCellViewData)args[1];
                SetupWeaponBaseInfo();

                mTagSetter.SetupTagInfo(m_TagInfo, mWeaponStoreData);

                if (Ixvirex.Lobby.Instance != null)
                {
                    Ixvirex.Lobby.Instance.WeaponStudio.Show(mWeaponItemData.Id);
                }
                SetupParameterInfo();
            }
            catch(Exception e)
            {
                DebugHelper.LogException(e);
            }
        }

        /// <summary>
        /// 初始化武器基本資訊
        /// </summary>
        private void SetupWeaponBaseInfo()
        {
            // Weapon Name
            m_NameText.text = Localization.Get(string.Format("道具名稱/{0}", mWeaponItemData.Id));

            // Weapon Rank Image
            m_RankImage.sprite = Ixvirex.Lobby.GetWeaponRankSprite(mWeaponItemData.品級);
        }

        /// <summary>
        /// 初始化武器屬性參數
        /// </summary>
        private void SetupParameterInfo()
        {
            // Weapon Stars Setup
            Ixvirex.Lobby.SetStarSpritesByWeaponLevel(1, m_ExtraInfo.Stars);

            // Weapon Level Text
            m_ExtraInfo.Canvas.enabled = true;
            // A store weapon is previewed at level 1, so the stars use level 1 and the text reads
            // "Lv.1".
            m_ExtraInfo.CanvasGroup.alpha = 1;
            m_ExtraInfo.LevelText.text = string.Format("Lv.{0}", 1);

            // Weapon Element Image Setup
            m_ExtraInfo.ElementImage.sprite = Ixvirex.Lobby.GetElementSprite((WeaponElement)mWeaponItemData.武器屬性);
            // The element image is hidden when no sprite is returned for the weapon's element.
            m_ExtraInfo.ElementImage.enabled = m_ExtraInfo.ElementImage.sprite != null;

            // Weapon Introduction Text
            m_ExtraInfo.DescriptionText.text = Localization.Get(string.Format("tip/{0}", mWeaponItemData.Id), string.Empty);


            // 顯示武器數值參數
            var ownerRole = RoleData.GetRoleNameByWeaponType(mWeaponItemData.物品類型);
            mMockWeapon = WeaponItem.GetCachedWeaponItem(mWeaponItemData.Id);
            // Stats are compared against the gun the owning role has equipped now.
            m_WeaponParam.UpdateData(mMockWeapon, ClientData.Instance.GetRoleEquipedGun(ownerRole));
            m_WeaponParam.Show();
            UpdateFirePower(ownerRole);
        }

        /// <summary>
        /// 更新火力值
        /// </summary>
        /// <param name="_role"></param>
        private void UpdateFirePower(string _role)
        {
            RoleData currentRole = null;
            ClientData.Instance.Roles.TryGetValue(_role, out currentRole);
            // Without a role entry for this weapon type, the table's base fire power is shown;
            // otherwise the role computes its fire power with the cached weapon.
            if(currentRole == null)
            {
                m_FirePowerText.text = mWeaponItemData.基礎火力.ToString();
            }
            else
            {
                int firePower = currentRole.GetRoleFirePowerWithGun(mMockWeapon);
                m_FirePowerText.text = firePower.ToString();
            }
        }

        public override void Hide()
        {
            m_Canvas.enabled = false;
            // The parameter panel, extra info canvas and tags are each hidden separately, because
            // Show enabled each of them separately.
            m_WeaponParam.Hide();
            m_ExtraInfo.Canvas.enabled = false;
            mTagSetter.HideTagInfo(m_TagInfo);

            if (Ixvirex.Lobby.Instance != null)
            {
                Ixvirex.Lobby.Instance.WeaponStudio.Hide();
            }
        }

        #endregion Methods

        #region Nested Classes
        [Serializable]
        class ExtraInfoPanel : ExtraInfoBase
        {
            public Image[] Stars;
            public Text LevelText;
            public Image ElementImage;
            public Text DescriptionText;
        }
        #endregion Nested Classes
    }
}
