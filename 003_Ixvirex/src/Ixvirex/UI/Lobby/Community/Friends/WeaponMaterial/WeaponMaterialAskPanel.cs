/*
 * Lists the weapon materials the player can request for one chosen character, three per scroller
 * row. Refresh rebuilds mData from the item table for that character, shows either the scroller or
 * the no-data text, and reloads the scroller. The scroller then asks this class, as its delegate,
 * for the row count and for each row through GetCellView. Show and Hide switch the canvas,
 * raycasts, alpha and scroller object together. A successful AskWeaponMaterial socket reply
 * (result 1) closes the panel.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;

namespace Ixvirex.UI.Lobby.Community.Friends.WeaponMaterial
{
    public class WeaponMaterialAskPanel : PanelEx, IEnhancedScrollerDelegate
    {
        [SerializeField]
        private CanvasGroup m_CanvasGroup;
        [SerializeField]
        private Text m_Title;
        [SerializeField]
        private Text m_Description;
        [SerializeField]
        private EnhancedScroller m_EnhancedScroller;
        [SerializeField]
        private WeaponMaterialAskCellView m_Prefab;
        [SerializeField]
        private Text m_NoDataText;

        /// <summary>
        /// Flat, sorted list that feeds both the row count and each row's contents; rows are cut
        /// from it in groups of three.
        /// </summary>
        private readonly List<Data_Item> mData = new List<Data_Item>();

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
            this.m_Title.text = Ixvirex.Localization.Get("好友求碎片/訊息2", "請求支援");
            this.m_Description.text = Ixvirex.Localization.Get("好友求碎片/訊息6", "選擇想獲得的武器碎片");

            ClientData.Instance.Socket_AskWeaponMaterial += Socket_AskWeaponMaterial;
            this.m_EnhancedScroller.Delegate = this;
            // The scroller stays inactive until Show, or a Refresh that finds materials, turns it
            // on.
            this.m_EnhancedScroller.gameObject.SetActive(false);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            ClientData.Instance.Socket_AskWeaponMaterial -= Socket_AskWeaponMaterial;
        }

        public override void Show(params object[] args)
        {
            try
            {
                m_Canvas.enabled = true;
                m_CanvasGroup.blocksRaycasts = true;
                m_CanvasGroup.alpha = 1f;
                this.m_EnhancedScroller.gameObject.SetActive(true);
            }
            catch (Exception ex)
            {
                DebugHelper.LogException(ex);
            }
        }

        public override void Hide()
        {
            this.m_Canvas.enabled = false;
            this.m_CanvasGroup.blocksRaycasts = false;
            this.m_CanvasGroup.alpha = 0f;
            this.m_EnhancedScroller.gameObject.SetActive(false);
        }

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            // Rounds up: 7 items give 7 / 3 = 2 full rows plus 1 for the remainder, so 3 rows; 6
            // items give exactly 2.
            return mData.Count / 3 + (mData.Count % 3 > 0 ? 1 : 0);
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            return 280f;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            var cellView = scroller.GetCellView(this.m_Prefab) as WeaponMaterialAskCellView;

            // Turns the row index into the index of its first item, so row 2 covers items 6, 7 and
            // 8. Slots past the end of mData are null, so with 7 items the last row is [item6,
            // null, null].
            dataIndex *= 3;

            var row = new Data_Item[3];
            for (int i = 0; i < 3; i++)
            {
                row[i] = dataIndex < mData.Count ? mData[dataIndex] : null;
                dataIndex++;
            }

            cellView.UpdateData(row, this);

            return cellView;
        }

        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            var cell = GameObject.Instantiate<WeaponMaterialAskCellView> (this.m_Prefab).GetComponent<WeaponMaterialAskCellView>();

            return cell;
        }

        private void CellButton_OnClick(Data_Item data)
        {
        }



        private void Socket_AskWeaponMaterial(int result, string msg, WeaponMaterialRequestData self, List<WeaponMaterialRequestData> others)
        {
            if (result == 1)
                this.Hide();
        }

        private void RebuildWeaponMaterialsByCharacter(Data_Character character)
        {
            mData.Clear();

            foreach (var item in Data.Item.rawData.Values)
            {
                // 道具類別 = 武器
                if (item.道具類別 != 2)
                    continue;

                // 武器類型跟篩選用的類別不同
                if (item.篩選類別 != character.武器)
                    continue;

                // 排除五星
                if (item.品級 >= 5) 
                    continue;

                // 可以兌換
                var unlockGun = default(Data_Item);
                // An item is kept only when its 道具常數1 names an existing item whose 是否開放兌換 is 1; a
                // failed lookup or a null entry skips it.
                if (!Data.Item.TryGet(item.道具常數1, out unlockGun) || unlockGun == null || unlockGun.是否開放兌換 != 1)
                    continue;
  
                this.mData.Add(item);
            }

            // Ascending by 品級, so lower grades come first; List.Sort is not stable, so items of
            // equal grade have no fixed order.
            this.mData.Sort((lhs, rhs) => lhs.品級.CompareTo(rhs.品級));
        }

        private void Function()
        {
            var geted = new List<int>();
            foreach (RoleData roleData in ClientData.Instance.Roles.Values)
            {
                geted.Add(roleData.GunData.WeaponType);
            }

            var itemsDiplay = new List<Data_Item>();

            foreach (Data_Item item in Data.Item.rawData.Values)
            {
                if (item.道具類別 != 2)
                    continue;

                bool has = ClientData.Instance.Backpack.ContainsKey(item.Id);

                var weaponType = WeaponItem.ConvertWeaponNameToType(item.篩選類別);
                if (has || geted.Contains(weaponType))
                {
                    itemsDiplay.Add(item);
                    Color rankColor = Ixvirex.Lobby.GetRankColor(item.品階類別);
                }
            }
        }

        public void Refresh(Data_Character character)
        {
            this.RebuildWeaponMaterialsByCharacter(character);

            // An empty list hides the scroller and shows m_NoDataText; ReloadData still runs, so
            // the row count drops to zero.
            var show = this.mData.Count != 0;
            this.m_EnhancedScroller.gameObject.SetActive(show);
            this.m_NoDataText.enabled = !show;

            this.m_EnhancedScroller.ReloadData();
        }
    }
}
