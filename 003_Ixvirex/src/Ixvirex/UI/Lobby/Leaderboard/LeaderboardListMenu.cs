/*
 * Drives the rank-group page dots and the previous/next arrows of the leaderboard. Arrow clicks
 * are only forwarded to LeaderboardEventDispatcher. The owner then calls ChangeGroup to light the
 * dot for the new group and to enable or disable the arrows.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Leaderboard
{
    public class LeaderboardListMenu : MonoBehaviour
    {
        [SerializeField]
        private Button m_PreviousButton;
        [SerializeField]
        private Button m_NextButton;
        [SerializeField]
        private Image[] m_MenuIconList;

        private void Awake()
        {
            m_PreviousButton.onClick.AddListener(OnClick_Previous);
            m_NextButton.onClick.AddListener(OnClick_NextButton);

            ChangeGroup(RankGroupType.None);
        }

        private void OnDestroy()
        {
            m_PreviousButton.onClick.RemoveListener(OnClick_Previous);
            m_NextButton.onClick.RemoveListener(OnClick_NextButton);
        }

        public void ChangeGroup(RankGroupType _group)
        {
            int groupType = (int)_group;
            for(int i = 0; i < m_MenuIconList.Length; i++)
            {
                Image pageImage = m_MenuIconList[i];

                // Dots are matched by position: dot i lights when the group's integer value is i +
                // 1. Value 1 lights the first dot, and value 0 lights none.
                if (i + 1 == groupType)
                {
                    Ixvirex.Lobby.SetBannerPageOn(pageImage);
                }
                else
                {
                    Ixvirex.Lobby.SetBannerPageOff(pageImage);
                }
            }

            // Previous is disabled at value 0 or Bronze, and Next at value 0 or Diamond, so these
            // act as the ends of the range. A group value of 0 disables both arrows.
            m_PreviousButton.interactable = !((int)_group == 0 || _group == RankGroupType.Bronze);
            m_NextButton.interactable = !((int)_group == 0 || _group == RankGroupType.Diamond);
        }

        private void OnClick_Previous()
        {
            LeaderboardEventDispatcher.OnPreviousRankGroupPage();
        }

        private void OnClick_NextButton()
        {
            LeaderboardEventDispatcher.OnNextRankGroupPage();
        }
    }
}
