/*
 * Lists received rewards in an EnhancedScroller, five to a row, and acts as the scroller's
 * delegate. Show takes an IList<IRewardItem> from args[0], reloads the rows and scrolls to the
 * top. When the opening tween finishes playing forwards, each diamond or gold reward on a row
 * starts a coroutine that plays LobbyModal's GuidingLightTween from that slot's position. Hide
 * closes that tween if it was started, sends a use_item request for the first reward of Type 5,
 * reports whether one was sent, and clears the failure callback.
 */
namespace Ixvirex.UI.Lobby
{
    using EnhancedUI.EnhancedScroller;

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    using Store.ItemBox;
    using Store.ItemBox.LuckyBag;

    public class RewardItemsModal : FullScreenDialog, IEnhancedScrollerDelegate
    {
        /// <summary>
        /// This is a one-shot callback. It is attached to the use_item request sent by Hide and
        /// cleared at the end of every Hide that has data.
        /// </summary>
        public Action Event_UsedItemFailed;
        /// <summary>
        /// Called on every Hide that has data. It is true only when a Type 5 reward was found and
        /// sent.
        /// </summary>
        public Action<bool> Event_HasAnotherChest;

        [SerializeField]
        private Text m_TitleText = default;
        [SerializeField]
        private RewardItemCell m_ItemCellPrefab = default;
        [SerializeField]
        private EnhancedScroller m_ItemScroller = default;

        private RectTransform mRootRectTrans;
        private IList<IRewardItem> mData;

        /// <summary>
        /// Every row the scroller has created, kept for CheckData. Rows are added but never
        /// removed.
        /// </summary>
        private List<RewardItemCell> mCellList = new List<RewardItemCell>();
        /// <summary>
        /// A single scratch buffer for one row's five rewards, reused for each row the scroller
        /// requests.
        /// </summary>
        private IRewardItem[] mViewDatas = new IRewardItem[5];

        /// <summary>
        /// Set by the coroutine once a tween has been started, so that Hide closes the tween only
        /// in that case and then resets the flag.
        /// </summary>
        private bool mReceivedTween = false;

        protected override void Awake()
        {
            base.Awake();

            // The canvas's transform is the space that slot positions are converted into for the
            // tween.
            this.mRootRectTrans = this.m_Canvas.GetComponent<RectTransform>();
            // CheckData runs from this tween-end hook. OnDestroy removes the hook.
            this.mShowTween.Event_OnTweenEnd += this.OnPageTweenEnd;
            this.m_ItemScroller.Delegate = this;
            this.m_TitleText.text = Localization.Get("介面文字/領取");
            this.m_ConfirmTitle.text = Localization.Get("介面文字/確認");
        }

        protected override void OnDestroy()
        {
            this.mShowTween.Event_OnTweenEnd -= this.OnPageTweenEnd;

            base.OnDestroy();
        }

        public override void Show(params object[] args)
        {
            // Any exception, such as args[0] not being an IList<IRewardItem>, is logged instead of
            // thrown, which can leave the dialog shown with stale rows.
            try
            {
                base.Show(args);
                this.mData = (IList<IRewardItem>)args[0];
                this.m_ItemScroller.ReloadData();

                // A vertical normalized position of 1 is the top of the scroll view.
                this.m_ItemScroller.ScrollRect.verticalNormalizedPosition = 1f;
            }
            catch (Exception ex)
            {
                DebugHelper.LogException(ex);
            }
        }

        public override void Hide()
        {
            if (this.mReceivedTween)
            {
                this.mReceivedTween = false;
                if (LobbyModal.IsExists)
                {
                    if (LobbyModal.Instance.GuidingLightTween != null)
                    {
                        LobbyModal.Instance.GuidingLightTween.Close();
                    }
                }
            }
        
            // Without data, no request is sent and Event_HasAnotherChest is not called.
            if (this.mData == null)
            {
                base.Hide();
                return;
            }

            bool hasAnotherChest = false;
            for (int i = 0; i < this.mData.Count; i++)
            {
                var data = this.mData[i];
                // Only the first Type 5 reward is sent. The loop stops after it.
                if (data.Type == 5)
                {
                    var sendData = new LuckyBagData();
                    sendData.id = data.BackPackID;

                    var json = JsonTools.ToJson(sendData);
                    var req = string.Format("use_item {0}", json);
                    var request = SocketRequestFactory.Create(SocketReqMode.Default, req);
                    if (this.Event_UsedItemFailed != null)
                    {
                        // The callback is attached only when one was supplied, and it is cleared
                        // just below regardless.
                        request.SetCallBack(this.Event_UsedItemFailed);
                    }

                    request.Send();
                    
                    hasAnotherChest = true;
                    break;
                }
            }

            if (this.Event_HasAnotherChest != null)
            {
                this.Event_HasAnotherChest(hasAnotherChest);
            }

            this.Event_UsedItemFailed = null;

            base.Hide();
        }

