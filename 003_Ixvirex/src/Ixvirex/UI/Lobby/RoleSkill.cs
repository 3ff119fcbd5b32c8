/*
 * Lists a role's skills in an EnhancedScroller and shows a detail panel while a skill cell is held
 * down. Show looks up the role's five skill ids in the character table, keeps each one found in
 * the skill table, and reloads the scroller, which then asks this class for the cell count, size
 * and views. Calling Show again with the same role and a non-empty list only reactivates the
 * scroller. Cells raise pointer-down and pointer-up events that fill and open the detail panel or
 * close it.
 */
using EnhancedUI;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby
{
    public class RoleSkill : MonoBehaviour, EnhancedUI.EnhancedScroller.IEnhancedScrollerDelegate
    {
        [SerializeField]
        private EnhancedUI.EnhancedScroller.EnhancedScroller m_SkillScroller;
        [SerializeField]
        private MultiPlayRoleSkillCell m_SkillCellPrefab;
        [SerializeField]
        private SkillDetailPanel m_SkillDetailPanel;

        private readonly System.Collections.Generic.List<MultiPlayRoleSkillCell.CellData> mData = new System.Collections.Generic.List<MultiPlayRoleSkillCell.CellData>();
        private string mRoleID = string.Empty;

        private void Awake()
        {
            // Set in Awake, before Start hides the scroller and before any reload asks for data.
            m_SkillScroller.Delegate = this;
        }

        // Use this for initialization
        private void Start()
        {
            Hide();
        }

        public void Show(string _roleID)
        {
            m_SkillScroller.gameObject.SetActive(true);

            // A role whose skills all failed lookup leaves the list empty, so that role is rebuilt
            // on every Show.
            if (mRoleID.Equals(_roleID) && mData.Count > 0)
                return;

            mRoleID = _roleID;
            RebuildSkill();
        }

        public void Hide()
        {
            m_SkillScroller.gameObject.SetActive(false);
            // Hiding also closes the detail panel in case a cell was still held down.
            SkillCell_OnPointerUp();
        }

        private void RebuildSkill()
        {
            // If the role is not found, the list stays empty and the scroller shows no cells.
            mData.Clear();
            Data_Character _CharacterData;

            if (Data.Character.TryGet(mRoleID, out _CharacterData))
            {
                SearchSkill(_CharacterData.技能編號1);
                SearchSkill(_CharacterData.技能編號2);
                SearchSkill(_CharacterData.技能編號3);
                SearchSkill(_CharacterData.技能編號4);
                SearchSkill(_CharacterData.技能編號5);
            }

            m_SkillScroller.ReloadData();
        }

        /// <summary>
        /// Ids missing from the skill table are skipped, so the list holds between zero and five
        /// entries.
        /// </summary>
        private void SearchSkill(string _skillID)
        {
            Data_CharacterSkill _data;

            if (Data.CharacterSkill.TryGet(_skillID, out _data))
            {
                mData.Add(new MultiPlayRoleSkillCell.CellData()
                {
                    skill = _data,
                    icon = null,
                });
            }
        }

        private void SkillCell_OnPointerDown(MultiPlayRoleSkillCell.CellData data)
        {
            m_SkillDetailPanel.iconImage.texture = data.icon;
            // The title and description come from localization keys built from the skill id.
            m_SkillDetailPanel.titleText.text = Localization.Get(string.Format("技能名稱/{0}", data.skill.Id));
            m_SkillDetailPanel.descriptionText.text = Localization.Get(string.Format("tip/{0}", data.skill.Id));
            m_SkillDetailPanel.canvas.enabled = true;
        }

        private void SkillCell_OnPointerUp()
        {
            m_SkillDetailPanel.canvas.enabled = false;
        }

        #region UI Delegate
        public int GetNumberOfCells(EnhancedUI.EnhancedScroller.EnhancedScroller scroller)
        {
            return mData.Count;
        }

        public float GetCellViewSize(EnhancedUI.EnhancedScroller.EnhancedScroller scroller, int dataIndex)
        {
            // Every cell has a fixed size of 144 along the scroller's axis.
            return 144f;
        }

        public EnhancedUI.EnhancedScroller.EnhancedScrollerCellView GetCellView(EnhancedUI.EnhancedScroller.EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            // The icon loader is initialized each time a view is fetched, whether new or recycled,
            // before this index's data is applied.
            MultiPlayRoleSkillCell _cell = scroller.GetCellView(m_SkillCellPrefab).GetComponent<MultiPlayRoleSkillCell>();
            _cell.InitIconLoader(this);
            _cell.UpdateData(mData[dataIndex]);
            return _cell;
        }

        public EnhancedUI.EnhancedScroller.EnhancedScrollerCellView InstantiateCellView(EnhancedUI.EnhancedScroller.EnhancedScroller scroller, EnhancedUI.EnhancedScroller.EnhancedScrollerCellView prefab)
        {
            MultiPlayRoleSkillCell _cell = Instantiate(m_SkillCellPrefab).GetComponent<MultiPlayRoleSkillCell>();
            // Handlers are subscribed only when a view is created, so each view holds one
            // subscription even after it is recycled.
            _cell.CellPointerDown += SkillCell_OnPointerDown;
            _cell.CellPointerUp += SkillCell_OnPointerUp;

            return _cell;
        }
        #endregion

        [System.Serializable]
        public class SkillDetailPanel
        {
            public Canvas canvas;
            public RawImage iconImage;
            public Text titleText;
            public Text descriptionText;

        }
    }
}
