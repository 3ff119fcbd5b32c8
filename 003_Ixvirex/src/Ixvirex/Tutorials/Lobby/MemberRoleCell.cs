/*
 * Defines the row data for a role list and the scroller cell that draws it. Each cell shows the
 * role's head icon, its localized name, a selection mark, and a lock when the role is unavailable.
 * UpdateData stores the row and redraws it, and the owner also calls RefreshCellView after a
 * selection change. A click raises Event_OnSelect only for the "ace" role and only when it is not
 * already selected. After the icon loads, it is tinted white or grey according to IsAvailable.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

namespace Ixvirex.Tutorials.Lobby
{
    public class MemberRoleCellData
    {
        /// <summary>
        /// Used to build the localized name key and compared against "ace" when the cell is
        /// clicked.
        /// </summary>
        public string Role;

        public Data_Character Table;
        public RoleData Data;

        public string IconPath;

        /// <summary>
        /// When false, the lock is shown and the head icon is tinted DISABLE_COLOR once it loads.
        /// </summary>
        public bool IsAvailable;

        public bool IsSelecting;
    }

    public class MemberRoleCell : EnhancedScrollerCellView
    {
        [SerializeField] private Button m_Button;
        [SerializeField] private RawImage m_HeadIcon;
        [SerializeField] private Text m_Title;
        [SerializeField] private GameObject m_SelectionMark;
        [SerializeField] private GameObject m_Locker;

        /// <summary>
        /// A grey tint applied to the head icon of roles that are not available.
        /// </summary>
        private readonly Color DISABLE_COLOR = new Color(0.38f, 0.38f, 0.38f);

        private IconLoader mIconLoader;

        private MemberRoleCellData mData;

        #region EVENT

        public event Action<MemberRoleCellData> Event_OnSelect;

        #endregion

        #region MONOBEHAVIOUR

        private void Awake()
        {
            m_Button.onClick.AddListener(OnButtonClick);

            mIconLoader = new IconLoader(m_HeadIcon, Undead.Instance, IconLoadPreAction.ToBlack);
            mIconLoader.Event_Loaded += Event_IconLoaded;
        }

        private void OnDestroy()
        {
            m_Button.onClick.RemoveListener(OnButtonClick);

            mIconLoader.Event_Loaded -= Event_IconLoaded;
        }

        #endregion

        #region PUBLIC

        /// <summary>
        /// Must be called before RefreshCellView or a click, because both dereference mData.
        /// </summary>
        public void UpdateData(MemberRoleCellData _data)
        {
            mData = _data;
            RefreshCellView();
        }

        public override void RefreshCellView()
        {
            // Reloads the head icon on every refresh, which also reapplies the availability tint
            // through Event_IconLoaded. A default head path is passed as the second argument.
            mIconLoader.Load(mData.IconPath, "pic/role/b/default_000");
            m_Title.text = Localization.Get(string.Format("角色名稱/{0}", mData.Role));
            m_SelectionMark.SetActive(mData.IsSelecting);
            m_Locker.SetActive(mData.IsAvailable == false);
        }

        #endregion

        #region PRIVATE

        /// <summary>
        /// Ignores clicks on the row that is already selected and on every role except "ace", so
        /// only that role can raise the event.
        /// </summary>
        private void OnButtonClick()
        {
            if (mData.IsSelecting)
                return;

            if (mData.Role != "ace")
                return;

            if (Event_OnSelect != null)
                Event_OnSelect(mData);
        }

        #endregion

        #region EVENT

        private void Event_IconLoaded()
        {
            m_HeadIcon.color = mData.IsAvailable ? Color.white : DISABLE_COLOR;
        }

        #endregion
    }
}
