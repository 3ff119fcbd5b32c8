/*
 * A full-screen dialog that shows one item's icon, name and description, with a horizontal list of
 * places to get it. Show takes the item ID in args[0] and, for "skin", the real item ID in
 * args[1]; ReloadData then fills the header. The currency IDs gold, diamond and energy use fixed
 * sprites and return early, without touching the scroller. Other items take their texts from
 * localization, and the LoadIcon coroutine loads their icon. The list mData, cleared on every
 * reload, is fed to the EnhancedScroller through the delegate methods at the end, and each entry
 * becomes an ItemSourceCell.
 */
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby
{
    /// <summary>
    /// 道具來源界面
    /// </summary>
    public class ItemDetailDialog : FullScreenDialog, IEnhancedScrollerDelegate
    {
        [SerializeField]
        private Image m_IconImage;
        [SerializeField]
        private Text m_NameText;
        [SerializeField]
        private Text m_DescriptionText;
        [SerializeField]
        private Text m_SourceText;
        [SerializeField]
        private EnhancedScroller m_EnhancedScroller;
        [SerializeField]
        private ItemSourceCell m_CellPrefab;

        //ui data
        private Coroutine mIconRoutine = null;
        /// <summary>
        /// Read by the scroller callbacks and cleared at the start of every ReloadData.
        /// </summary>
        private readonly SmallList<ItemSourceData> mData = new SmallList<ItemSourceData>();
        /// <summary>
        /// The item ID used when args[0] is "skin"; empty unless args[1] is a string.
        /// </summary>
        private string mSkinItemID = string.Empty;
        private readonly string mStoreIconPath = "pic/store/btn_go_to_store";

        #region Monobehaviours
        protected override void Awake()
        {
            base.Awake();
            m_EnhancedScroller.Delegate = this;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
        #endregion

        #region Public methods
        /// <summary>
        /// 顯示
        /// </summary>
        /// <param name="args">道具ID</param>
        public override void Show(params object[] args)
        {
            // Any exception is logged and the dialog is not shown, since ReloadData runs before
            // base.Show and before the listener is added. An empty args throws on args[0].
            try
            {
                if (args.Length >= 2 && args[1] is string)
                    this.mSkinItemID = (string)args[1];
                else
                    this.mSkinItemID = string.Empty;

                this.ReloadData((string)args[0]);

                base.Show(args);
                // The back key calls base.Hide directly, which bypasses this class's Hide
                // override.
                GlobalBack.AddListener(base.Hide);
            }
            catch (Exception _ex)
            {
                DebugHelper.LogException(_ex);
            }
        }
        public override void Hide()
        {
            if (this.mIconRoutine != null)
            {
                this.StopCoroutine(this.mIconRoutine);
                this.mIconRoutine = null;
            }

            GlobalBack.RemoveListener(base.Hide);
            base.Hide();
            // The events are cleared after hiding, so callbacks given for one showing cannot fire
            // in a later one.
            this.Event_Confirm = null;
            this.Event_Cancel = null;
        }
        #endregion

        #region Override event
        protected override void ConfirmButton_OnClick()
        {
            if (this.Event_Confirm != null)
                this.Event_Confirm();
            this.Hide();
        }
        #endregion

        #region Private methods
        private void ReloadData(string itemID)
        {
            this.mData.Clear();
            this.m_SourceText.enabled = false;

            switch (itemID)
            {
                case "gold":
                    this.m_IconImage.sprite = SpriteSheet.GetSprite("pic_coin");
                    this.m_NameText.text = Localization.Get("任務獎勵/03");
                    this.m_DescriptionText.text = Localization.Get("任務獎勵tip/03");
                    return;
                case "diamond":
                    this.m_IconImage.sprite = SpriteSheet.GetSprite("pic_coin_GS");
                    this.m_NameText.text = Localization.Get("任務獎勵/04");
                    this.m_DescriptionText.text = Localization.Get("任務獎勵tip/04");
                    return;
                case "energy":
                    this.m_IconImage.sprite = SpriteSheet.GetSprite("pic_energy");
                    this.m_NameText.text = Localization.Get("任務獎勵/05");
                    this.m_DescriptionText.text = Localization.Get("任務獎勵tip/05");
                    return;

                // Looks up the ID passed in args[1]. If it is not found, the texts and icon stay
                // as they were.
                case "skin":
                    Data_Item dataSkin = null;
                    if (Data.Item.TryGet(this.mSkinItemID, out dataSkin))
                        this.SetItemDetail(dataSkin);
                    break;

                default:
                    Data_Item data = null;
                    if (Data.Item.TryGet(itemID, out data))
                        this.SetItemDetail(data);
                    break;
            }

            //resetList to right
            this.m_EnhancedScroller.ScrollRect.horizontalNormalizedPosition = 1;

            this.m_EnhancedScroller.ReloadData();
        }

        /// <summary>
        /// The name key is "道具名稱/" plus the ID, with the raw ID appended when ShowLobbyDetail is
        /// set. The description key is "tip/" plus the ID.
        /// </summary>
        private void SetItemDetail(Data_Item itemdata)
        {
            var cItemName = Localization.Get(string.Format("道具名稱/{0}", itemdata.Id));

            if (ClientData.ShowLobbyDetail)
                cItemName = cItemName + " " + itemdata.Id;

            this.m_NameText.text = cItemName;

            this.m_DescriptionText.text = Localization.Get(string.Format("tip/{0}",itemdata.Id));
            if (this.mIconRoutine != null)
            {
                this.StopCoroutine(this.mIconRoutine);
                this.mIconRoutine = null;
            }
            // The icon coroutine runs on ClientData.Instance, not on this dialog.
            this.mIconRoutine = ClientData.Instance.StartCoroutine(this.LoadIcon(itemdata));
        }
        /// <summary>
        /// Adds one entry that hides the dialog and opens the store's chest category.
        /// </summary>
        private void AddSourceDataByChest()
        {
            var _data = new ItemSourceData();
            _data.IconPath = this.mStoreIconPath;
            _data.Name = Localization.Get("介面文字/前往購買");
            _data.CellClickAction += delegate
            {
                //前往商城寶箱
                this.Hide();
                Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.StoreMallItem, StoreCategory.Chests);
            };
            this.mData.Add(_data);
        }
        /// <summary>
        /// Adds only the first mission whose three reward parameters include the item; the break
        /// stops the search after one match.
        /// </summary>
        private void AddSourceDataByMission(Data_Item _data)
        {
            var _list = Data.Mission.rawData;
            foreach (var _item in _list)
            {
                if (string.Equals(_item.Value.獎勵參數1, _data.Id) ||
                    string.Equals(_item.Value.獎勵參數2, _data.Id) ||
                    string.Equals(_item.Value.獎勵參數3, _data.Id))
                {
                    var _source = new ItemSourceData();
                    _source.IconPath = string.Format("pic/mission/{0}", _item.Value.ICON圖號);
                    _source.Name = _item.Value.任務名稱;
                    _source.CellClickAction += delegate
                    {
                        //前往任務
                        this.Hide();
                        Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.Mission);
                    };
                    this.mData.Add(_source);
                    break;
                }
            }
        }
        /// <summary>
        /// Adds only the first stage that lists the item in any of its four drop slots. Its name
        /// reads character name, chapter and section, as "Name 1-3".
        /// </summary>
        private void AddSourceDataByStage(Data_Item _data)
        {
            var _list = Data.Single_section_2.rawData;
            foreach (var _item in _list)
            {
                if (string.Equals(_item.Value.隨機掉落1, _data.Id) ||
                    string.Equals(_item.Value.隨機掉落2, _data.Id) ||
                    string.Equals(_item.Value.隨機掉落3, _data.Id) ||
                    string.Equals(_item.Value.隨機掉落4, _data.Id))
                {
                    var _source = new ItemSourceData();
                    _source.IconPath = string.Format("pve/{0}", _item.Value.小節插圖);
                    _source.Name = string.Format("{0} {1}-{2}",
                        Localization.Get(string.Format("角色名稱/{0}", _item.Value.誰的關卡))
                        , _item.Value.關卡章, _item.Value.關卡節);
                    _source.CellClickAction += delegate
                    {
                        //前往關卡
                        this.Hide();
                        Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.SinglePlayRole);
                    };
                    this.mData.Add(_source);
                    break;
                }
            }
        }


        /// <summary>
        /// A missing texture shows the "empty" sprite. A loaded one becomes a sprite over the whole
        /// texture, with its pivot in the centre.
        /// </summary>
        private IEnumerator LoadIcon(Data_Item item)
        {
            //try to get icon
            var _unit = AssetManUtility.LoadIconFromBundle(string.Format("pic/item/{0}", item.ICON圖號));
            yield return _unit.Wait();

            if (_unit.Texture != null)
                this.m_IconImage.sprite = Sprite.Create(_unit.Texture, new Rect(0, 0, _unit.Texture.width, _unit.Texture.height), new Vector2(0.5f, 0.5f));
            else
                this.m_IconImage.sprite = SpriteSheet.GetSprite("empty");
        }
        #endregion

        #region EnhancedScroller IEnhancedScrollerDelegate
        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return this.mData.Count;
        }
        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // Every cell has the same fixed size of 660, whatever its index.
            return 660;
        }
        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            // The scroller hands back a recycled cell when it has one. The dialog passes itself as
            // the MonoBehaviour that runs the cell's icon loading.
            var _cell = scroller.GetCellView(this.m_CellPrefab) as ItemSourceCell;
            _cell.RefreshData(this.mData[dataIndex], this);
            return _cell;
        }
        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            // Called when the scroller has no recycled cell; the prefab must carry an
            // ItemSourceCell component.
            var _cell = GameObject.Instantiate(prefab).GetComponent<ItemSourceCell>();
            return _cell;
        }
        #endregion
    }
}
