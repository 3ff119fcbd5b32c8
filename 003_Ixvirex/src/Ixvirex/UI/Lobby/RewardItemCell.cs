/*
 * Forms one scroller row with several reward slots. Each CellView slot shows one reward's icon,
 * name, count and rank graphics. UpdateData hands array element i to slot i. CellView.UpdateData
 * chooses how to draw by Id: fixed currency art for "diamond" and for "gold" or "gamoney", and a
 * lookup in the item table for anything else. InitIconLoader should run first, because it sets
 * RootRectTrans and the icon loader; without it, icons are skipped.
 */
namespace Ixvirex.UI.Lobby
{
    using EnhancedUI.EnhancedScroller;

    using System;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// 滾動界面物件
    /// </summary>
    public class RewardItemCell : EnhancedScrollerCellView
    {
        [SerializeField]
        private CellView[] m_CellView;

        /// <summary>
        /// Holds the caller's array itself, so later writes to that array by the caller show
        /// through CellDataList.
        /// </summary>
        private IRewardItem[] mData;
        
        public CellView[] CellViewList { get { return this.m_CellView; } }

        public IRewardItem[] CellDataList { get { return this.mData; } }

        /// <summary>
        /// 掛載Icon載入器
        /// </summary>
        public void InitIconLoader(MonoBehaviour _mono)
        {
            for (int i = 0; i < this.m_CellView.Length; i++)
            {
                this.m_CellView[i].InitIconLoader(_mono);
            }
        }

        public void UpdateData(IRewardItem[] _data)
        {
            this.mData = _data;

            for (int i = 0; i < this.m_CellView.Length; i++)
            {
                // Slots past the end of the array are skipped and keep their previous content and
                // visibility. Null entries inside the array hide their slot instead.
                if (i >= this.mData.Length)
                {
                    continue;
                }
                
                this.m_CellView[i].UpdateData(this.mData[i]);
            }
        }

        [Serializable]
        public class CellView
        {
            /// <summary>
            /// Stays null until InitIconLoader runs. RewardItemsModal reads it to position the
            /// currency tween.
            /// </summary>
            public RectTransform RootRectTrans { get; private set; }

            [SerializeField]
            private GameObject m_CellRoot;
            [SerializeField]
            private RawImage m_ItemImg;
            [SerializeField]
            private Image m_RankImg;
            [SerializeField]
            private Image m_BackgroundImg;
            [SerializeField]
            private Text m_ItemName;
            [SerializeField]
            private Text m_ItemNum;

            private IconLoader mIconLoader;

            public void InitIconLoader(MonoBehaviour _mono)
            {
                // The null check makes repeated calls do nothing, so the row can be initialised
                // each time the scroller reuses it.
                if (this.mIconLoader == null)
                {
                    this.RootRectTrans = this.m_CellRoot.GetComponent<RectTransform>();
                    this.mIconLoader = new IconLoader(this.m_ItemImg, _mono, IconLoadPreAction.Default);
                }
            }

            public void UpdateData(IRewardItem _data)
            {
                // A null reward hides the whole slot. Rows with fewer than five rewards rely on
                // this to hide their trailing slots.
                if (_data == null)
                {
                    this.SetVisible(false);
                    return;
                }

                this.SetVisible(true);

                var asset = string.Empty;
                var name = string.Empty;
                // Starts at 1 and only affects the "x" count text.
                var count = 1;

                switch (_data.Id)
                {
                    // Currency rewards use a fixed icon, no background or rank badge, and "x" plus
                    // the count, so a Count of 500 shows "x500".
                    case "diamond":
                    {
                        asset = string.Format("pic/item/item_001");
                        name = Localization.Get("任務獎勵/04");
                        count = _data.Count;

                        this.m_BackgroundImg.enabled = false;
                        this.m_RankImg.enabled = false;
                        this.m_ItemNum.text = "x" + count;
                        break;
                    }
                    case "gold":
                    case "gamoney":
                    {
                        asset = string.Format("pic/item/item_002");
                        name = Localization.Get("任務獎勵/03");
                        count = _data.Count;

                        this.m_BackgroundImg.enabled = false;
                        this.m_RankImg.enabled = false;
                        this.m_ItemNum.text = "x" + count;
                        break;
                    }
                    default:
                    {
                        Data_Item itemV = null;
                        if (Data.Item.TryGet(_data.Id, out itemV))
                        {
                            asset = string.Format("pic/item/{0}", itemV.ICON圖號);
                            name = Localization.Utility.GetItemName(itemV);
                            count = _data.Count;

                            // Category 11 counts as a weapon and takes its rank from 品級. Other
                            // items take it from 品階類別. The rank chosen here picks the background
                            // sprite.
                            bool isWeapon = (itemV.道具類別 == 11);
                            int rank = (isWeapon) ? itemV.品級 : itemV.品階類別;
                            this.m_BackgroundImg.enabled = true;
                            this.m_BackgroundImg.sprite = Ixvirex.Lobby.GetBGRankSprite(rank);

                            // Weapons show a rank badge and no count text.
                            if (isWeapon)
                            {
                                this.m_RankImg.enabled = true;
                                this.m_RankImg.sprite = Ixvirex.Lobby.GetWeaponRankSprite(rank);
                                this.m_ItemNum.text = string.Empty;
                            }
                            else
                            {
                                // Non-weapons show a badge only when 品級 is above 0, and always
                                // show their count.
                                if (itemV.品級 > 0)
                                {
                                    this.m_RankImg.enabled = true;
                                    this.m_RankImg.sprite = Ixvirex.Lobby.GetWeaponRankSprite(itemV.品級);
                                }
                                else
                                {
                                    this.m_RankImg.enabled = false;
                                }

                                this.m_ItemNum.text = "x" + count;
                            }
                        }
                        else
                        {
                            // If the item is not found, the error is logged and asset and name
                            // stay empty. The background, badge and count text keep whatever the
                            // slot showed before.
                            DebugHelper.LogErrorFormat("找不到獎勵道具 {0}", _data.Id);
                        }

                        break;
                    }
                }

                this.m_ItemName.text = name;
                // Slots whose InitIconLoader never ran still get their name, but no icon is
                // loaded.
                if (this.mIconLoader != null)
                {
                    this.mIconLoader.Load(asset, string.Empty);
                }
            }

            private void SetVisible(bool _visible)
            {
                this.m_CellRoot.SetActive(_visible);
            }
        }
    }
}
