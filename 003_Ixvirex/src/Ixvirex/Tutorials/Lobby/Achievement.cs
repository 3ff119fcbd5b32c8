/*
 * Shows a tutorial mock-up of one achievement built from mission row 59300: title, description,
 * reward requirement and a progress of zero toward the row's target. The mission icon is loaded
 * through an IconLoader that Awake creates before OnEnable uses it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tutorials.Lobby
{
    public class Achievement : MonoBehaviour
    {
        [SerializeField]
        private Text m_PageTitle = null;
        [SerializeField]
        private Text m_Title = null;
        [SerializeField]
        private Text m_Description = null;
        [SerializeField]
        private Text m_Require = null;
        [SerializeField]
        private Text m_ButtonTitle = null;
        [SerializeField]
        private Text m_Progress = null;
        [SerializeField]
        private RawImage m_Icon = null;

        private IconLoader mIconLoader = null;

        #region Unity methods

        private void Awake()
        {
            mIconLoader = new IconLoader(m_Icon, this, IconLoadPreAction.Default);
        }

        private void OnEnable()
        {
            var table = Data.Mission["59300"];
            var reward = this.GetReward(table);

            m_PageTitle.text = Localization.Get("標題/成就");
            m_Title.text = Localization.Get("任務名稱/59300");
            m_Description.text = Localization.Get("任務tip/59300");
            // The reward name comes from GetReward and the amount from the row's first reward
            // quantity; the progress counter below always starts at 0.
            m_Require.text = string.Format(Localization.Get("任務獎勵/01"), reward, table.數量1);
            m_ButtonTitle.text = Localization.Get("任務/介面訊息14");
            m_Progress.text = string.Format("0/{0}", table.任務參數1);
            mIconLoader.Load(string.Format("pic/mission/{0}", table.ICON圖號), string.Empty);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Chooses a localized reward name from the first reward type. Diamonds and gold use fixed
        /// keys, items and guns use the item-name lookup with the reward parameter, and any other
        /// type gives an empty string.
        /// </summary>
        private string GetReward(Data_Mission _table)
        {
            switch ((RewardType)_table.獎勵類型1)
            {
                case RewardType.Diamond:
                    return Localization.Get("任務獎勵/04");
                case RewardType.Gold:
                    return Localization.Get("任務獎勵/03");
                case RewardType.Item:
                case RewardType.Gun:
                    return Localization.Get("道具名稱/", _table.獎勵參數1);
            }

            return string.Empty;
        }

        #endregion
    }
}
