/*
 * Lists the mall skins that can be exchanged for material in a scroller, filtered by role through
 * a dropdown, and drives SkinDetailPanel for the selected entry. RebuildData refills mData from
 * ClientData.Instance.MallSkins, rebuilds the filter options, clears the selection and reloads the
 * scroller. Callers then pick an entry through SkinCell_Clicked, which updates the buy button and
 * the detail panel. The buy button checks the material again and either opens the item detail
 * dialog or sends a skin_exchange request. ClientData's skin-exchange event rebuilds the list and
 * keeps the earlier selection and scroll position when that skin is still listed.
 */
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Warehouse.Exchange
{
    public class SkinExchangePanel : PanelEx, IEnhancedScrollerDelegate
    {
        #region Unity Inspector
        [SerializeField] private CanvasGroup m_CanvasGroup;
        [SerializeField] private EnhancedScroller m_ItemScroller;
        [SerializeField] private ExchangeSkinCell m_ItemCellPrefab;
        [SerializeField] private Button m_BuyButton;
        [SerializeField] private Text m_BuyButtonText;
        [SerializeField] private SkinDetailPanel m_SkinDetailPanel;
        [SerializeField] private FilterDropdown m_Filter;

        #endregion Unity Inspector
        #region Unity Events

        /// <summary>
        /// Awake ends by hiding the panel, so it starts with canvas, raycasts and the detail panel
        /// off.
        /// </summary>
        protected override void Awake()
        {
            this.m_BuyButton.onClick.AddListener(this.ExchangeButton_Click);
            this.m_ItemScroller.Delegate = this;
            // The index passed by the dropdown is ignored; OnFilterChange reads the caption text
            // instead.
            this.m_Filter.onValueChanged.AddListener((a) =>
                {
                    this.OnFilterChange();
                });
            this.Hide();
        }
        protected override void Start()
        {
            base.Start();
            // Subscribed in Start and removed in OnDestroy; the handler returns early while the
            // canvas is hidden.
            ClientData.Instance.Event_OnSkinExchange += this.Event_OnSkinExchange;
        }
        protected override void OnDestroy()
        {
            this.m_BuyButton.onClick.RemoveListener(this.ExchangeButton_Click);
            this.m_Filter.onValueChanged.RemoveAllListeners();

            ClientData.Instance.Event_OnSkinExchange -= this.Event_OnSkinExchange;
        }

        #endregion Unity Events
        #region 動態新增按鈕事件

        /// <summary>
        /// Re-reads the skin record by the selected ID from Data.Skin; if the ID is missing,
        /// nothing happens. Example: 2 held against RequireCount "3" opens the item detail dialog
        /// for the material and sends nothing, while 3 or more sends the request.
        /// </summary>
        private void ExchangeButton_Click()
        {
            if (mSelectedData == null)
            {
                return;
            }

            Data_Character_Skin sytle = null;
            if (Data.Skin.TryGet(mSelectedData.ID, out sytle))
            {
                var currentExchamgePartsOwnsCount = ClientData.Instance.GetItemCountInBackpack(sytle.RequireMaterial);
                var maxCount = Tools.ToSingle(sytle.RequireCount);
                if (currentExchamgePartsOwnsCount < maxCount)
                {
                    LobbyModal.Instance.ItemDetailDialog.Show("skin", sytle.RequireMaterial);
                    return;
                }

                var data = new SkinBuyData();
                data.role = sytle.RoleName;
                data.skin = sytle.SkinModel;

                var jsonContent = JsonTools.ToJson(data);
                var reqMessage = "skin_exchange " + jsonContent;
                var req = SocketRequestFactory.Create(SocketReqMode.Default, reqMessage);
                req.SetContent(string.Empty);
                req.Send();
            }
        }

        #endregion 動態新增按鈕事件
        #region 動態新增物件事件

        /// <summary>
        /// RebuildData creates new cell data objects, clears mSelectedData and scrolls to the top,
        /// so the old selection and scroll position are captured first.
        /// </summary>
        private void Event_OnSkinExchange()
        {
            if (this.m_Canvas.enabled == false)
            {
                return;
            }

            ExchageSkinCellViewData lastSelectedData = this.mSelectedData;
            float scrollerPosition = this.m_ItemScroller.ScrollPosition;
            this.RebuildData();

            //確認上一個被選到的項目是否依然可以被兌換
            bool reSelect = true;
            // Matches by ID because the rebuilt entries are new objects; the matching new entry
            // replaces the old one so SkinCell_Clicked marks the object the scroller now shows.
            for (int i = 0; i < this.mData.Count; i++)
            {
                // Skipped if nothing was selected before the exchange, since lastSelectedData would
                // be null.
                if (lastSelectedData != null && lastSelectedData.ID.Equals(this.mData[i].ID))
                {
                    reSelect = false;
                    lastSelectedData = this.mData[i];
                    break;
                }
            }

            // When the old skin is no longer listed, or nothing was selected, the first entry is
            // selected and the scroller stays at the top set by RebuildData. With an empty list
            // nothing is selected.
            if (reSelect)
            {
                if (this.mData.Count > 0)
                {
                    this.SkinCell_Clicked(this.mData[0]);
                }
            }
            else
            {
                // Restored after RebuildData scrolled to the top.
                this.m_ItemScroller.ScrollPosition = scrollerPosition;
                // Accepted because RebuildData set mSelectedData to null, so this is not taken as
                // a repeat click.
                this.SkinCell_Clicked(lastSelectedData);
            }
        }

        #endregion 動態新增物件事件
        

        #region 宣告資料區

        /// <summary>
        /// 每個Cell的資料
        /// </summary>
        private readonly List<ExchageSkinCellViewData> mData = new List<ExchageSkinCellViewData>();
        /// <summary>
        /// The highlighted entry, or null; RebuildData nulls it so the next SkinCell_Clicked is
        /// never ignored as a repeat.
        /// </summary>
        private ExchageSkinCellViewData mSelectedData;
        /// <summary>
        /// Dropdown options: FilterAll first, then each role name once.
        /// </summary>
        private List<string> mFilterContent = new List<string>();
        /// <summary>
        /// Either FilterAll or a role name compared with each skin's RoleName in RebuildData.
        /// </summary>
        private string mNowFilter = string.Empty;

        #endregion 宣告資料區


        #region 篩選區
        /// <summary>
        /// Uses the dropdown's caption text as the filter, rebuilds the list and selects the first
        /// entry if there is one.
        /// </summary>
        private void OnFilterChange()
        {
            mNowFilter = m_Filter.captionText.text;
            RebuildData();

            if (mData.Count > 0)
            {
                SkinCell_Clicked(mData[0]);
            }
        }

        /// <summary>
        /// Role names keep the order in which they first appear; for example, skins for roles A, B,
        /// A give [FilterAll, A, B]. Skins without SkinDetail add nothing. It runs on every
        /// RebuildData over the full mall list, so filtering never removes roles from the dropdown.
        /// </summary>
        private void SetupFilter(List<SkinData> _itemList)
        {
            mFilterContent.Clear();
            mFilterContent.Add(FilterDropdown.FilterAll);
            for (var i = 0; i < _itemList.Count; i++)
            {
                if (_itemList[i].SkinDetail == null)
                {
                    continue;
                }
                var character = _itemList[i].SkinDetail.RoleName;
                if (!mFilterContent.Contains(character))
                {
                    mFilterContent.Add(character);
                }
            }
            this.m_Filter.SetDropdownContent(this.mFilterContent);
        }
        #endregion 篩選區

        #region 具有顯示及隱藏的方法

        /// <summary>
        /// args[0] is the dropdown index (default 0) and args[1] the filter text (default
        /// FilterAll). The index only sets the dropdown selection, while the text alone decides
        /// which rows RebuildData keeps.
        /// </summary>
        public override void Show(params object[] args)
        {
            try
            {
                this.m_Canvas.enabled = true;
                this.m_CanvasGroup.alpha = 1;
                this.m_CanvasGroup.blocksRaycasts = true;

                var index = args.Length > 0 ? Tools.ToInt32(args[0]) : 0;
                mNowFilter = args.Length > 1 ? args[1] as string : FilterDropdown.FilterAll;

                // RebuildData also refills the dropdown options before the index is applied.
                this.RebuildData();
                this.m_Filter.SetFilterSelected(index);

                if (this.mData.Count > 0)
                {
                    this.SkinCell_Clicked(this.mData[0]);
                }
            }
            catch (System.Exception ex)
            {
                DebugHelper.LogException(ex);
            }
        }

        /// <summary>
        /// Also hides the detail panel, which has its own canvas.
        /// </summary>
        public override void Hide()
        {
            this.m_Canvas.enabled = false;
            this.m_CanvasGroup.alpha = 0;
            this.m_CanvasGroup.blocksRaycasts = false;
            this.m_SkinDetailPanel.Hide();
        }

        #endregion 具有顯示及隱藏的方法

        #region EnhancedScroller區
        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return mData.Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            return 288f; //ScrollerCell 的寬度
        }

        /// <summary>
        /// Rebinds a pooled or new cell to mData[dataIndex] each time the scroller shows that row.
        /// </summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            ExchangeSkinCell cellView = scroller.GetCellView(this.m_ItemCellPrefab).GetComponent<ExchangeSkinCell>();
            cellView.UpdateData(this.mData[dataIndex], this);
            return cellView;
        }

        /// <summary>
        /// The click handler is attached once, when the cell object is created, so rebinding in
        /// GetCellView adds no extra subscriptions.
        /// </summary>
        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            var cell = UnityEngine.Object.Instantiate(this.m_ItemCellPrefab).GetComponent<ExchangeSkinCell>();
            cell.CellClicked += SkinCell_Clicked;
            return cell;
        }
        #endregion EnhancedScroller區

        #region 用於刷新資料區
        /// <summary>
        /// Entries are skipped, with a log, when the skin has no SkinDetail or no RequireMaterial.
        /// The rest are kept when their RoleName equals mNowFilter or the filter is FilterAll. With
        /// a null or empty mall list, mData ends empty and the dropdown is left unchanged.
        /// </summary>
        private void RebuildData()
        {
            mData.Clear();
            List<SkinData> skins = ClientData.Instance.MallSkins;
            if (skins != null && skins.Count > 0)
            {
                SetupFilter(skins);
                for (int i = 0; i < skins.Count; i++)
                {
                    if (skins[i].SkinDetail == null)
                    {
                        LoggerBase<Willy>.Log("character_skin表找不到該筆skin資料: ", skins[i].Name);
                        continue;
                    }
                    if (string.IsNullOrEmpty(skins[i].RequireMaterial))
                    {
                        LoggerBase<Willy>.Log("該筆skin資料沒有設定兌換材料 ", skins[i].Name);
                        continue;
                    }
                    if (skins[i].SkinDetail.RoleName.Equals(mNowFilter) || mNowFilter.Equals(FilterDropdown.FilterAll))
                    {
                        AddSkinItemCellList(skins[i]);
                    }
                }
            }
            mSelectedData = null; //使下面函問不等於叫下前面的資料: ExchageSkinCellViewData
            this.m_ItemScroller.ReloadData();
            this.m_ItemScroller.ScrollRect.verticalNormalizedPosition = 1f; //滚至顶端
        }

        /// <summary>
        /// Only the ID is kept; the details are looked up again from Data.Skin when the entry is
        /// selected.
        /// </summary>
        private void AddSkinItemCellList(SkinData data)
        {
            this.mData.Add(new ExchageSkinCellViewData
            {
                ID = data.ID,
                Tag = string.Empty,
                Selected = false
            });
        }
        #endregion 用於刷新資料區

        #region 按鈕事件區
        /// <summary>
        /// Ignores null and a repeat click on the current entry. The Selected flags are swapped,
        /// and RefreshActiveCellViews redraws the visible cells so the highlight follows. The
        /// button is made interactable here, but ShowSkinDetail may disable it again and always
        /// replaces the label set here.
        /// </summary>
        private void SkinCell_Clicked(ExchageSkinCellViewData data)
        {
            if (data == this.mSelectedData || data == null)
            {
                return;
            }
            data.Selected = true;
            if (this.mSelectedData != null)
            {
                this.mSelectedData.Selected = false;
            }
            this.mSelectedData = data;

            this.m_BuyButton.interactable = true;
            this.m_BuyButtonText.text = Localization.Get("介面文字/購買方案", "購買方案");
            this.ShowSkinDetail(this.mSelectedData);
            this.m_ItemScroller.RefreshActiveCellViews();
        }

        /// <summary>
        /// A skin counts as owned only when its role is in ClientData.Instance.Roles with non-null
        /// data and HasSkin accepts the model; the buy button is then disabled and labelled as
        /// owned. The arguments to SkinDetailPanel.Show follow its order: the skin record, then the
        /// owned flag. If the ID is missing from Data.Skin, the detail panel keeps its previous
        /// content.
        /// </summary>
        private void ShowSkinDetail(ExchageSkinCellViewData _data)
        {
            this.m_BuyButtonText.text = Localization.Get("介面文字/兌換", "兌換");

            Data_Character_Skin skin = null;
            if (Data.Skin.TryGet(_data.ID, out skin))
            {
                var isOwned = false;
                RoleData roleData = null;
                if (ClientData.Instance.Roles.TryGetValue(skin.RoleName, out roleData) && roleData != null)
                {
                    if (roleData.HasSkin(skin.SkinModel))
                    {
                        this.m_BuyButton.interactable = false;
                        this.m_BuyButtonText.text = Localization.Get("介面文字/已擁有", "已擁有");
                        isOwned = true;
                    }
                }
                this.m_SkinDetailPanel.Show(skin, isOwned);
            }
        }

        #endregion 按鈕事件區
    }
}
