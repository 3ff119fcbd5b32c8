/*
 * Shows one level-up material with plus and minus buttons that set how many of that owned item to
 * use. MaterialCountChanged is raised after each change so a listener can react. The count is
 * capped by the owned amount and, when a requirement is set, by that requirement. The icon is
 * loaded once per entry by a coroutine running on ClientData.Instance, and later redraws reuse the
 * stored texture.
 */
using EnhancedUI.EnhancedScroller;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Members
{
    [AddComponentMenu("GunsRush/UI/Lobby/Members/MembersWeaponUpgradeMaterialCell")]
    public class MembersWeaponUpgradeMaterialCell : EnhancedScrollerCellView
    {
        [SerializeField] private RawImage m_IconImage = null;
        [SerializeField] private Text m_NumText = null;

        [SerializeField] private Button m_CellButton = null;

        [SerializeField] private Button m_IncreaseButton = null;
        [SerializeField] private Button m_DecreaseButton = null;

        public event UnityAction MaterialCountChanged;

        private MembersWeaponUpgradePanel.LevelUpCellData mData;


        #region -- Life Cycle --
        private void Awake()
        {
            m_IncreaseButton.onClick.AddListener(IncreaseButton_OnClick);
            m_DecreaseButton.onClick.AddListener(DecreaseButton_OnClick);
            m_CellButton.onClick.AddListener(CellButton_OnClick);
        }

        private void OnDestroy()
        {
            m_IncreaseButton.onClick.RemoveListener(IncreaseButton_OnClick);
            m_DecreaseButton.onClick.RemoveListener(DecreaseButton_OnClick);
            m_CellButton.onClick.RemoveListener(CellButton_OnClick);

            // Clearing the event releases every subscriber along with the destroyed cell.
            MaterialCountChanged = null;
        }
        #endregion

        public void UpdateData(MembersWeaponUpgradePanel.LevelUpCellData data)
        {
            mData = data;

            RefreshCellView();
        }

        #region -- Private Method --
        private void IncreaseButton_OnClick()
        {
            // Example: owning 5 with required 3 stops the count at 3; with required 0, only the 5
            // owned limit it.
            if (mData.count < mData.item.Count)
            {
                // A required value of 0 or less means no requirement cap applies.
                if (mData.required > 0 && mData.count >= mData.required)
                {
                    return;
                }
                mData.count++;

                RefreshCellView();

                if (MaterialCountChanged != null)
                {
                    MaterialCountChanged();
                }
            }
        }

        private void DecreaseButton_OnClick()
        {
            // The count never goes below 0.
            if (mData.count > 0)
            {
                mData.count--;

                RefreshCellView();

                if (MaterialCountChanged != null)
                {
                    MaterialCountChanged();
                }
            }
        }

        private void CellButton_OnClick()
        {
            LobbyModal.Instance.ItemDetailDialog.Show(mData.item.Id);
        }

        public override void RefreshCellView()
        {
            // With a requirement, the text shows only the chosen count and the icon stays gray
            // until the requirement is reached. Without one, the text shows chosen/owned, such as
            // "2/4".
            if (mData.required > 0)
            {
                m_NumText.text = mData.count.ToString();
                m_IconImage.color = mData.count >= mData.required ? Color.white : Color.gray;
            }
            else
            {
                m_NumText.color = Color.white;
                m_NumText.text = string.Format("{0}/{1}", mData.count, mData.item.Count);
                m_IconImage.color = Color.white;
            }

            if (mData.downloaded)
            {
                m_IconImage.texture = mData.icon;
            }
            else
            {
                // Set before the coroutine starts, so repeated redraws load the icon only once.
                mData.downloaded = true;
                // Running the coroutine on ClientData.Instance keeps the load going if this cell
                // is deactivated.
                ClientData.Instance.StartCoroutine(LoadIcon(mData));
            }
        }

        private IEnumerator LoadIcon(MembersWeaponUpgradePanel.LevelUpCellData data)
        {
            var iconPath = string.Format("pic/item/{0}", data.item.Detail.ICON圖號);
            var unit = AssetManUtility.LoadIconFromBundle(iconPath);
            yield return unit.Wait();

            data.icon = unit.Texture;

            // Cell views are reused, so the texture is applied only if this cell still holds the
            // same item.
            if (data.item.Id == mData.item.Id)
            {
                m_IconImage.texture = data.icon;
            }
        }
        #endregion
    }
}
