/*
 * Drives the lobby members page. Show rebuilds one MemberCellData per non-trial character, sorts
 * them, restores or picks a selection, reloads the EnhancedScroller, and fills the detail area for
 * the selected row: background art, skills, statistics, action buttons and trial tip. The panel is
 * the scroller's delegate, so it supplies the cell count, a fixed cell size and the cells, and it
 * subscribes to each created cell's CellClicked. A cell click moves the selected flag between
 * shared data objects, updates the detail area and repaints the visible cells. The three buttons
 * open the skin, weapon or skill page for the selected role.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EnhancedUI.EnhancedScroller;
using UnityEngine.UI;
using UnityEngine;
using Localization = Ixvirex.Localization;


namespace Ixvirex.UI.Lobby.Members
{
    [AddComponentMenu("GunsRush/UI/Lobby/Members/MembersPanel")]
    public class MembersPanel : PanelEx, IEnhancedScrollerDelegate
    {
        [SerializeField]
        private CanvasGroup m_CanvasGroup;
        [SerializeField]
        private RawImage m_RoleImage;
        [SerializeField]
        private EnhancedScroller m_EnhancedScroller;
        [SerializeField]
        private EnhancedScrollerCellView m_MemberCellPrefab;
        [SerializeField]
        private MemberButton m_SkillUpgradeButton;
        [SerializeField]
        private MemberButton m_WeaponUpgradeButton;
        [SerializeField]
        private MemberButton m_SkinChangeButton;
        [SerializeField]
        private RoleSkill m_RoleSkill;
        [SerializeField]
        private MemberRoleParam m_RoleParameter;
        [SerializeField]
        private GameObject m_ExtraInfoRoot;
        [SerializeField]
        private Text m_ExtraInfoText;
        [SerializeField]
        private TrialObject m_TrialObject;

        /// <summary>
        /// RebuildData rebuilds this list from scratch on each Show, so a selection survives only
        /// by character Id, never by reference.
        /// </summary>
        private readonly List<MemberCellData> mData = new List<MemberCellData>();
        /// <summary>
        /// The current row; its selected flag is the one set to true in mData.
        /// </summary>
        private MemberCellData mSelectedData;
        private LobbyPageTweener mShowTweener;
        private IIconLoader mRoleBGLoader;

        #region Unity Lifecyle

        protected override void Awake()
        {
            m_SkinChangeButton.Button.onClick.AddListener(SkinChangeButton_OnClick);
            m_WeaponUpgradeButton.Button.onClick.AddListener(WeaponUpgradeButton_OnClick);
            m_SkillUpgradeButton.Button.onClick.AddListener(SkillUpgradeButton_OnClick);

            m_ExtraInfoText.text = Localization.Get("成員/更新提示", "請更新至最新版本進行角色解鎖");

            m_SkinChangeButton.ButtonText.text = Localization.Get("標題/更換外觀");
            m_WeaponUpgradeButton.ButtonText.text = Localization.Get("標題/調整武器");
            m_SkillUpgradeButton.ButtonText.text = Localization.Get("標題/技術提升");

            // From here on the scroller reads its count, sizes and cells from this panel.
            m_EnhancedScroller.Delegate = this;

            // Loads the large background art of the selected role.
            mRoleBGLoader = new FastestIconLoader(m_RoleImage, this, IconLoadPreAction.ToBlack);

            mShowTweener = LobbyPageTweener.CreateClassPanelTweener(m_Canvas, m_CanvasGroup, 0.4f);
            mShowTweener.Init();
        }

        protected override void Start()
        {
            base.Start();

            // Scrolling stays off while the page is hidden; Show and Hide toggle it.
            m_EnhancedScroller.ScrollRect.enabled = false;
            m_RoleParameter.Localize();

            ClientData.Instance.LobbyNotice.UpdateMemberNotice();
        }

        protected override void OnDestroy()
        {
            m_SkinChangeButton.Button.onClick.RemoveListener(SkinChangeButton_OnClick);
            m_WeaponUpgradeButton.Button.onClick.RemoveListener(WeaponUpgradeButton_OnClick);
            m_SkillUpgradeButton.Button.onClick.RemoveListener(SkillUpgradeButton_OnClick);
        }

        public override void Show(params object[] args)
        {
            try
            {
                m_EnhancedScroller.ScrollRect.enabled = true;
                mShowTweener.Show();

                //Prepare data
                bool keepSelected = false;
                // args[0], when given, must be a bool; true keeps the previous selection across
                // the rebuild.
                if (args.Length > 0)
                    keepSelected = (bool)args[0];

                RebuildData(keepSelected);
                BeginnerGuideMain.Show(LobbyPage.Members);
            }
            catch (Exception ex)
            {
                // A failure is logged and the remaining steps of Show are skipped.
                DebugHelper.LogException(ex);
            }
        }

        public override void Hide()
        {
            m_EnhancedScroller.ScrollRect.enabled = false;
            mShowTweener.Hide();

            m_RoleSkill.Hide();
        }
        #endregion //Unity Lifecyle Region

        #region UI Callback
        private void SkinChangeButton_OnClick()
        {
            // All three buttons do nothing without a selection that has a role; otherwise they
            // pass that role as the only page argument.
            if(mSelectedData!=null && mSelectedData.role!=null)
            Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.MembersSkinSelect,
                new object[]{
                    mSelectedData.role
                });
        }

        private void WeaponUpgradeButton_OnClick()
        {
            if (mSelectedData != null && mSelectedData.role != null)
            Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.MembersWeaponSelect,
                new object[]{
                    mSelectedData.role
                });
        }

        private void SkillUpgradeButton_OnClick()
        {
            if (mSelectedData!=null && mSelectedData.role != null)
            Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.MembersSkillUpgrade,
                new object[]{
                    mSelectedData.role
                });
        }

        private void CellButton_OnClick(MemberCellData data)
        {
            // Re-clicking the selected row does nothing.
            if (data == mSelectedData)
                return;

            // The flags move before UpdateDetail and the repaint, because the cells read selected
            // when RefreshActiveCellViews redraws them.
            if (data != null) data.selected = true;
            if (mSelectedData != null) mSelectedData.selected = false;
            mSelectedData = data;

            UpdateDetail();

            m_EnhancedScroller.RefreshActiveCellViews();
        }
        #endregion //UI Callback Region

        #region Data
        private void UpdateDetail()
        {
            // Expects mSelectedData to be set.
            LoadRoleBGImage(mSelectedData);

            // Characters whose 是否開放 is not 1 hide the skill list, the statistics and the weapon
            // and skin buttons.
            if (mSelectedData.character.是否開放 == 1)
            {
                m_RoleSkill.Show(mSelectedData.character.Id);
                m_RoleParameter.Show(mSelectedData.role);

                RoleData selectedRole = mSelectedData.role;

                // Mock roles, and roles missing from ClientData.Instance.Roles, get the 更換外觀2
                // label on the skin button instead.
                bool roleInClientData = !selectedRole.IsMock && ClientData.Instance.Roles.ContainsKey(selectedRole.Name);
                if (roleInClientData)
                {
                    m_SkinChangeButton.ButtonText.text = Localization.Get("標題/更換外觀", "更換外觀");
                }
                else
                {
                    m_SkinChangeButton.ButtonText.text = Localization.Get("標題/更換外觀2", "取得英雄");
                }

                // When IsVersionValid fails, the weapon and skin buttons are hidden and the update
                // hint set in Awake is shown instead.
                if (mSelectedData.character.IsVersionValid())
                {
                    m_WeaponUpgradeButton.ButtonRoot.SetActive(true);
                    m_SkinChangeButton.ButtonRoot.SetActive(true);

                    m_SkinChangeButton.NotifyIcon.enabled = mSelectedData.IsSkinUpdated;
                    m_WeaponUpgradeButton.NotifyIcon.enabled = mSelectedData.IsWeaponUpdated;
                    m_ExtraInfoRoot.SetActive(false);
                }
                else
                {
                    m_WeaponUpgradeButton.ButtonRoot.SetActive(false);
                    m_SkinChangeButton.ButtonRoot.SetActive(false);
                    m_ExtraInfoRoot.SetActive(true);
                }
            }
            else
            {
                m_RoleSkill.Hide();

                m_WeaponUpgradeButton.ButtonRoot.SetActive(false);
                m_SkinChangeButton.ButtonRoot.SetActive(false);

                m_RoleParameter.Hide();
            }

            SetTrialTip();
        }

        private void RebuildData(bool keepsSelected)
        {
            mData.Clear();

            var characterDatas = Data.Character.rawData;

            var roles = ClientData.Instance.Roles;
            var trialRoles = ClientData.Instance.TrialRoles;

            foreach (var it in characterDatas)
            {
                if (it.Value.IsTrialRole())
                    continue;


                var col = new MemberCellData();
                col.character = it.Value;

                col.RoleName = col.character.名稱;

                col.IsSkinUpdated = ClientData.Instance.LobbyNotice.IsSkinNotifyOn(col.RoleName);
                col.IsWeaponUpdated = ClientData.Instance.LobbyNotice.IsWeaponNotifyOn(col.character.武器);

                // IsLock is fixed from the owned-role lookup before the fallbacks, so rows that
                // end up with a trial or mock role still show as locked.
                roles.TryGetValue(col.RoleName, out col.role);
                col.IsLock = col.character.是否開放 != 1 || col.role == null;

                if (col.role == null)
                {
                    // Fallback order: first a trial role under the key "free_" plus the name, then
                    // a mock role built from the character.
                    trialRoles.TryGetValue("free_" + col.RoleName, out col.role);

                    if (col.role == null) col.role = RoleData.GenerateMockRole(col.character);
                }
                if (col.role != null)
                {
                    // The row takes the role's Name, which the cell uses for its icon path and
                    // localisation key.
                    col.RoleName = col.role.Name;
                    mData.Add(col);
                }
            }

            // Order matters. Selection must be set before ReloadScroller looks for the selected
            // index, and UpdateDetail reads mSelectedData.
            SetCellSeleted(keepsSelected);
            ReloadScroller();
            UpdateDetail();
        }

        private void SetCellSeleted(bool keepselected)
        {
            // An empty list skips sorting and leaves mSelectedData as it was.
            if (mData.Count <= 0)
                return;

            mData.Sort(MemberCellData.Sort);

            // If the old selection had Id "7" and a rebuilt row still has Id "7", that new object
            // is selected; otherwise the first row after sorting is.
            string oldId = mSelectedData == null ? string.Empty : mSelectedData.character.Id;
            mSelectedData = null;

            if (keepselected)
            {
                for (int i = 0; i < mData.Count; ++i)
                {
                    if (string.Equals(oldId, mData[i].character.Id))
                    {
                        mSelectedData = mData[i];
                        mSelectedData.selected = true;
                        break;
                    }
                }
            }
            if (mSelectedData == null)
            {
                mSelectedData = mData[0];
                mSelectedData.selected = true;
            }
        }

        #endregion


        private void ReloadScroller()
        {
            int dataIndex = 0;
            // Index of the selected row, or 0 when no row is flagged.
            for (int i = 0; i < mData.Count; ++i)
            {
                if (mData[i].selected)
                {
                    dataIndex = i;
                    break;
                }
            }

            m_EnhancedScroller.ReloadData();
            // Every cell is 288 tall, so 5 rows give 1440. The jump happens only when that exceeds
            // the viewport, since a shorter list has nothing to scroll.
            float futureContentSize = GetCellViewSize(m_EnhancedScroller, 0) * mData.Count;

            if (futureContentSize > m_EnhancedScroller.ScrollRectSize)
            {
                m_EnhancedScroller.JumpToDataIndex(dataIndex, 0f,
                    m_EnhancedScroller.snapCellCenterOffset,
                    m_EnhancedScroller.snapUseCellSpacing,
                    m_EnhancedScroller.snapTweenType,
                    m_EnhancedScroller.snapTweenTime);
            }
        }

        private void LoadRoleBGImage(MemberCellData data)
        {
            RoleData role;
            // The skin comes from the owned role when there is one, otherwise "001"; the big
            // default art is the fallback.
            ClientData.Instance.Roles.TryGetValue(data.role.Name, out role);

            string path = AssetManUtility.GetRoleHeadIconBigPath(data.role.Name, role == null ? "001" : role.Skin);
            string invalidpath = AssetManUtility.GetRoleHeadIconBigPath("default", "000");

            // The selection's 是否開放 decides here; UpdateDetail passes the selection as data, so
            // both refer to the same row.
            if (mSelectedData.character.是否開放 == 1)
            {
                mRoleBGLoader.Load(path, invalidpath);
            }
            else
            {
                mRoleBGLoader.Load(invalidpath, invalidpath);
            }
        }

        #region TrialObject EndTime

        private TrialEvent mTrialEvent = new TrialEvent();

        private void SetTrialTip()
        {
            // The free-trial tip, with its end date formatted into the localised template, is
            // shown only for roles with trial data.
            if (mSelectedData.role != null && mSelectedData.role.HasTrialData)
            {
                m_TrialObject.TrialTip.SetActive(true);
                m_TrialObject.TrialText.text = Localization.Get("介面文字/免費試玩");
                m_TrialObject.EndDate.text = string.Format(Localization.Get("介面文字/到期"), mTrialEvent.EndTime(mSelectedData));
            }
            else
            {
                m_TrialObject.TrialTip.SetActive(false);
            }
        }

        #endregion

        #region IEnhancedScrollerDelegate
        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return mData.Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // A fixed height for every row; ReloadScroller relies on it to estimate the content
            // size.
            return 288;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            // Recycled views get fresh data each time through UpdateData, with this panel as the
            // loader's MonoBehaviour.
            MemberCell cellView = scroller.GetCellView(m_MemberCellPrefab) as MemberCell;
            cellView.UpdateData(mData[dataIndex], this);

            return cellView;
        }

        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            MemberCell cellView = GameObject.Instantiate(m_MemberCellPrefab).GetComponent<MemberCell>();

            // Subscribed once per instantiated view, so recycled views keep a single subscription.
            cellView.CellClicked += CellButton_OnClick;
            return cellView;
        }
        #endregion //IEnhancedScrollerDelegate Region
    }

    /// <summary>
    /// A lobby button with an extra notify badge that UpdateDetail toggles.
    /// </summary>
    [Serializable]
    public class MemberButton : LobbyButton
    {
        public Image NotifyIcon;
    }

    /// <summary>
    /// Serialized references for the trial tip that SetTrialTip fills.
    /// </summary>
    [Serializable]
    public class TrialObject
    {
        public GameObject TrialTip;
        public Text TrialText;
        public Text EndDate;
    }

}
