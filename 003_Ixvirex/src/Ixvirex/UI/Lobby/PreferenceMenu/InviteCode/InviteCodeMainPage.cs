/*
 * Main invite page that shows the player's code, invite progress and a fixed set of reward slots,
 * filled whenever the shared InviteCodeModel reports a reply. Awake blanks the texts and hides
 * every slot until then. The Line button sends the model's invite message.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.PreferenceMenu.InviteCode
{
	public class InviteCodeMainPage : MonoBehaviour
	{
		[SerializeField]
		private GameObject m_Root;
		[SerializeField]
		private Text m_MyInviteCode;
		[SerializeField]
		private Text m_Progressing;
		[SerializeField]
		private Image m_ProgressingBar;
		[SerializeField]
		private InviteCodeReward[] m_Rewards = new InviteCodeReward[0];
		[SerializeField]
		private Button m_LineButton;
		[SerializeField]
		private Text m_InviteCodeTitle;
		[SerializeField]
		private Text m_RewardTitle;
		[SerializeField]
		private Text m_LineButtonTitle;
		private InviteCodeModel mModel;

		private void Awake()
		{
			mModel = InviteCodeModel.Instance;
			mModel.Event_GetInviteCodeInfo += Event_GetInviteCodeInfo;
			m_LineButton.onClick.AddListener(OnLineButton_Click);
			m_InviteCodeTitle.text = Localization.Get("介面文字/我的邀請碼");
			m_RewardTitle.text = Localization.Get("介面文字/邀請獎勵");
			m_LineButtonTitle.text = Localization.Get("介面文字/line邀請");
			m_Progressing.text = string.Empty;
			for (int i = 0; i < m_Rewards.Length; i++)
			{
				m_Rewards[i].Hide();
			}
			m_MyInviteCode.text = string.Empty;
		}

		private void OnDestroy()
		{
			mModel.Event_GetInviteCodeInfo -= Event_GetInviteCodeInfo;
			m_LineButton.onClick.RemoveListener(OnLineButton_Click);
		}

		public void Show()
		{
			m_Root.SetActive(true);
		}

		public void Hide()
		{
			m_Root.SetActive(false);
		}

		private void OnLineButton_Click()
		{
			LineHelper.CheckAndSend(mModel.LineInviteMessage);
		}

		private void Event_GetInviteCodeInfo(bool _result)
		{
			// Runs on failed replies too: it hides the loading modal and shows whatever the model
			// still holds.
			LobbyModal.Instance.LoadingModal.Hide();
			m_MyInviteCode.text = mModel.InviteCode;
			m_Progressing.text = string.Format(Localization.Get("介面文字/邀請進度"), mModel.CurrentProgress, mModel.TotalProgress);
			// Example: 3 of 10 invites fills 0.3 of the bar. A total of 0 leaves the bar empty
			// instead of dividing by zero.
			m_ProgressingBar.fillAmount = mModel.TotalProgress > 0 ? (float)mModel.CurrentProgress / (float)mModel.TotalProgress : 0;
			var allRewards = mModel.Rewards;
			int dynamicCount = allRewards.Count;
			// Slots past the reward count are hidden, and rewards beyond the slot count are not
			// shown.
			for (int i = 0; i < m_Rewards.Length; i++)
			{
				var unit = m_Rewards[i];
				if (i < dynamicCount)
				{
					unit.Show(allRewards[i]);
				}
				else
				{
					unit.Hide();
				}
			}
		}
	}
}