        private void CheckData()
        {
            for (int i = 0; i < this.mCellList.Count; i++)
            {
                var cell = this.mCellList[i];
                var rewardRowData = cell.CellDataList;
                var cellViewList = cell.CellViewList;

                for (int j = 0; j < rewardRowData.Length; j++)
                {
                    var data = rewardRowData[j];
                    if (data == null)
                    {
                        continue;
                    }

                    // Only diamond and gold rewards get a tween. It counts from the current
                    // balance minus the reward up to the current balance, so a balance of 1500
                    // with a 500 reward runs from 1000 to 1500.
                    var type = ClientData.Instance.GetRewardType(data.Id);
                    if (type == RewardType.Diamond || type == RewardType.Gold)
                    {
                        var endNum = this.GetEndCount(type);
                        var startNum = endNum - data.Count;

                        base.StartCoroutine(this.DelayToPlayTween(type, cellViewList[j].RootRectTrans, startNum, endNum));
                    }
                }
            }
        }

        private int GetEndCount(RewardType _type)
        {
            if (_type == RewardType.Diamond)
            {
                return ClientData.Instance.Diamond;
            }

            return ClientData.Instance.Gold;
        }

        private IEnumerator DelayToPlayTween(RewardType _type, RectTransform _cell, int _startValue, int _endValue)
        {
            // Waiting until the end of the frame means the slot's position is read after this
            // frame has rendered.
            yield return new WaitForEndOfFrame();
            this.mReceivedTween = true;

            if (LobbyModal.IsExists)
            {
                if (LobbyModal.Instance.GuidingLightTween != null)
                {
                    LobbyModal.Instance.GuidingLightTween.Play(_type, ConvertCellAnchorPosition(_cell), _startValue, _endValue, false, null);
                }
            }
        }

        private Vector2 ConvertCellAnchorPosition(RectTransform _target)
        {
            // Converts the slot's world position into the canvas root's local space, which is the
            // space passed to the tween.
            return this.mRootRectTrans.InverseTransformPoint(_target.position);
        }

        #region IEnhancedScrollerDelegate implementation

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            // Rows of five, rounded up: 12 rewards give 2 + 1 = 3 rows, and 0 rewards (or none yet) give 0 rows.
            if (this.mData == null) return 0;
            return (this.mData.Count / 5) + (this.mData.Count % 5 > 0 ? 1 : 0);
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // Every row has the same fixed height of 398.
            return 398f;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            var cellView = scroller.GetCellView(this.m_ItemCellPrefab).GetComponent<RewardItemCell>();
            
            //dataIndex是模版定義的
            dataIndex = dataIndex * 5;
            // The row index is multiplied by five to find its first reward, and the buffer is
            // filled with nulls past the end. For example, with 12 rewards, row 2 starts at index
            // 10, takes rewards 10 and 11, and fills the last three slots with null, which hides
            // them.
            this.mViewDatas[0] = this.mData[dataIndex];
            for(int i = 1; i < 5; i++)
            {
                dataIndex++;
                this.mViewDatas[i] = dataIndex < this.mData.Count ? this.mData[dataIndex] : null;
            }

            // Only the first call for each slot creates a loader, so rows reused by the scroller
            // are not re-initialised.
            cellView.InitIconLoader(this);
            cellView.UpdateData(this.mViewDatas);

            return cellView;
        }

        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            // The row is built from m_ItemCellPrefab rather than the prefab argument, and it is
            // recorded once in mCellList so CheckData can find it.
            var cellView = Instantiate(this.m_ItemCellPrefab).GetComponent<RewardItemCell>();
            if (!this.mCellList.Contains(cellView))
            {
                this.mCellList.Add(cellView);
            }
            
            return cellView;
        }

        #endregion

        private void OnPageTweenEnd()
        {
            // A backwards play is the closing tween, and it should not trigger reward tweens.
            if (this.mShowTween.IsBackwards)
            {
                return;
            }

            // The reward tweens need LobbyModal's tween, so CheckData is skipped when no
            // LobbyModal exists.
            if (LobbyModal.IsExists)
            {
                this.CheckData();
            }
        }
    }
}
