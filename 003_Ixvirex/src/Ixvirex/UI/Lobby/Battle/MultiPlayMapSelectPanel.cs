/*
 * Sets up the multiplayer pre-match screen for a chosen role and game mode, then sends the
 * team-creation request. Show stores the role and mode from its arguments. Initial then fills the
 * map dropdown, the button captions, the fixed and optional active-item slots and the list of mall
 * passive entries, and reloads the scroller. The scroller pulls rows back through the
 * IEnhancedScrollerDelegate methods, which clone one hidden cell template that is loaded lazily.
 * OnFightClick builds a CTeamCreate message from the stored role, the mode and the backpack
 * counts, opens the match-wait panel and writes the message to the socket.
 */
using System.Collections;
using System.Linq;
using EnhancedUI.EnhancedScroller;
using Ixvirex;
using Ixvirex.Networking;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Battle
{
    [AddComponentMenu ("GunsRush/UI/Lobby/Game/MultiPlay/MultiPlayMapSelectPanel")]
    public class MultiPlayMapSelectPanel : PanelEx, IEnhancedScrollerDelegate
    {
        /// <summary>
        /// Item ID of the fixed active-item slot. It is used for the mall lookup, the localization
        /// keys, the backpack count and the first entry of the team request.
        /// </summary>
        private const string FIXED_POSITIVE_ITEM_ID = "80025";

        /// <summary>
        /// Item ID of the optional slot. SetOptionPositiveItenData clears the slot when this is
        /// null or empty.
        /// </summary>
        private string mOptionItemID = "80027";

        [SerializeField]
        private Dropdown mMaps;

        [SerializeField]
        private EnhancedScroller mEnhancedScroller;

        [SerializeField]
        private ButtonData mButton;

        [SerializeField]
        private ButtonData mBuyFixedButton;

        [SerializeField]
        private ButtonData mChangeOptionButton;

        [SerializeField]
        private ItemUnit mFixedUnit;

        [SerializeField]
        private ItemUnit mOptionUnit;

        [SerializeField]
        private LanguageUnit mLanguageUnit;

        private RoleData mRole;

        [System.Serializable]
        public class ButtonData
        {
            public Button Btn;
            public Text Context;
            public Image Pic;

            public void Initial (string _context, string _icon)
            {
                if (Pic != null && !string.IsNullOrEmpty(_icon))
                {
                    Pic.sprite = SpriteSheet.GetSprite(_icon);
                }

                if (Context != null)
                {
                    Context.text = _context;
                }
            }
        }

        [System.Serializable]
        public class ItemUnit
        {
            public RawImage     Pic;
            public Text         Count;
            public Text         Name;
            public Text         Info;
        }

        [System.Serializable]
        public class LanguageUnit
        {
            public Text     TxtPositive;
            public Text     TxtInitiative;

        }


        /// <summary>
        /// Lower-cased role name, or an empty string until Show has stored a role.
        /// </summary>
        public string role
        {
            get { return mRole == null ? string.Empty : mRole.Name.ToLower(); }
        }

        /// <summary>
        /// Map name at the dropdown's current index into Param.Data.mapList. SetMapList builds the
        /// options from that same array, so the indexes line up.
        /// </summary>
        public string Map
        {
            get { return Param.Data.mapList[mMaps.value]; }
        }

        private MultiPlayItemSelectCell mCellPerfab;

        protected override void Awake ()
        {
            base.Awake ();
            mEnhancedScroller.Delegate = this;
            mButton.Btn.onClick.AddListener (OnFightClick);
        }

        protected override void OnDestroy ()
        {
            base.OnDestroy ();
            mButton.Btn.onClick.RemoveListener (OnFightClick);
        }

        /// <summary>
        /// Expects args[0] to be a RoleData and args[1] to be a boxed int. The int is unboxed first
        /// and then cast to GameMode. If either cast throws, the exception is caught, and neither
        /// the canvas nor Initial is reached.
        /// </summary>
        public override void Show (params object[] args)
        {
            try {
                var data        = (RoleData) args[0];
                mRole           = data;
                mMode           = (GameMode)(int)args[1];
                m_Canvas.enabled = true;
                Initial ();
            } catch (System.Exception) {
            }

        }

        public override void Hide ()
        {
            m_Canvas.enabled = false;
            // A verticalNormalizedPosition of 1 is the top, so the next Show starts at the first
            // row.
            mEnhancedScroller.ScrollRect.verticalNormalizedPosition = 1;
        }

        private bool  mIsWaitCreateTeam;

        private float    mTime;

        /// <summary>
        /// SetMallItemData must fill mMallPassiveItemIDs before ReloadData, because the reload
        /// calls GetNumberOfCells and GetCellView, which read that array.
        /// </summary>
        private void Initial ()
        {
            SetMapList ();
            SetFightButton ();
            SetMallItemData ();
            SetFixedPositiveItenData ();
            SetOptionPositiveItenData ();
            SetLanguage ();
            mEnhancedScroller.ReloadData ();
        }

        /// <summary>
        ///設定地圖選項
        /// </summary>
        private void SetMapList ()
        {
            mMaps.options.Clear();
            for (var i = 0; i < Param.Data.mapList.Length; ++i)
            {
                mMaps.options.Add(new Dropdown.OptionData(Param.Data.mapList[i]));
            }

            // With two or more maps, setting the last index before 0 makes the value actually
            // change, so the dropdown applies index 0 to its caption instead of skipping an
            // unchanged value.
            mMaps.value = mMaps.options.Count - 1;
            mMaps.value = 0;
            // Because the control is hidden, the player cannot pick a map, and Map reads
            // mapList[0] unless mMaps.value is set from code.
            mMaps.gameObject.SetActive(false);
        }

        private void SetFixedPositiveItenData ()
        {
            // Takes the first mall entry that is on sale and whose ItemID equals the fixed ID.
            // First throws InvalidOperationException when no entry matches, and the rest of this
            // method then does not run.
            var fixedData = Data.Mall.rawData.Where(a => a.Value.OnShop && string.Equals(FIXED_POSITIVE_ITEM_ID,a.Value.ItemID) == true).Select(a => a.Value).First();
            // Combines the localized item name with the pack size Count1, so a Count1 of 5 gives
            // "<name> x 5".
            mFixedUnit.Name.text = string.Format("{0} x {1}", Localization.Get(string.Format("道具名稱/{0}", FIXED_POSITIVE_ITEM_ID)), fixedData.Count1);
            mFixedUnit.Info.text = Localization.Get(string.Format("tip/{0}", FIXED_POSITIVE_ITEM_ID));
            var ownItemCount = ClientData.Instance.GetItemCountInBackpack(FIXED_POSITIVE_ITEM_ID);
            mFixedUnit.Count.text = string.Format("x{0}", ownItemCount);
            // The count is white when the player owns at least one and red when the count is zero.
            mFixedUnit.Count.color = ownItemCount != 0 ? new Color(1, 1, 1) : new Color(1, 0, 0);
            // A non-empty Diamond1 price wins: the button shows the pic_coin_GS sprite with that
            // price. Otherwise it shows pic_coin with Gold1.
            if (!string.IsNullOrEmpty(fixedData.Diamond1))
            {
                mBuyFixedButton.Pic.sprite = SpriteSheet.GetSprite("pic_coin_GS");
                mBuyFixedButton.Context.text = string.Format("x{0}", fixedData.Diamond1);
            }
            else 
            {
                mBuyFixedButton.Pic.sprite = SpriteSheet.GetSprite("pic_coin");
                mBuyFixedButton.Context.text = string.Format("x{0}", fixedData.Gold1);
            }

            // The icon loads in a coroutine started through Undead.StartCo, so it appears after
            // the text fields are already filled.
            Undead.StartCo (LoadIcon (mFixedUnit.Pic, FIXED_POSITIVE_ITEM_ID));
        }

        private void SetOptionPositiveItenData ()
        {
            if (string.IsNullOrEmpty(mOptionItemID))
            {
                ClearOptionPositiveItenData();
            }
            else
            {
                mOptionUnit.Name.text = Localization.Get(string.Format("道具名稱/{0}", mOptionItemID));
                mOptionUnit.Info.text = Localization.Get (string.Format ("tip/{0}", mOptionItemID));
                var ownItemCount = ClientData.Instance.GetItemCountInBackpack(mOptionItemID);
                mOptionUnit.Count.text = string.Format("x{0}", ownItemCount);
                mOptionUnit.Count.color = ownItemCount != 0 ? new Color(1,1,1) : new Color(1,0,0);
                Undead.StartCo (LoadIcon (mOptionUnit.Pic, mOptionItemID));
            }
            // The change-button caption is set in both branches.
            mChangeOptionButton.Context.text = Localization.Get("介面文字/更換");
        }

        private void ClearOptionPositiveItenData()
        {
            mOptionUnit.Name.text = string.Empty;
            mOptionUnit.Info.text = string.Empty;
            mOptionUnit.Count.text = string.Empty;
            // Hides the image. LoadIcon turns it back on once a texture is assigned.
            mOptionUnit.Pic.enabled = false;
        }

        /// <summary>
        /// Looks up the item in Data.Item to get its ICON圖號, builds the path pic/item/{that value},
        /// waits for the bundle load, then assigns the texture and shows the image. An unknown item
        /// ID just hides the image.
        /// </summary>
        private IEnumerator LoadIcon (RawImage _pic, string _itemID)
        {
            Data_Item item = null;
            if (Data.Item.TryGet (_itemID, out item))
            {
                var iconPath = string.Format ("pic/item/{0}", item.ICON圖號);
                LoadBundleIconUnit unit = AssetManUtility.LoadIconFromBundle (iconPath);
                yield return unit.Wait ();
                _pic.texture = unit.Texture;
                _pic.enabled = true;
            }
            else
            {
                _pic.enabled = false;
            }
        }

        private void SetFightButton ()
        {
            mButton.Context.text        = Localization.Get ("介面文字/開戰");            
        }

        private void SetLanguage()
        {
            mLanguageUnit.TxtPositive.text = Localization.Get("介面文字/主動道具");
            mLanguageUnit.TxtInitiative.text = Localization.Get("介面文字/被動道具");
        }

        /// <summary>
        /// Collects the keys (not the ItemIDs) of mall rawData entries whose ItemID has a Data.Item
        /// entry with 道具類別 equal to 12. These keys become the scroller rows, one cell per key.
        /// </summary>
        private void SetMallItemData ()
        {
            mMallPassiveItemIDs = Data.Mall.rawData.Where ((a) => {
                return Data.Item[a.Value.ItemID] != null && Data.Item[a.Value.ItemID].道具類別 == 12;
            }).Select ((a) => {
                return a.Key;
            }).ToArray ();
        }
      


        private string[] mMallPassiveItemIDs;

        private GameMode mMode;

        /// <summary>
        /// Builds the request from the state Show stored. mRole must be set, or reading mRole.Gun
        /// throws. The item array has two slots. Slot 0 holds the fixed item with its backpack
        /// count, even when that count is 0. Slot 1 is filled only when the optional item count is
        /// above zero; otherwise it stays null.
        /// </summary>
        private void OnFightClick ()
        {       
            // Stores the chosen role on ClientData.Instance.battleRole before the request is sent.
            ClientData.Instance.battleRole = mRole;
                
            CTeamCreate data        = new CTeamCreate ();
            data.mode       = (int) mMode;
            data.weapon     = mRole.Gun;
            data.role       = mRole.Name;
            data.skin       = mRole.Skin;
            data.friend     = string.Empty;
            // The request asks for nteam 2 and team_size 4, with no friend named.
            data.nteam      = 2;
            data.team_size  = 4;
            var itemDatas = new JfxItem[2];
            var fixedCount = ClientData.Instance.GetItemCountInBackpack (FIXED_POSITIVE_ITEM_ID);
            var optionCount = ClientData.Instance.GetItemCountInBackpack (mOptionItemID);
            itemDatas[0] = new JfxItem {
                item_id = FIXED_POSITIVE_ITEM_ID,
                item_num = fixedCount
            };
            if (optionCount > 0)
            {
                itemDatas[1] = new JfxItem {
                    item_id = mOptionItemID,
                    item_num = optionCount
                };
            }
            data.item = itemDatas;
            // The wait panel opens before the command is written. The command is "team_create "
            // followed by the JSON of data.
            LobbyModal.Instance.MatchWaitPanel.Show();
            NetworkManager.Instance.WriteSocket ("team_create " + JsonTools.ToJson (data));
        }


        #region Override Functions

        /// <summary>
        /// Returns zero until SetMallItemData has run, so a reload before the first Show gives an
        /// empty list.
        /// </summary>
        public int GetNumberOfCells (EnhancedScroller scroller)
        {
            return mMallPassiveItemIDs == null ? 0 : mMallPassiveItemIDs.Length;
        }

        public float GetCellViewSize (EnhancedScroller scroller, int dataIndex)
        {
            // Every row is 200 units tall.
            return 200;
        }

        /// <summary>
        /// Gets the cell.
        /// </summary>
        /// <returns>The cell.</returns>
        /// <param name="scroller">Scroller.</param>
        /// <param name="dataIndex">Data index.</param>
        /// <param name="cellIndex">Cell index.</param>
        public EnhancedScrollerCellView GetCellView (EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            // Makes sure the template exists, asks the scroller for a recycled or new view of it,
            // and binds the mall key at dataIndex. If the template failed to load, null is
            // returned.
            CreateCellPerfab ();
            //create a cell instance, automatically recycles cells off the top or bottom of the list
            MultiPlayItemSelectCell cell = null;
            if (mCellPerfab != null)
            {
                cell = scroller.GetCellView (mCellPerfab).GetComponent<MultiPlayItemSelectCell> ();
                cell.UpdateCell (mMallPassiveItemIDs[dataIndex]);
                cell.gameObject.SetActive (true);
            }
            return cell;
        }

        /// <summary>
        /// Instantiates the cell view.
        /// </summary>
        /// <returns>The cell view.</returns>
        /// <param name="scroller">Scroller.</param>
        /// <param name="prefab">Prefab.</param>
        public EnhancedScrollerCellView InstantiateCellView (EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            CreateCellPerfab ();
            MultiPlayItemSelectCell cell = null;
            if (mCellPerfab != null)
            {
                // The scroller calls this when no recycled view is free. It clones the lazily
                // built template and ignores the prefab argument.
                cell = Instantiate (mCellPerfab).GetComponent<MultiPlayItemSelectCell> ();                
                cell.gameObject.SetActive (true);
            }
            return cell;
        }

        #endregion

        private void CreateCellPerfab ()
        {
            // Runs the load only once. The prefab is loaded through Res.Load, instantiated under
            // this panel, deactivated so it never shows, and kept as the template. GetCellView and
            // InstantiateCellView activate each copy they hand out.
            if (mCellPerfab == null)
            {
                var go  = Res.Load<GameObject> ("Prefabs/UI/Lobby/Game/MultiPlay/MultiPlayItemSelectCell").InstantiateTo (gameObject);
                go.SetActive (false);
                mCellPerfab = go.GetComponent<MultiPlayItemSelectCell> ();
            }
        }


    }
}
