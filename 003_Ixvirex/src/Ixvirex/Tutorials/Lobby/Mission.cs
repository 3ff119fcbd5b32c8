/*
 * Fills a mission page's title and its four title-and-description pairs with localized strings
 * each time the page is enabled. The page does nothing else.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tutorials.Lobby
{
    public class Mission : MonoBehaviour
    {
        [SerializeField] private Text m_PageTitle;
        [SerializeField] private Text m_DailyMissionTitle;
        [SerializeField] private Text m_DailyMissionDescription;
        [SerializeField] private Text m_DailyLoginTitle;
        [SerializeField] private Text m_DailyLoginDescription;
        [SerializeField] private Text m_AchievementTitle;
        [SerializeField] private Text m_AchievementDescription;
        [SerializeField] private Text m_ExtraTitle;
        [SerializeField] private Text m_ExtraDescription;

        #region MONOBEHAVIOUR

        /// <summary>
        /// Calls SetData on every enable, so the texts are fetched again from Localization each
        /// time the page is shown.
        /// </summary>
        private void OnEnable()
        {
            SetData();
        }

        #endregion

        #region PRIVATE

        /// <summary>
        /// Each text field takes exactly one fixed localization key. Because the keys are not
        /// numbered in display order, check each field's key before reordering.
        /// </summary>
        private void SetData()
        {
            m_PageTitle.text = Localization.Get("標題/任務");
            m_DailyMissionTitle.text = Localization.Get("任務/介面訊息04");
            m_DailyMissionDescription.text = Localization.Get("任務/介面訊息05");
            m_DailyLoginTitle.text = Localization.Get("任務/介面訊息02");
            m_DailyLoginDescription.text = Localization.Get("任務/介面訊息03");
            m_AchievementTitle.text = Localization.Get("任務/介面訊息06");
            m_AchievementDescription.text = Localization.Get("任務/介面訊息07");
            m_ExtraTitle.text = Localization.Get("任務/介面訊息08");
            m_ExtraDescription.text = Localization.Get("任務/介面訊息09");
        }

        #endregion
    }
}
