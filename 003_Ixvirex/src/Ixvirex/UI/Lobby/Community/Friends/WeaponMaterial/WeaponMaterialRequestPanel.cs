/*
 * Drives the item-request list, with the local player's own request in a fixed cell and other
 * players' requests in a recycling scroller sized from mOthers. SetData stores the data and
 * Refresh redraws it, so callers run them in that order; AssignIconLoaderBehaviour supplies the
 * behaviour every cell's icon loader runs on. Clicking support on a row records its index and
 * sends the request. The reply arrives through a socket event that is subscribed only between Show
 * and Hide; it updates the shown rows, plays the rewards or reports the error. The ask button
 * opens the member panel while the player may still make a request.
 */
using Ixvirex;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Community.Friends.WeaponMaterial
{
    public class WeaponMaterialRequestPanel : PanelEx, IEnhancedScrollerDelegate
    {
        [SerializeField]
        private CanvasGroup m_CanvasGroup;
        [SerializeField]
        private EnhancedScroller m_EnhancedScroller;
        [SerializeField]
        private WeaponMaterialRequestCell m_Prefab;
        [SerializeField]
        private Text m_NoDataText;

        [SerializeField]
        private WeaponMaterialRequestCell m_MySelf;
        [SerializeField]
        private Button m_AskButton;
        [SerializeField]
        private Text m_AskButtonText;

        [SerializeField]
        private WeaponMaterialMemberPanel m_WeaponMaterialMemberPanel;

        // 可請求碎片的參考圖
        [SerializeField]
        private Texture m_ReferenceImage_AskForItem;

        // 用來讓子動作在後面補初始化的一些東西
        private MonoBehaviour mIconLoaderMonoBehaviour;

        /// <summary>
        /// Own request data; UpdateMySelf reads it, so SetData must run before Refresh.
        /// </summary>
        private WeaponMaterialRequestData mSelf;
        private SmallList<WeaponMaterialRequestData> mOthers;

        // 紀錄現在支援的索取的動作照到哪格的index
        private int mSelectedIndex;

        public WeaponMaterialRequestCell MySelf { get { return m_MySelf; } }

        #region overrite UIPanelEx
        protected override void Awake()
        {
            base.Awake();
            // Created in Awake so SetData and the scroller delegate callbacks can use it before
            // Start.
            mOthers = new SmallList<WeaponMaterialRequestData>();
        }

        protected override void Start()
        {
            base.Start();
            m_AskButton.onClick.AddListener(AskButton_Clicked);
            m_AskButtonText.text = Localization.Get("好友求碎片/訊息2", "請求支援");
            m_NoDataText.text = Localization.Get("好友求碎片/訊息4", "目前無人請求");
            // Once the delegate is assigned, the scroller starts asking this panel for cell
            // counts, sizes and views.
            m_EnhancedScroller.Delegate = this;
        }

        public override void Show(params object[] args)
        {
            // Shown and hidden through the canvas and group rather than by deactivating the
            // object; the socket handler added here is removed in Hide, so replies that arrive
            // while hidden are not handled here.
            m_Canvas.enabled = true;
            m_CanvasGroup.blocksRaycasts = true;
            m_CanvasGroup.alpha = 1f;

            // 加入通訊完成動作
			ClientData.Instance.Socket_SupportWeaponMaterial += this.Socket_SupportWeaponMaterial;
        }

        public override void Hide()
        {
            m_Canvas.enabled = false;
            m_CanvasGroup.blocksRaycasts = false;
            m_CanvasGroup.alpha = 0f;

            // 移除通訊完成動作
            ClientData.Instance.Socket_SupportWeaponMaterial -= this.Socket_SupportWeaponMaterial;

            // 關掉附屬的面板
            m_WeaponMaterialMemberPanel.Hide();
        }
        #endregion

        #region implements IEnhancedScrollerDelegate
        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return mOthers.Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // Every row is a fixed 160 units, and Refresh relies on this to work out the total
            // content height.
            return 160f;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            // The cell is either recycled or new from InstantiateCellView; dataIndex is set again
            // each time because a reused cell may have shown another row.
            WeaponMaterialRequestCell cellView = scroller.GetCellView(m_Prefab) as WeaponMaterialRequestCell;
            cellView.dataIndex = dataIndex;
            cellView.InitIconLoader(mIconLoaderMonoBehaviour);
            cellView.UpdateCell(mOthers[dataIndex]);

            return cellView;
        }

        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            WeaponMaterialRequestCell cell = UnityEngine.Object.Instantiate(prefab).GetComponent<WeaponMaterialRequestCell>();
            cell.InitIconLoader(mIconLoaderMonoBehaviour);

            // Subscribed once per created cell, so recycling never stacks handlers. The stored
            // index is used by the failure path and by Refresh's scroll jump.
            cell.OnSupportButtonClicked += (dataIndex, data) =>
            {
                this.mSelectedIndex = dataIndex;
                FriendUtility.SupportWeaponMaterial(data.UId);
            };

            return cell;
        }

        private void Socket_SupportWeaponMaterial(int result, string msg, WeaponMaterialRequestData self, List<WeaponMaterialRequestData> others, string supportFUID, List<object> rewards)
        {
            // The loading modal is closed for every result, success or not.
            LobbyModal.Instance.LoadingModal.Hide();
            if (result == 1)    // 完成支援
            {
                this.mSelf = self;
                this.UpdateMySelf();

                WeaponMaterialRequestCell supportTarget = null;
                // 更新 others 的名單
                try
                {
                    // Only active cells under the scroller are visited; each cell holds the same
                    // object as its mOthers entry, so updating cell.RequestData also updates the
                    // list.
                    var thisCells = this.m_EnhancedScroller.GetComponentsInChildren<WeaponMaterialRequestCell>();
                    foreach (var cell in thisCells)
                    {
                        // 直接找自己被支援的道具
                        if (cell.RequestData.UId == supportFUID)
                        {
                            // This row's owner is the one just supported, so it becomes the origin
                            // of the reward animation.
                            supportTarget = cell;
                        }
                        // 找找看還有自己知道的人
                        var target = others.Find(i => i.UId == cell.RequestData.UId);
                        if (target != null)
                        {
                            // Counts are copied from the reply into the entry this row already
                            // holds.
                            cell.RequestData.UpdateAmount(target);
                        }
                        else
                        {   // 如果不知道這個人，則設為完工(手動支援的時候，一定是
                            // A row whose owner is absent from the reply is shown as finished.
                            cell.RequestData.MarkAsComplete();
                        }
                    }
                    // 刷新面板
                    this.m_EnhancedScroller.RefreshActiveCellViews();
                }
                catch
                {
                    // Any exception during the walk skips the scroller refresh, but the reward
                    // step below still runs with whatever target was found.
                    DebugHelper.LogWarning("search support target failed");
                }

                // 獎勵派送畫面
                if (supportTarget != null)
                {
                    LobbyModal.Instance.WeaponMaterialRequestReward.ShowRewards(supportTarget, rewards);
                }
            }
            else
            {   // 失敗
                // The list may have shrunk since the click, leaving mSelectedIndex out of range; 0
                // is then passed in place of Support[1].
                if (mSelectedIndex < mOthers.Count)
                {
                    ErrorHandler.ShowError(msg, mOthers[mSelectedIndex].Support[1]);
                }
                else
                {
                    ErrorHandler.ShowError(msg, 0);
                }

                // 太多人支援 or 這個玩家沒有請求道具
                if (msg == "E0212" || msg == "E0209")
                {
                    // Asks the server for the whole request list again.
                    FriendUtility.GetWeaponMaterialRequestList();
                }
            }
        }


        #endregion

        // 點按請求支援
        private void AskButton_Clicked()
        {
            // Does nothing when no own data is loaded or the player already has an open request
            // (ItemId set).
            if (mSelf == null || !string.IsNullOrEmpty(mSelf.ItemId)) { return; }
            // A positive Until blocks asking, so the hint is shown in place of the member panel.
            if (mSelf.Until > 0)
            {   // 封鎖裡面
                HintPanel.Show(string.Empty, Localization.Get("好友求碎片/訊息8", "今日不可再次要求支援"), HintPanel.ButtonType.確認);
            }
            else
            {   // 可以索取
                m_WeaponMaterialMemberPanel.Show();
            }
        }

        // 負責視窗初始化的動作
        public void AssignIconLoaderBehaviour(MonoBehaviour monoBehaviour)
        {
            // Must run before the scroller creates cells, because each cell builds its loader only
            // once, from the first behaviour it gets.
            mIconLoaderMonoBehaviour = monoBehaviour;
            m_MySelf.InitIconLoader(monoBehaviour);
        }

        public void SetData(WeaponMaterialRequestData self, List<WeaponMaterialRequestData> others)
        {
            mSelf = self;
            // Sorts the caller's list in place by the element type's ordering, then copies it into
            // mOthers; nothing is redrawn until Refresh.
            others.Sort();
            mOthers.Clear();
            for (int i = 0; i < others.Count; i++)
            {
                mOthers.Add(others[i]);
            }
        }

        public void Refresh(bool keepScrollPosition)
        {
            UpdateMySelf();
            this.m_NoDataText.enabled = mOthers.Count == 0;
            // 保留計算部分
            m_EnhancedScroller.ReloadData();
            // 手動更新，取代 data changed
            if (keepScrollPosition)
            {
                // Example: 5 rows give 5 × 160 = 800, so with a 600 viewport the list jumps back
                // to mSelectedIndex; 3 rows (480) fit, and no jump is made.
                float size = GetCellViewSize(m_EnhancedScroller, 0);
                float thisTotalSize = size * mOthers.Count;
                if(thisTotalSize > m_EnhancedScroller.ScrollRectSize)
                {
                    m_EnhancedScroller.JumpToDataIndex(mSelectedIndex);
                }
            }
        }

        private void UpdateMySelf()
        {
            if (m_MySelf == null) { return; }

            m_MySelf.UpdateCell(mSelf);
            // 請求碎片部分
            this.m_AskButton.interactable = string.IsNullOrEmpty(mSelf.ItemId);
            this.m_AskButton.targetGraphic.color = (mSelf.Until > 0) ? Color.gray : Color.white;

            if (string.IsNullOrEmpty(mSelf.ItemId))
            {
                // UpdateCell hid the icon because the item id is empty; it is turned back on here
                // to show the reference picture as a prompt to ask.
                m_MySelf.Icon.enabled = true;
                m_MySelf.Icon.texture = m_ReferenceImage_AskForItem;
            }
        }
    }
}
