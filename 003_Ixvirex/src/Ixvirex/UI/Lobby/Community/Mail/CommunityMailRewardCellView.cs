/*
 * Displays one mail reward as an icon, a name and an "x" count. SetReward first clears the three
 * kind flags, then maps the reward id. Three fixed ids get names that Start has localized, and
 * they use the id itself as the icon name. Any other id is looked up in item data for its icon,
 * localized name and chest flag. The icon path is then loaded through the IconLoader that Start
 * creates, so SetReward depends on Start having run first.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Community.Mail {

    public sealed class CommunityMailRewardCellView : EnhancedScrollerCellView {
        [SerializeField]
        private RawImage m_RewardIcon = null;
        [SerializeField]
        private Text m_RewardCount = null;
        [SerializeField]
        private Text m_RewardName = null;

        /// <summary>
        /// 獎勵名稱
        /// </summary>
        private string mDiamondName = string.Empty;
        private string mStaminaName = string.Empty;
        private string mMoneyName = string.Empty;

        #region IsGold

        /// <summary>
        /// True only when SetReward got the "gamoney" id.
        /// </summary>
        public bool IsGold {
            get; private set;
        }

        #endregion

        #region IsDiamond

        /// <summary>
        /// True only when SetReward got the "diamond" id.
        /// </summary>
        public bool IsDiamond {
            get; private set;
        }

        #endregion

        #region IsChest

        /// <summary>
        /// True only for an item reward whose 道具類別 value is 5.
        /// </summary>
        public bool IsChest {
            get; private set;
        }

        #endregion

        private IconLoader mIconLoader;

        private void Start() {
            // The loader and the three fixed names are set here, so they are not ready before
            // Start runs.
            mIconLoader = new IconLoader(m_RewardIcon, this, IconLoadPreAction.Default);

            mDiamondName = Localization.Get("任務獎勵/04");
            mStaminaName = Localization.Get("任務獎勵/05");
            mMoneyName = Localization.Get("任務獎勵/03");
        }

        // 收到郵件
        public void SetReward(MailData.RewardInfo info) {

            // Cleared on every call, so a reused cell keeps no flag from its previous reward.
            IsGold = false;
            IsDiamond = false;
            IsChest = false;

            // The icon name defaults to the id itself; only item rewards replace it.
            string iconFileName = info.Id;

            switch (info.Id) {
                case "diamond":
                    // 寶石
                    SetRewardName(mDiamondName);
                    IsDiamond = true;
                    break;
                // Stamina sets a name but no flag.
                case "stamina":
                    // 生命力
                    SetRewardName(mStaminaName);
                    break;
                case "gamoney":
                    // 金幣
                    SetRewardName(mMoneyName);
                    IsGold = true;
                    break;
                default:
                    Data_Item row;
                    // If the item lookup fails, the name is blank and the icon name stays the raw
                    // id.
                    if (info.TryGetItemData(out row) == true) {
                        iconFileName = row.ICON圖號;
                        SetRewardName(Localization.Get("道具名稱/" + info.Id));
                        IsChest = (row.道具類別 == 5);
                    } else {
                        // 出現問題
                        SetRewardName(string.Empty);
                    }
                    break;
            }

            var path = "pic/item/" + Ixvirex.Lobby.GetItemFileName(iconFileName);
            mIconLoader.Load(path, string.Empty);
            // For example, a count of 250 shows as "x250".
            m_RewardCount.text = "x" + info.Count;
        }

        private void SetRewardName(string _name) {
            // The name text is optional; without it, only the icon and the count update.
            if (m_RewardName != null) {
                m_RewardName.text = _name;
            }
        }

        /// <summary>
        /// Left empty; the cell is filled only through SetReward.
        /// </summary>
        public override void RefreshCellView() {
        }
    }
}
