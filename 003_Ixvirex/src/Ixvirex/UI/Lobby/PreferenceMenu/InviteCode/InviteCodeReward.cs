/*
 * One reward slot. Show fills the required-invite text, a quantity such as x5, the completed mark,
 * a background chosen by item ID and an icon loaded from pic/item. It also remembers the item ID
 * so a click opens the item detail dialog for it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.PreferenceMenu.InviteCode
{
	public class InviteCodeReward : MonoBehaviour
	{
		[SerializeField]
		private GameObject m_Root;
		[SerializeField]
		private Button m_Button;
		[SerializeField]
		private Image m_Background;
		[SerializeField]
		private RawImage m_Item;
		[SerializeField]
		private Text m_Rank;
		[SerializeField]
		private Text m_Count;
		[SerializeField]
		private GameObject m_CompletedMark;
		private string mCurrentItemID;

		private void Awake()
		{
			m_Button.onClick.AddListener(OnButton_Click);
		}

		private void OnDestroy()
		{
			m_Button.onClick.RemoveListener(OnButton_Click);
		}

		public void Show(InviteCodeRewardData _data)
		{
			mCurrentItemID = _data.ItemID;
			m_Root.SetActive(true);
			m_Rank.text = string.Format(Localization.Get("介面文字/邀請進度2"), _data.RequireTimes);
			m_Count.text = string.Format("x{0}", _data.Count);
			m_CompletedMark.SetActive(_data.IsCompleted);
			m_Background.sprite = Ixvirex.Lobby.GetBGRankSprite(_data.ItemID);
			string imagePath = string.Format("pic/item/{0}", Ixvirex.Lobby.GetItemFileName(_data.ItemID));
			AssetManUtility.SetIconFromBundle(m_Item, imagePath);
		}

		public void Hide()
		{
			// Because the ID is cleared, a click after Hide opens the dialog with an empty ID.
			mCurrentItemID = string.Empty;
			m_Root.SetActive(false);
		}

		private void OnButton_Click()
		{
			LobbyModal.Instance.ItemDetailDialog.Show(mCurrentItemID);
		}
	}
}
