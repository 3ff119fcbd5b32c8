/*
 * Shows one character skin in a lobby list cell and passes the cell's data to CellClicked when it
 * is clicked. A caller first supplies a MonoBehaviour through InitIconLoader. It then passes data
 * to UpdateData, which stores it and redraws through RefreshCellView. Redrawing loads the icon
 * through that loader, so the loader must exist by then. Unowned skins show material progress and
 * a lock tint on the icon, and only they can raise the notify mark.
 */
namespace Ixvirex.UI.Lobby.Members
{
    using System;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    [AddComponentMenu("GunsRush/UI/Lobby/Members/MemberSkinCell")]
    public class MemberSkinCell : MemberCell
    {
        [SerializeField]
        private SkinInfo m_SkinInfo;
        /// <summary>
        /// Last data given to UpdateData; both RefreshCellView and the click handler read it.
        /// </summary>
        private SkinCellData mCellData;
        /// <summary>
        /// Receives mCellData when the cell's button is clicked; OnDestroy clears it.
        /// </summary>
        public UnityAction<SkinCellData> CellClicked;

        private void Awake()
        {
            this.m_Button.onClick.AddListener(new UnityAction(this.CellButton_OnClick));
            this.m_EquipedText.text = Localization.Get("調整武器/介面訊息4");
        }

        private void CellButton_OnClick()
        {
            if (this.CellClicked != null)
            {
                this.CellClicked(this.mCellData);
            }
        }

        public void InitIconLoader(MonoBehaviour _mono)
        {
            // Created only once; later calls keep the first loader and its MonoBehaviour.
            if (this.mIconLoader == null)
            {
                this.mIconLoader = new IconLoader(this.m_IconImage, _mono, IconLoadPreAction.Default);
            }
        }

        private void OnDestroy()
        {
            this.m_Button.onClick.RemoveListener(new UnityAction(this.CellButton_OnClick));
            this.CellClicked = null;
        }

        public override void RefreshCellView()
        {
            // Only the value 1 counts as equipped; the marker image and text are toggled together.
            if (this.mCellData.equiped == 1)
            {
                this.m_EquipedImage.enabled = true;
                this.m_EquipedText.enabled = true;
            }
            else
            {
                this.m_EquipedImage.enabled = false;
                this.m_EquipedText.enabled = false;
            }
            // The name key joins role name and skin id with an underscore, and the same pair picks
            // the small head icon path.
            string path = string.Format("造型名稱/{0}_{1}", this.mCellData.roleName, this.mCellData.id);
            this.m_NameText.text = Localization.Get(path, string.Empty);
            string str2 = AssetManUtility.GetRoleHeadIconSmallPath(this.mCellData.roleName, this.mCellData.id);
            this.mIconLoader.Load(str2, string.Empty);
            // Owned skins hide the material panel and reset the tint that UpdateMaterialInfo may
            // have applied when the cell showed earlier data.
            if (this.mCellData.owned)
            {
                this.m_SkinInfo.SkinRoot.SetActive(false);
                this.m_IconImage.color = Color.white;
            }
            else
            {
                this.m_SkinInfo.SkinRoot.SetActive(true);
                this.UpdateMaterialInfo();
            }
            this.SetCellSelected(this.mCellData.selected);
            bool mark = false;
            // The mark applies only to unowned skins. It is raised when the data is flagged as
            // updated or enough material is held: 5 of 5 raises it, while 3 of 5 raises it only if
            // flagged.
            if (!this.mCellData.owned)
            {
                mark = this.mCellData.IsUpdated || (this.mCellData.MaterialCount >= this.mCellData.RequireCount);
            }
            this.SetNotifyIcon(mark);
        }

        public void UpdateData(SkinCellData data)
        {
            this.mCellData = data;
            this.RefreshCellView();
        }

        /// <summary>
        /// Once MaterialCount reaches RequireCount, the held count is shown in white and the tint
        /// is cleared. Otherwise the count is red and the icon takes the lobby lock colour; for
        /// example, 3 and 5 give a red 3 over 5 with a tinted icon.
        /// </summary>
        private void UpdateMaterialInfo()
        {
            if (this.mCellData.MaterialCount >= this.mCellData.RequireCount)
            {
                this.m_SkinInfo.MaterialProgress.text = "<color=white>" + this.mCellData.MaterialCount.ToString() + "</color> / " + this.mCellData.RequireCount.ToString();
                this.m_IconImage.color = Color.white;
            }
            else
            {
                this.m_SkinInfo.MaterialProgress.text = "<color=red>" + this.mCellData.MaterialCount.ToString() + "</color> / " + this.mCellData.RequireCount.ToString();
                this.m_IconImage.color = Ixvirex.Lobby.LOCK_COLOR;
            }
        }

        /// <summary>
        /// Widgets used only for skins not yet owned; SkinRoot switches them as a whole.
        /// </summary>
        [Serializable]
        private class SkinInfo
        {
            public GameObject SkinRoot;
            public Image LockImg;
            public Text MaterialProgress;
        }
    }
}
