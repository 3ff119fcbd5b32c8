/*
 * Renders one row of the lobby member list inside an EnhancedScroller. The panel hands it a
 * MemberCellData through UpdateData, and RefreshCellView paints the name, lock state, icon,
 * selection frame and notify badge from that shared object. A click sends the same data object
 * back through CellClicked, so the listener receives whatever the row currently holds. The icon
 * loader is created on the first UpdateData and reused for every later row the recycled cell
 * shows.
 */
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.Events;

namespace Ixvirex.UI.Lobby.Members
{
    [AddComponentMenu("GunsRush/UI/Lobby/Members/MemberCell")]
    public class MemberCell : EnhancedScrollerCellView
    {
        [SerializeField]
        protected RawImage m_IconImage;
        [SerializeField]
        protected Image m_EquipedImage;
        [SerializeField]
        protected Text m_EquipedText;
        [SerializeField]
        protected Text m_NameText;
        [SerializeField]
        protected Image m_LockImage;
        [SerializeField]
        protected Image m_SelectionImage;
        [SerializeField]
        protected Button m_Button;
        [SerializeField]
        protected Image m_NotifyImage;

        /// <summary>
        /// Shared with the owning panel, which flips selected on it; the cell repaints from this
        /// object rather than keeping its own copy.
        /// </summary>
        protected MemberCellData mData;
        /// <summary>
        /// Receives mData on click; OnDestroy sets it to null so the destroyed cell keeps no
        /// subscribers.
        /// </summary>
        public UnityAction<MemberCellData> CellClicked;

        protected IIconLoader mIconLoader;

        #region Unity LifeCycle
        private void Awake()
        {
            m_Button.onClick.AddListener(CellButton_OnClick);
        }
        private void OnDestroy()
        {
            m_Button.onClick.RemoveListener(CellButton_OnClick);
            CellClicked = null;
            mIconLoader.Event_Loaded = null;
        }
        #endregion //Unity LifeCycle Region

        #region UI Callback
        private void CellButton_OnClick()
        {
            if (CellClicked != null)
                CellClicked(mData);
        }
        #endregion //UI Callback Region

        #region Public Method
        public void UpdateData(MemberCellData _data, MonoBehaviour _mono)
        {
            // The same reference means there is nothing to reload. A row whose fields changed in
            // place is repainted through RefreshCellView instead, which the scroller's
            // RefreshActiveCellViews invokes.
            if (mData == _data && mData != null)
                return;

            mData = _data;
            // Built once per cell with the caller's MonoBehaviour. CheckRoleLock is also hooked to
            // the loader's Event_Loaded so the lock tint is applied again afterwards.
            if (mIconLoader == null)
            {
                mIconLoader = new IconLoader(m_IconImage, _mono, IconLoadPreAction.Default);
                mIconLoader.Event_Loaded += CheckRoleLock;
            }

            RefreshCellView();
        }

        public override void RefreshCellView()
        {
            // The equipped badge is always hidden here.
            m_EquipedImage.enabled = m_EquipedText.enabled = false;
            m_NameText.text = Ixvirex.Localization.Get(
                string.Format("角色名稱/{0}", mData.RoleName));

            // The lock tint is set before the load starts and again from Event_Loaded.
            CheckRoleLock();
            LoadCellImage();
            SetCellSelected(mData.selected);
            SetNotifyIcon(mData.IsSkinUpdated || mData.IsWeaponUpdated);
        }

        private void CheckRoleLock()
        {
            // Locked rows show the padlock and dim the icon with BORDER_COLOR. Unlocked rows reset
            // to white, so a recycled cell does not keep an earlier row's tint.
            if (mData.IsLock)
            {
                m_LockImage.enabled = true;
                m_IconImage.color = Ixvirex.Lobby.BORDER_COLOR;
            }
            else
            {
                m_LockImage.enabled = false;
                m_IconImage.color = Color.white;
            }
        }

        protected virtual void SetNotifyIcon(bool enable)
        {
            m_NotifyImage.enabled = enable;
        }

        protected virtual void SetCellSelected(bool selected)
        {
            // Selected rows get the pic_white_on frame at CELL_SELECTED_SIZE in white; other rows
            // get the empty sprite at CELL_UNSELECTED_SIZE tinted BORDER_COLOR.
            if (selected)
            {
                m_SelectionImage.sprite = SpriteSheet.GetSprite("pic_white_on");
                m_SelectionImage.rectTransform.sizeDelta = Ixvirex.Lobby.CELL_SELECTED_SIZE;
                m_SelectionImage.color = Color.white;
            }
            else
            {
                m_SelectionImage.sprite = SpriteSheet.GetSprite("empty");
                m_SelectionImage.rectTransform.sizeDelta = Ixvirex.Lobby.CELL_UNSELECTED_SIZE;
                m_SelectionImage.color = Ixvirex.Lobby.BORDER_COLOR;
            }
        }
        #endregion //Public Method Region

        #region Util
        private void LoadCellImage()
        {
            string invalidPath = AssetManUtility.GetRoleHeadIconSmallPath("role", "default");

            // Only when 是否開放 is 1 is the role's own small head icon for its current skin
            // requested, with the default icon as fallback. Otherwise the default icon is loaded
            // directly with an empty fallback.
            if (mData.character.是否開放 == 1)
            {
                string path = AssetManUtility.GetRoleHeadIconSmallPath(mData.RoleName,
                    mData.role.Skin);

                mIconLoader.Load(path, invalidPath);
            }
            else
            {
                mIconLoader.Load(invalidPath, string.Empty);
            }
        }
        #endregion //Util Region
    }
}
