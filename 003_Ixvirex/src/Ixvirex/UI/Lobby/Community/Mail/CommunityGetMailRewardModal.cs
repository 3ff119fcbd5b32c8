/*
 * Shows the rewards just claimed from mail and animates currency gains. Show fills one cell per
 * reward from args[0] and hides the unused cells. For gold and diamond rewards it starts a tween,
 * one frame later, from the client's current balance to that balance plus the reward. A lone chest
 * reward closes the modal at once. The confirm button and the global back key both route to Hide,
 * which closes any tween, disables the canvas and drops the reward list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Community.Mail {
    public sealed class CommunityGetMailRewardModal : PanelEx {
        [SerializeField]
        private CanvasGroup m_CanvasGroup;
        [SerializeField]
        private CommunityMailRewardCellView[] m_RewardCells;
        [SerializeField]
        private Text m_HeaderText;
        [SerializeField]
        private Button m_ConfirmButton;
        [SerializeField]
        private Text m_ConfirmButtonText;

        private List<MailData.RewardInfo> mRewards;
        private RectTransform mRootRectTrans;
        /// <summary>
        /// True once a delayed tween has actually started. Hide closes the shared tween only then.
        /// </summary>
        private bool mShowReceivedTween;

        protected override void Awake() {
            base.Awake();
            // The canvas root is the reference space for reward cell positions passed to the
            // tween.
            mRootRectTrans = m_Canvas.GetComponent<RectTransform>();
            m_ConfirmButton.onClick.AddListener(OnClickConfirm);
        }
        
        protected override void OnEnable() {
            base.OnEnable();
            m_HeaderText.text = Localization.Get("系統訊息/領取成功");
            m_ConfirmButtonText.text = Localization.Get("介面文字/確認");
        }
        
        protected override void OnDestroy() {
            base.OnDestroy();
            m_ConfirmButton.onClick.RemoveListener(OnClickConfirm);
        }

        public override void Show(params object[] args) {
            m_Canvas.enabled = true;
            m_CanvasGroup.alpha = 1f;
            m_CanvasGroup.blocksRaycasts = true;

            GlobalBack.AddListener(OnClickConfirm);
            mShowReceivedTween = false;
            // Cells are matched to rewards by index, so the reward count must not exceed the
            // number of cells.
            mRewards = args[0] as List<MailData.RewardInfo>;
            int goldCount = 0;
            int diamondCount = 0;
            CommunityMailRewardCellView diamondCell = null;
            CommunityMailRewardCellView goldCell = null;
            for (int i = 0; i < mRewards.Count; i++) {
                MailData.RewardInfo info = mRewards[i];
                CommunityMailRewardCellView cell = m_RewardCells[i];
                cell.gameObject.SetActive(true);
                cell.SetReward(info);

                // If several gold or diamond entries exist, the last one's count and cell
                // overwrite the earlier ones.
                if (cell.IsGold) {
                    goldCount = info.Count;
                    goldCell = cell;
                }
                else if (cell.IsDiamond) {
                    diamondCount = info.Count;
                    diamondCell = cell;
                }
            }
            // A single chest reward hides right away, before unused cells are deactivated or any
            // tween is scheduled.
            if (mRewards.Count == 1 && m_RewardCells[0].IsChest) {
                Hide();
                return;
            }
            for (int i = mRewards.Count; i < m_RewardCells.Length; i++) {
                m_RewardCells[i].gameObject.SetActive(false);
            }
            if (goldCell != null) {
                // For example, a balance of 100 gold and a reward of 50 tweens from 100 to 150.
                int startValue = ClientData.Instance.Gold;
                StartCoroutine(DelayToPlayTween(RewardType.Gold, goldCell,
                    startValue, startValue + goldCount));
            }
            if (diamondCell != null) {
                int startValue = ClientData.Instance.Diamond;
                StartCoroutine(DelayToPlayTween(RewardType.Diamond, diamondCell,
                    startValue, startValue + diamondCount));
            }
        }

        private IEnumerator DelayToPlayTween(RewardType _type,
            CommunityMailRewardCellView _cell, int _startValue, int _endValue) {
            // Waits until the end of the frame so the newly activated cell has been laid out
            // before its position is read.
            yield return new WaitForEndOfFrame();
            mShowReceivedTween = true;
            LobbyModal.Instance.GuidingLightTween.Play(_type,
                ConvertCellAnchorPosition(_cell), _startValue, _endValue, false, null);
        }

        public override void Hide() {
            if (mShowReceivedTween) {
                mShowReceivedTween = false;
                LobbyModal.Instance.GuidingLightTween.Close();
            }

            m_Canvas.enabled = false;
            m_CanvasGroup.blocksRaycasts = false;
            m_CanvasGroup.alpha = 0f;
            mRewards = null;

            GlobalBack.RemoveListener(OnClickConfirm);
        }

        private void OnClickConfirm() {
            Hide();
        }

        private Vector2 ConvertCellAnchorPosition(CommunityMailRewardCellView _cell) {
            RectTransform cellRectTrans = _cell.GetComponent<RectTransform>();
            // Converts the cell's world position into the root rect's local space.
            return mRootRectTrans.InverseTransformPoint(cellRectTrans.position);
        }
    }
}
