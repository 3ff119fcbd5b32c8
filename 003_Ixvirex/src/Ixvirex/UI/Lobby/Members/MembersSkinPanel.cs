namespace Ixvirex.UI.Lobby.Members
{
#if !LOBBY_DEBUG
#pragma warning disable 0414
#endif
    using System.Collections.Generic;

    using UnityEngine;
    using UnityEngine.UI;
    using EnhancedUI.EnhancedScroller;

    [System.Serializable]
    public class SkinBuyJsonData
    {
        public string role;
        public string skin;
    }

    [AddComponentMenu("GunsRush/UI/Lobby/Members/MembersSkinPanel")]
    public class MembersSkinPanel : PanelEx
        , IEnhancedScrollerDelegate
        , IScrollerPanel
    {
        #region user variable(s)

        // ----- public variable definitions ----------------

        // ----- private variable definitions ---------------

        [SerializeField]
        private CanvasGroup m_CanvasGroup;

        [SerializeField]
        private RawImage m_BackgroundImage;

        //---------------------

        [SerializeField]
        private EnhancedScroller m_EnhancedScroller;

        [SerializeField]
        private EnhancedScrollerCellView m_CellPrefab;

        [SerializeField]
        private MembersSkinDetailPanel m_SkinDetail;

        //================================ 資料 ==============================

        private RoleData mRole;

        private string mRoleName;

        private SkinCellData mSelectedData;

        private IIconLoader mRoleBGLoader;

        LobbyPageTweener mShowTweener;

        private readonly List<SkinCellData> mData = new List<SkinCellData>();

        //是否只顯示已擁有的好讓皮膚
        private bool mOnlyOwned = false;

        #endregion

        #region unity evnet

        protected override void Awake()
        {
            mShowTweener = LobbyPageTweener.CreateClassPanelTweener(m_Canvas, m_CanvasGroup, 0.4f);
            mShowTweener.Init();

            m_EnhancedScroller.Delegate = this;

            mRoleBGLoader = new FastestIconLoader(m_BackgroundImage, this, IconLoadPreAction.ToBlack);

            ClientData.Instance.Socket_ChangeSkin += this.Socket_ChangeSkin;
            ClientData.Instance.Event_OnSkinExchange += Socket_SkinExchange;
            ClientData.Instance.Socket_BuyGrocery += this.Socket_BuyGrocery;
        }

        protected override void Start()
        {
            base.Start();

            m_EnhancedScroller.ScrollRect.enabled = false;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            ClientData.Instance.Socket_ChangeSkin -= this.Socket_ChangeSkin;
            ClientData.Instance.Event_OnSkinExchange -= Socket_SkinExchange;
            ClientData.Instance.Socket_BuyGrocery -= this.Socket_BuyGrocery;
        }
        #endregion

        #region custom event listener(s)
        private void CellButton_OnClick(SkinCellData data)
        {
            if (data != mSelectedData)
            {
                if (data != null)
                {
                    data.selected = true;
                }

                if (mSelectedData != null)
                {
                    mSelectedData.selected = false;
                }
                mSelectedData = data;

                if (mSelectedData.IsUpdated)
                {
                    mSelectedData.IsUpdated = false;
                    ClientData.Instance.LobbyNotice.RemoveNoticeData(mSelectedData.Detail.RequireMaterial, ItemDataType.SkinMaterial);
                }
                RefreshDetail();
                m_EnhancedScroller.RefreshActiveCellViews();
            }
        }

        /// <summary>
        /// 兌換後回來
        /// </summary>
        private void Socket_SkinExchange()
        {
            if (!m_Canvas.enabled)
            {
                return;
            }

            // 更新腳色
            if (!ClientData.Instance.Roles.ContainsKey(mRole.Name))
            {
                DebugHelper.LogError("兌換了造型卻沒有腳色資料: " + mRole.Name);
                return;
            }

            mRole = ClientData.Instance.Roles[mRole.Name];

            //確保造型資料有更新
            string _selectItemId = mSelectedData.id;
            RebuildData();
            int LastIndex = GetCellByItemID(_selectItemId);
            SetCellSeleted(LastIndex);
            ReloadScroller(LastIndex);
            RefreshDetail();
        }

        private void Socket_BuyGrocery()
        {
            if (!m_Canvas.enabled)
            {
                return;
            }

            //確保材料資料有更新
            RebuildData();
            for (int i = 0; i < mData.Count; i++)
            {
                if (mSelectedData.id.Equals(mData[i].id))
                {
                    int material = ClientData.Instance.GetItemCountInBackpack(mData[i].Detail.RequireMaterial);
                    int requireMaterial = Tools.ToInt32(mData[i].Detail.RequireCount);

                    if (material >= requireMaterial)
                    {
                        SkinBuyJsonData json = new SkinBuyJsonData();
                        json.role = mData[i].Detail.RoleName;
                        json.skin = mData[i].Detail.SkinModel;
                        string content = JsonTools.ToJson(json);
                        string body = string.Format("skin_exchange {0}", content);
                        ISocketRequest req = SocketRequestFactory.Create(SocketReqMode.Default, body);
                        req.SetContent(string.Empty);
                        req.Send();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 更換造型後回來
        /// </summary>
        private void Socket_ChangeSkin(int ret)
        {
            if (!m_Canvas.enabled)
            {
                return;
            }

            GlobalBack.OnBack();
        }

        #endregion

        #region public method(s) (see description for their documentations)

        /// <summary>
        /// 排造型序
        /// </summary>
        public void RebuildData()
        {
            mData.Clear();
            SkinCellData _tempSkinData = null;

            List<NoticeData> noticeList = ClientData.Instance.LobbyNotice.GetNoticeDataList(ItemDataType.SkinMaterial);

            foreach (KeyValuePair<string, Data_Character_Skin> _pairs in Data.Skin.rawData)
            {
                Data_Character_Skin _roleSkin = _pairs.Value;
                if (!mRole.Name.Equals(_roleSkin.RoleName))
                {
                    continue;
                }
                if (string.IsNullOrEmpty(_roleSkin.RequireMaterial))
                {
                    LoggerBase<Willy>.LogFormat("skin資料 {0}_{1} 沒有設定兌換材料, 不顯示", _roleSkin.RoleName, _roleSkin.SkinModel);
                    continue;
                }

                SkinCellData _data = new SkinCellData {
                    id       = _roleSkin.SkinModel,
                    equiped  = 0,
                    owned    = false,
                    selected = false,
                    MaterialCount = 0,
                    RequireCount = 0,
                    IsUpdated = false,
                    Detail   = _roleSkin,
                    roleId   = mRole.Id,
                    roleName = mRole.Name,
                };
                _tempSkinData = _data;

                //該物件
                int equip;
                if (!mRole.IsMock && mRole.Skins.TryGetValue(_roleSkin.SkinModel, out equip))
                {
                    _tempSkinData.equiped = equip;
                    _tempSkinData.owned = true;
                }

                //只列出擁有資額
                if (mOnlyOwned)
                {
                    if (_tempSkinData.owned)
                    {
                        mData.Add(_tempSkinData);
                    }
                }
                else
                {
                    _tempSkinData.MaterialCount = ClientData.Instance.GetItemCountInBackpack(_roleSkin.RequireMaterial);
                    _tempSkinData.RequireCount = Tools.ToInt32(_roleSkin.RequireCount);
                    for (int i = 0; i < noticeList.Count; i++)
                    {
                        SkinNoticeData data = noticeList[i] as SkinNoticeData;
                        if (System.String.Equals(_tempSkinData.id, data.Skin) && System.String.Equals(_tempSkinData.roleName, data.Role))
                        {
                            _tempSkinData.IsUpdated = true;
                            break;
                        }
                    }
                    //招募試用有擁有必須重新購買，所以到這邊重置擁有掉
                    if (mRole.IsTrial)
                    {
                        _tempSkinData.equiped = 0;
                        _tempSkinData.owned = false;
                    }
                    mData.Add(_tempSkinData);
                }

            }
        }

        private int GetLastSelectedCell()
        {
            int _res = 0;
            string _itemID = mSelectedData == null ? string.Empty : mSelectedData.id;
            if (mData.Count > 0 && (!string.IsNullOrEmpty(_itemID)))
            {
                for (int i = 0; i < mData.Count; i++)
                {
                    if (System.String.Equals(mData[i].id , _itemID))
                    {
                        _res = i;
                        return _res;
                    }
                }
            }

            return _res;
        }

        private int GetEpuipedCellIndex()
        {
            int _res = 0;
            for (int i = 0; i < mData.Count; i++)
            {
                if (mData[i].equiped == 1)
                {
                    _res = i;
                    return _res;
                }
            }
            return _res;
        }

        //從itemID來判斷index
        private int GetCellByItemID(string _itemID)
        {
            int _res = 0;
            for (int i = 0; i < mData.Count; i++)
            {
                if (mData[i].id.Equals(_itemID))
                {
                    _res = i;
                    return _res;
                }
            }
            return _res;
        }

        public void SetCellSeleted(int _index)
        {
            if (_index >= mData.Count)
            {
                mSelectedData = null;
                return;
            }

            mSelectedData = mData[_index];
            mSelectedData.selected = true;

            // 小紅點檢查
            if (mSelectedData.IsUpdated)
            {
                mSelectedData.IsUpdated = false;
                ClientData.Instance.LobbyNotice.RemoveNoticeData(mSelectedData.Detail.RequireMaterial, ItemDataType.SkinMaterial);
            }
        }

        /// <summary>
        /// 重新fresh
        /// </summary>
        public void ReloadScroller(int _index)
        {
            m_EnhancedScroller.ReloadData();
            float allViewCellSize = GetCellViewSize(m_EnhancedScroller, 0) * this.mData.Count;

            if (allViewCellSize > m_EnhancedScroller.ScrollRectSize)
            {
                m_EnhancedScroller.JumpToDataIndex(_index, 0f,
                    m_EnhancedScroller.snapCellCenterOffset,
                    m_EnhancedScroller.snapUseCellSpacing,
                    m_EnhancedScroller.snapTweenType, m_EnhancedScroller.snapTweenTime, null);
            }
        }

        public void RefreshDetail()
        {
            if (mSelectedData == null)
            {
                return;
            }

            string rolePath = AssetManUtility.GetRoleHeadIconBigPath(mRole.Name, mSelectedData.id);
            string defaultRolePath = AssetManUtility.GetRoleHeadIconBigPath("default", "000");
            mRoleBGLoader.Load(rolePath, defaultRolePath); //預設圖指到空角色圖
            m_SkinDetail.Show(mSelectedData, mRole);
        }

        public override void Show(params object[] args)
        {
            try
            {
                m_EnhancedScroller.ScrollRect.enabled = true;
                mShowTweener.Show();

                // 取出角色模型資料
                if (args.Length > 0)
                {
                    if (args[0].GetType() == typeof(string))
                    {
                        mRoleName = (string)args[0];
                        mRole = ClientData.Instance.GetRoleData(mRoleName);
                    }
                    else if (args[0].GetType() == typeof(RoleData))
                    {
                        mRole = (RoleData)args[0];
                        if (mRole != null)
                        {
                            mRoleName = mRole.Name;
                        }
                    }
                }

                bool isSelectLast = false;
                if (args.Length > 1 && args[1].GetType() == typeof(bool))
                {
                    isSelectLast = (bool)args[1];
                }

                //是否只顯示已擁有的皮膚(列表打勾)
                mOnlyOwned = false;
                if (args.Length > 2 && args[2].GetType() == typeof(bool))
                {
                }

                if (mRole == null)
                {
                    LoggerBase<Willy>.Warning("無角色資料無法顯示");
                    return;
                }

                RebuildData();
                int LastIndex = isSelectLast ? GetLastSelectedCell() : GetEpuipedCellIndex();
                SetCellSeleted(LastIndex);
                ReloadScroller(LastIndex);
                RefreshDetail();
            }
            catch (System.Exception ex)
            {
                DebugHelper.LogException(ex);
            }
        }

        public override void Hide()
        {
            mShowTweener.Hide();
            m_EnhancedScroller.ScrollRect.enabled = false;
        }
        #endregion

        #region EnhancedScrollerDelegate

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return mData.Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            return 288;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            var cellView = scroller.GetCellView(m_CellPrefab) as MemberSkinCell;
            cellView.InitIconLoader(this);
            cellView.UpdateData(mData[dataIndex]);
            return cellView;
        }

        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            var cellView = GameObject.Instantiate(m_CellPrefab).GetComponent<MemberSkinCell>();
            cellView.CellClicked += CellButton_OnClick;
            return cellView;
        }

        #endregion
    }
}
