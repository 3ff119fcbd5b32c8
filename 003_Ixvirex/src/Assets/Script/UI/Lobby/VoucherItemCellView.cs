/*
 * Displays one voucher in a list: the voucher item's icon, a duration or permanent label, the
 * remaining count and a border that marks selection. Clicks are reported by raising an event that
 * carries the cell's index. InitIconLoader must run before UpdateInfo, because UpdateInfo calls
 * the icon loader without a null check. Awake attaches the button listener and OnDestroy removes
 * it.
 */
namespace Assets.Script.UI.Lobby
{
    using UnityEngine;
    using UnityEngine.UI;

    using Ixvirex;
    using Ixvirex.UI.Lobby;

    public class VoucherItemCellView : MonoBehaviour
    {
        [SerializeField]
        private Button m_Button = default;
        [SerializeField]
        private Image m_Border = default;
        [SerializeField]
        private RawImage m_Icon = default;
        [SerializeField]
        private Text m_DaysVersion = default;
        [SerializeField]
        private Text m_Amount = default;

        /// <summary>
        /// Raised on every click with the index last passed to UpdateInfo. VoucherModel subscribes
        /// to it to change the selection.
        /// </summary>
        public event System.Action<int> EVENT_CELL_SELECTED;

        /// <summary>
        /// Stays 0 until UpdateInfo stores the cell's position in the list.
        /// </summary>
        int mIndex;

        IconLoader mIconLoader;
        void Awake()
        {
            m_Button.onClick.AddListener(OnButton_Click);
        }

        void OnDestroy()
        {
            m_Button.onClick.RemoveListener(OnButton_Click);
        }
        
        public void InitIconLoader(MonoBehaviour _mono)
        {
            // Only the first call creates a loader, so later calls with a different host are
            // ignored.
            if (this.mIconLoader == null)
            {
                this.mIconLoader = new IconLoader(this.m_Icon, _mono, IconLoadPreAction.Default);
            }
        }

        public void UpdateInfo(VoucherDataBase mCellData, int _Index)
        {
            // Only VoucherWeapon data is displayed. Any other VoucherDataBase leaves the cell's
            // text, icon and index unchanged.
            VoucherWeapon _data = mCellData as VoucherWeapon;
            if (_data != null)
            {
                mIndex = _Index;
                // Every update resets the border to the unselected look, so the caller must
                // reapply the selection with SelectedBorder afterwards.
                this.InitBorder();

                Data_Item itemV = null;
                if (Data.Item.TryGet(_data.mData.ItemID, out itemV))
                {
                    mIconLoader.Load(string.Format("pic/item/{0}", itemV.ICON圖號), string.Empty);

                    // A value of -1 selects the permanent label. Any other value is divided by 24
                    // with integer division, so 72 gives 3 and 30 gives 1.
                    if (itemV.道具常數2 != -1)
                    {
                        var _days = itemV.道具常數2 / 24;
                        m_DaysVersion.text = Localization.GetMappingFormat("介面文字/兌換券天數", _days.ToString());
                    }
                    else
                    {
                        m_DaysVersion.text = Localization.GetFormat("介面文字/兌換券永久版", "永久版");
                    }

                    // Shows the voucher entry's own Count, not the weapon's data.
                    m_Amount.text = Localization.GetMappingFormat("介面文字/兌換券剩餘數量", _data.mData.Count.ToString());
                }
            }
        }

        /// <summary>
        /// 顯示選取狀態
        /// </summary>
        public void SelectedBorder(bool _value)
        {
            if( _value)
            {
                m_Border.sprite = SpriteSheet.GetSprite("pic_white_on");
                m_Border.rectTransform.sizeDelta = Ixvirex.Lobby.CELL_SELECTED_SIZE;
                m_Border.color = Color.white;
            }
            else
            {
                InitBorder();
            }
        }

        /// <summary>
        /// This is the unselected look: the "empty" sprite, the unselected size and a gray tint.
        /// Both UpdateInfo and deselection use it.
        /// </summary>
        private void InitBorder()
        {
            m_Border.sprite = SpriteSheet.GetSprite("empty");
            m_Border.rectTransform.sizeDelta = Ixvirex.Lobby.CELL_UNSELECTED_SIZE;
            m_Border.color = Color.gray;
        }

        #region - event Event -
        private void OnButton_Click()
        {
            // Nothing happens on a click if no one has subscribed.
            if (EVENT_CELL_SELECTED != null)
            {
                EVENT_CELL_SELECTED(mIndex);
            }
        }
        #endregion
    }
}
