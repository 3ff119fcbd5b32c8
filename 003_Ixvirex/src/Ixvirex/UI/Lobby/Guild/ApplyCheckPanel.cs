/*
 * Shows a scrolling list of guild join applications and lets each row accept or refuse the
 * applicant by sending a guild command with that row's Fuid. From Awake until OnDestroy the panel
 * acts as the scroller's delegate. The scroller asks it for a row count, a fixed row height and
 * cell views built from mDisplayData. Show enables the canvas and scroll rect, jumps to the top,
 * reloads the rows and registers the global back action. Hide undoes these steps, and the back
 * action also runs HideCallback.
 */
using EnhancedUI.EnhancedScroller;
using Ixvirex.LobbyUI;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Guild
{
    /// <summary>
    /// 申請審查清單 (管理者)
    /// </summary>
    public class ApplyCheckPanel : PanelEx, IEnhancedScrollerDelegate
    {
        [SerializeField]
        private EnhancedScroller m_EnhancedScroller;

        [SerializeField]
        private EnhancedScrollerCellView m_CellPrefab;

        /// <summary>
        /// Runs after the back action hides the panel. It starts as an empty lambda, so
        /// OnCloseClick can call it without a null check.
        /// </summary>
        public System.Action HideCallback = () =>
        {
        };

        private System.Collections.Generic.List<ApplyMemberData> mDisplayData
            = new System.Collections.Generic.List<ApplyMemberData>();

        /// <summary>
        /// Set from the first Show argument.
        /// </summary>
        private int mPreviousPage;

        protected override void Awake()
        {
            base.Awake();
            m_EnhancedScroller.Delegate = this;
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_EnhancedScroller.Delegate = null;

        }

        public override void Show(params object[] args)
        {
            base.Show();
            m_Canvas.enabled = true;

            mPreviousPage = ((System.Collections.IList)args).GetInt(0);

            if (m_EnhancedScroller.ScrollRect != null)
            {
                m_EnhancedScroller.ScrollRect.enabled = true;
            }

            // In a Unity ScrollRect a vertical normalized position of 1 is the top, so each Show
            // starts at the first row before the rows are reloaded.
            m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 1.0f;
            m_EnhancedScroller.ReloadData();

            // Hide removes this same listener, so the back action only closes the panel while it
            // is shown.
            GlobalBack.AddListener(OnCloseClick);

        }

        public override void Hide()
        {
            base.Hide();
            m_Canvas.enabled = false;

            if (m_EnhancedScroller.ScrollRect != null)
            {
                m_EnhancedScroller.ScrollRect.enabled = false;
            }

            GlobalBack.RemoveListener(OnCloseClick);
        }

        private void CellAcceptButton_OnClick(ApplyMemberData _data)
        {
            GuildUtility.GuildMemberApply(_data.Fuid);
        }

        private void CellRejectButton_OnClick(ApplyMemberData _data)
        {
            GuildUtility.GuildMemberRefuse(_data.Fuid);
        }
        private void OnCloseClick()
        {
            Hide();
            HideCallback();
        }

        #region EnhancedScroller Handlers

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return mDisplayData.Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // Every row is 160 units high, so the scroller lays out rows without measuring them.
            return 160f;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            // The scroller reuses a recycled view when it has one and otherwise calls
            // InstantiateCellView. A reused view keeps its button subscriptions, and only its data
            // is replaced here.
            ApplyInfoCell cellView = scroller.GetCellView(m_CellPrefab) as ApplyInfoCell;
            cellView.dataIndex = dataIndex;

            cellView.UpdateCell(mDisplayData[dataIndex]);

            return cellView;
        }
        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            // Button events are wired once for each created cell rather than in GetCellView, so a
            // recycled cell does not gain another handler each time it is shown.
            var cell = Object.Instantiate(prefab).GetComponent<ApplyInfoCell>();

            cell.AgreeButtonClicked += CellAcceptButton_OnClick;
            cell.DisagreeButtonClicked += CellRejectButton_OnClick;

            return cell;
        }
        #endregion
    }
}
