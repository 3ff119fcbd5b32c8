/*
 * Shows one rank-up material in a scrolling list: its icon, an owned/required count coloured by
 * whether enough is owned, and a click that opens the item detail dialog. UpdateData stores the
 * entry and redraws it. The icon is loaded once per entry by a coroutine, and later redraws reuse
 * the stored texture.
 */
using EnhancedUI.EnhancedScroller;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Members
{
    [AddComponentMenu("GunsRush/UI/Lobby/Members/MembersWeaponRankUpMaterialCell")]
    public class MembersWeaponRankUpMaterialCell : EnhancedScrollerCellView
    {
        [SerializeField] private RawImage m_IconImage = null;
        [SerializeField] private Text m_NumText = null;

        [SerializeField] private Button m_CellButton = null;

        private MembersWeaponUpgradePanel.RankUpCellData mData;


        #region -- Life Cycle --
        private void Awake()
        {
            m_CellButton.onClick.AddListener(CellButton_OnClick);
        }

        private void OnDestroy()
        {
            m_CellButton.onClick.RemoveListener(CellButton_OnClick);
        }
        #endregion

        public void UpdateData(MembersWeaponUpgradePanel.RankUpCellData data)
        {
            mData = data;

            RefreshCellView();
        }

        #region -- Private Method --
        private void CellButton_OnClick()
        {
            // Clicks on items whose 道具類別 equals 11 open no dialog.
            if (mData.item.道具類別 == 11)
            {
                return;
            }

            LobbyModal.Instance.ItemDetailDialog.Show(mData.item.Id);
        }

        public override void RefreshCellView()
        {
            // Example: count 3 with required 5 gives a gray icon and a red "3/5"; count 5 gives a
            // white icon and a green "5/5".
            if (mData.count < mData.required)
            {
                m_IconImage.color = Color.gray;
                m_NumText.color = Color.red;
            }
            else
            {
                m_IconImage.color = Color.white;
                m_NumText.color = Color.green;
            }

            m_NumText.text = string.Format("{0}/{1}", mData.count, mData.required);

            if (mData.downloaded)
            {
                m_IconImage.texture = mData.icon;
            }
            else
            {
                // The flag is set before loading starts, so a redraw during the load takes the
                // first branch instead of starting a second load.
                mData.downloaded = true;
                // The coroutine runs on ClientData.Instance rather than on this cell, so it keeps
                // running if the cell is deactivated.
                ClientData.Instance.StartCoroutine(LoadIcon(mData));
            }
        }

        private IEnumerator LoadIcon(MembersWeaponUpgradePanel.RankUpCellData data)
        {
            var iconPath = string.Format("pic/item/{0}", data.item.ICON圖號);
            var unit = AssetManUtility.LoadIconFromBundle(iconPath);
            yield return unit.Wait();

            data.icon = unit.Texture;

            // The scroller reuses cell views, so this cell may show another item by the time the
            // load ends; the texture is applied only when the ids still match.
            if (data.item.Id == mData.item.Id)
            {
                m_IconImage.texture = data.icon;
            }
        }
        #endregion
    }
}
