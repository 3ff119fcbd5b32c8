/*
 * Drives the tutorial's battle-member page. On enable it subscribes to team socket events, lets
 * the wait panel's buttons and the cells through the teaching input module, fills the texts,
 * builds the role list from the character table, and creates a team if none exists. While building
 * the list it preselects "ace" through Event_OnSelectRole. That handler moves the selection flag,
 * gates the battle button and arrow tip, redraws every cell, changes the role when it is
 * available, and restarts the skill-icon coroutine. The class is also the scroller's delegate.
 * mIsClickedBattle links Battle to the team replies: a TeamCreate reply repeats Battle, and a
 * ReadyStart or failed TeamStart clears the flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using EnhancedUI.EnhancedScroller;

namespace Ixvirex.Tutorials.Lobby
{
    public class Members : MonoBehaviour, IEnhancedScrollerDelegate
    {
        /// <summary>
        /// Every row has this same height, as returned by GetCellViewSize.
        /// </summary>
        private const float CELL_HEIGHT = 288f;
        /// <summary>
        /// Takes the role and then the 1-based skill index. For example, role "ace" with index 2
        /// gives "btn_ace_s002".
        /// </summary>
        private const string SKILL_ICON_FILES = "btn_{0}_s00{1}";

        [SerializeField] private GameObject m_ArrowTip;
        [SerializeField] private MatchWaitPanel m_WaitPanel;
        [SerializeField] private RawImage m_Background;
        [SerializeField] private EnhancedScroller m_EnhancedScroller;
        [SerializeField] private EnhancedScrollerCellView m_CellSample;
        [SerializeField] private Button m_BattleButton;
        [SerializeField] private GameObject m_SkillDetailRoot;
        [SerializeField] private RawImageEx m_SkillIcon;
        [SerializeField] private Text m_SkillTitle;
        [SerializeField] private Text m_SkillDescription;
        [SerializeField] private Text m_PageTitle;
        [SerializeField] private Text m_SkinTitle;
        [SerializeField] private RawImageEx[] m_SkillButtonIcons = new RawImageEx[0];
        [SerializeField] private Text[] m_WeaponTitles = new Text[0];
        [SerializeField] private Text m_BattleTitle;

        /// <summary>
        /// Looked up lazily from EventSystem.current. The cast uses 'as', so a module that does not
        /// implement ITeachInputModule leaves this null, and the getter tries again on the next
        /// access.
        /// </summary>
        private ITeachInputModule mCurrentInputModule;
        private FastestIconLoader mBgLoader;

        /// <summary>
        /// Indexed by the scroller's data index, and rebuilt from scratch on every enable.
        /// </summary>
        private List<MemberRoleCellData> mDatas = new List<MemberRoleCellData>();
        /// <summary>
        /// Holds every cell ever instantiated, so all of them can be redrawn on selection and
        /// subscribed again on enable.
        /// </summary>
        private List<MemberRoleCell> mCells = new List<MemberRoleCell>();

        /// <summary>
        /// Only one row is marked IsSelecting at a time, because Event_OnSelectRole clears the
        /// previous row before marking the new one.
        /// </summary>
        private MemberRoleCellData mCurrentRoleData;

        /// <summary>
        /// Has three slots, filled by LoadIcon at the skill index minus 1 and read back by
        /// OnPressSkillButton.
        /// </summary>
        private Texture[] mCachedIcons = new Texture[3];

        private Coroutine mLoadIconRoutine;

        /// <summary>
        /// Set by Battle, and cleared by Event_ReadyToStart or a failed Event_TeamStart.
        /// </summary>
        private bool mIsClickedBattle;

        #region PROPERTY

        private ITeachInputModule CurrentInputModule
        {
            get
            {
                if (mCurrentInputModule == null)
                    mCurrentInputModule = EventSystem.current.currentInputModule as ITeachInputModule;
                return mCurrentInputModule;
            }
        }

        #endregion

        #region MONOBEHAVIOUR

        private void Awake()
        {
            mBgLoader = new FastestIconLoader(m_Background, this, IconLoadPreAction.ToBlack);
            m_EnhancedScroller.Delegate = this;
        }

        /// <summary>
        /// On the first enable mCells is empty, so the loop does nothing and InstantiateCellView
        /// handles subscription. On later enables, it subscribes the existing cells again after
        /// OnDisable removed them.
        /// </summary>
        private void OnEnable()
        {            
            ClientData.Instance.Socket_ReadyStart += Event_ReadyToStart;
            ClientData.Instance.Socket_TeamCreate += Event_TeamCreate;
            ClientData.Instance.Socket_TeamStart += Event_TeamStart;

            m_BattleButton.onClick.AddListener(Battle);

            for (int i = 0; i < mCells.Count; i++)
            {
                MemberRoleCell cell = mCells[i];
                cell.Event_OnSelect += Event_OnSelectRole;
                CurrentInputModule.AddAllowList(cell.gameObject);
            }

            mIsClickedBattle = false;

            // SetData must run before RebuildData, and RebuildData selects "ace", which starts the
            // icon coroutine.
            SetData();
            RebuildData();

            // 進來就開房間
            if (TeamInfo.Instance.IsTeamCreated == false)
                CreateGameHelper.TeamCreate();
        }

        private void OnDisable()
        {
            ClientData.Instance.Socket_ReadyStart -= Event_ReadyToStart;
            ClientData.Instance.Socket_TeamCreate -= Event_TeamCreate;
            ClientData.Instance.Socket_TeamStart -= Event_TeamStart;

            m_BattleButton.onClick.RemoveListener(Battle);

            for (int i = 0; i < mCells.Count; i++)
                mCells[i].Event_OnSelect -= Event_OnSelectRole;
        }

        #endregion

        #region PUBLIC

        /// <summary>
        /// Marks the click before calling CreateGameHelper.Battle, so a later Event_TeamCreate
        /// knows to call Battle again.
        /// </summary>
        public void Battle()
        {
            mIsClickedBattle = true;
            CreateGameHelper.Battle();
        }

        /// <summary>
        /// _index is 1-based: index 1 shows mCachedIcons[0]. The texture is null if LoadIcon has
        /// not reached that slot yet.
        /// </summary>
        public void OnPressSkillButton(int _index)
        {
            string skillID = GetSkillID(mCurrentRoleData.Role,_index);
            Texture tex = mCachedIcons[_index-1];

            m_SkillIcon.texture = tex;
            m_SkillTitle.text = Localization.Get(string.Format("技能名稱/{0}", skillID));
            m_SkillDescription.text = Localization.Get(string.Format("tip/{0}", skillID));
            m_SkillDetailRoot.SetActive(true);
        }

        /// <summary>
        /// Hides the skill detail whatever the index.
        /// </summary>
        public void OnReleaseSkillButton(int _index)
        {
            m_SkillDetailRoot.SetActive(false);
        }

        #endregion

        #region DATA

        /// <summary>
        /// Includes inactive buttons, so wait panel buttons are allowed through the input module
        /// before the panel is first shown.
        /// </summary>
        private void SetData()
        {
            Button[] panelButtons = m_WaitPanel.GetComponentsInChildren<Button>(true);
            for (int i = 0; i < panelButtons.Length; i++)
                CurrentInputModule.AddAllowList(panelButtons[i].gameObject);
            
            m_PageTitle.text = Localization.Get("標題/戰鬥成員");
            m_SkinTitle.text = Localization.Get("lobby/共用武器/介面訊息04");
            for (int i = 0; i < m_WeaponTitles.Length; i++)
                m_WeaponTitles[i].text = Localization.Get("調整武器/介面訊息2");
                
            m_BattleTitle.text = Localization.Get("lobby/刺客/介面訊息03");
        }

        /// <summary>
        /// Keeps roles that are not trial roles and whose 是否開放 value is 1. It orders them with
        /// version-invalid roles first (false sorts before true), then by 排序. Each kept role
        /// becomes a row with a small head icon path.
        /// </summary>
        private void RebuildData()
        {
            mDatas.Clear();

            var dict = Data.Character.rawData
                .Where(c => c.Value.IsTrialRole() == false && c.Value.是否開放 == 1)
                .OrderBy(c => c.Value.IsVersionValid())
                .ThenBy(c => c.Value.排序)
                .ToDictionary(c => c.Key, c => c.Value);
            Dictionary<string, RoleData> mine = ClientData.Instance.Roles;
            foreach (KeyValuePair<string, Data_Character> role in dict)
            {
                Data_Character table = role.Value;
                MemberRoleCellData data = new MemberRoleCellData
                {
                    Role = table.名稱,
                    Table = table,
                    IconPath = AssetManUtility.GetRoleHeadIconSmallPath(table.名稱, "001"),
                    IsSelecting = false,
                };
                
                // An owned role is available only when its version is valid. A role the player
                // does not own gets a mock RoleData and is always locked.
                if (mine.TryGetValue(table.名稱, out data.Data))
                {
                    data.IsAvailable = table.IsVersionValid();                    
                }
                else
                {
                    data.IsAvailable = false;
                    data.Data = RoleData.GenerateMockRole(table);
                }                    

                mDatas.Add(data);

                // 戟槍莉莉亞示範
                if (data.Role == "ace")
                {
                    // The selection happens before ReloadData, which then redraws the cells from
                    // the updated mDatas.
                    data.IsSelecting = true;
                    Event_OnSelectRole(data);
                }
            }

            m_EnhancedScroller.ReloadData();
        }

        #endregion

        #region ICON

        /// <summary>
        /// Loads the background for the current role, then each skill button's icon, one at a time,
        /// waiting on each load. The icon name comes from the skill table's ICON圖號 when the skill
        /// id is found, and from SKILL_ICON_FILES otherwise. Event_OnSelectRole stops the previous
        /// run first, so one role's icons cannot overwrite another's.
        /// </summary>
        private IEnumerator LoadIcon()
        {                        
            mBgLoader.Load(string.Format("pic/role/b/{0}_001",mCurrentRoleData.Role)
                ,AssetManUtility.GetRoleHeadIconBigPath("default", "000"));

            for (int index = 0; index < m_SkillButtonIcons.Length; index++)
            {                
                string skillID = GetSkillID(mCurrentRoleData.Role, index+1);
                Data_CharacterSkill skillTable = null;
                string iconName = Data.CharacterSkill.TryGet(skillID, out skillTable)
                    ? skillTable.ICON圖號 : string.Format(SKILL_ICON_FILES, mCurrentRoleData.Role, index + 1);
                string path = string.Format("pic/character_skill/{0}", iconName);
                LoadBundleIconUnit loadUnit = AssetManUtility.LoadIconFromBundle(path);
                yield return loadUnit.Wait();

                mCachedIcons[index] = loadUnit.Texture;
                m_SkillButtonIcons[index].texture = loadUnit.Texture;
            }
        }

        /// <summary>
        /// Reads mCurrentRoleData.Table, not _role. Index 2 or 3 selects the matching skill, and
        /// any other value, including 0, falls to skill 1.
        /// </summary>
        private string GetSkillID(string _role,int _index)
        {
            switch (_index)
            {
                case 1:
                default:
                    return mCurrentRoleData.Table.技能編號1;
                case 2:
                    return mCurrentRoleData.Table.技能編號2;
                case 3:
                    return mCurrentRoleData.Table.技能編號3;
            }
        }

        #endregion

        #region ENHANCED

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return mDatas.Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            return CELL_HEIGHT;
        }

        /// <summary>
        /// The scroller reuses cell views, so UpdateData rebinds each one to the row at dataIndex
        /// every time it is requested.
        /// </summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            MemberRoleCellData data = mDatas[dataIndex];
            MemberRoleCell cell = scroller.GetCellView(m_CellSample) as MemberRoleCell;
            cell.UpdateData(data);            

            return cell;
        }

        /// <summary>
        /// Instantiates m_CellSample rather than the prefab argument. It subscribes and activates
        /// the new cell, allows it through the input module, and records it in mCells so it can be
        /// redrawn and subscribed again.
        /// </summary>
        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller,
            EnhancedScrollerCellView prefab)
        {
            MemberRoleCell cell = Instantiate(m_CellSample).GetComponent<MemberRoleCell>();
            cell.Event_OnSelect += Event_OnSelectRole;
            cell.gameObject.SetActive(true);

            CurrentInputModule.AddAllowList(cell.gameObject);

            mCells.Add(cell);

            return cell;
        }

        #endregion

        #region EVENT

        /// <summary>
        /// Clears the previous row's flag before marking the new one, so at most one row is
        /// selected. The battle button and arrow tip are active only for "ace".
        /// </summary>
        private void Event_OnSelectRole(MemberRoleCellData _data)
        {
            if (mCurrentRoleData != null)
                mCurrentRoleData.IsSelecting = false;

            mCurrentRoleData = _data;

            // 戟槍莉莉亞示範
            mCurrentRoleData.IsSelecting = true;
            m_BattleButton.interactable = _data.Role == "ace";
            m_ArrowTip.SetActive(_data.Role == "ace");

            // Redraws every instantiated cell, so both the old and the new selection marks update.
            for (int i = 0; i < mCells.Count; i++)
                mCells[i].RefreshCellView();

            // Locked roles can be shown but are not sent as the chosen role.
            if (mCurrentRoleData.IsAvailable)
                CreateGameHelper.ChangeRole(mCurrentRoleData.Role);            

            if (mLoadIconRoutine != null)
                StopCoroutine(mLoadIconRoutine);
            mLoadIconRoutine = StartCoroutine(LoadIcon());
        }

        /// <summary>
        /// If Battle was pressed, Battle is issued again once the team-create reply arrives.
        /// Otherwise the loading modal is hidden.
        /// </summary>
        private void Event_TeamCreate(STeamCreate _data)
        {
            if (mIsClickedBattle)
                CreateGameHelper.Battle();
            else
                LobbyModal.Instance.LoadingModal.Hide();
        }

        private void Event_ReadyToStart(SReadyStart _data)
        {
            mIsClickedBattle = false;
            m_WaitPanel.Show(1);
        }

        /// <summary>
        /// On failure, the flag is cleared so a later TeamCreate reply does not start a battle on
        /// its own.
        /// </summary>
        private void Event_TeamStart(STeamStart _data)
        {
            if (_data.IsSucceed)
                m_WaitPanel.Show(1);
            else
            {
                LobbyModal.Instance.LoadingModal.Hide();
                mIsClickedBattle = false;
            }            
        }

        #endregion
    }
}
