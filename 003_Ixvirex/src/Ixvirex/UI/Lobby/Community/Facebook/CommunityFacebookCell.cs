/*
 * Draws one Facebook friend as a recycled scroller cell: name, picture, and either a "sent" label
 * or the coin reward with an invite toggle. UpdateCell stores the friend and redraws it. Clicks on
 * the toggle add the friend's Id to, or remove it from, FacebookInteract.Instance.mInviteList,
 * which is capped at ClientData's InviteCount. A missing picture is downloaded on a coroutine run
 * by the MonoBehaviour given to InitLoadMono, so that host must be set before RefreshCellView
 * meets a friend with no cached texture.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using UnityEngine.EventSystems;

namespace Ixvirex.UI.Lobby.Community.Facebook
{
	/// <summary>FB好友邀請Cell</summary>
	public class CommunityFacebookCell : EnhancedScrollerCellView
	{
		[UnityEngine.SerializeField] private Text m_FacebookNameText;
		[UnityEngine.SerializeField] private Toggle m_FriendInviteToggle;
		[UnityEngine.SerializeField] private RawImage m_FacebookImage;
		[UnityEngine.SerializeField] private Text m_FacebookInfoText;
		[UnityEngine.SerializeField] private RawImage m_Coin;

		/// <summary>
		/// Hosts the picture download coroutine and is set by the owning panel each time it hands
		/// out the cell.
		/// </summary>
		private MonoBehaviour mLoadMono = null;

		private FbFriendData mData;

		private void Awake()
		{
			m_FacebookInfoText.text = null;
		}

		private void Start()
		{
			// Needs an EventTrigger component already on the toggle, or trigger is null here; the
			// click handler reads isOn as it stands when the click arrives.
			EventTrigger trigger = m_FriendInviteToggle.GetComponent<EventTrigger>();
			EventTrigger.Entry ClickEvent = new EventTrigger.Entry();
			ClickEvent.eventID = EventTriggerType.PointerClick;
			ClickEvent.callback.AddListener((data) => { ToggleOnClicked((PointerEventData)data); });
			trigger.triggers.Add(ClickEvent);
		}

		private void OnDestroy()
		{

		}

		public void InitLoadMono(MonoBehaviour _mono)
		{
			this.mLoadMono = _mono;
		}

		/// <summary>更新Cell顯示</summary>
		public void UpdateCell(FbFriendData fbdata)
		{
			mData = fbdata;
			RefreshCellView();
		}

		private void ToggleOnClicked(PointerEventData data)
		{
			// When the list already holds InviteCount Ids, no new invite is accepted. For example,
			// with InviteCount 5 and 5 Ids listed, a sixth toggle that turned on is forced back
			// off, while a toggle turned off still drops its Id.
			if (FacebookInteract.Instance.mInviteList.Count == ClientData.Instance.FbData.InviteCount)
			{
				if (m_FriendInviteToggle.isOn)
				{
					m_FriendInviteToggle.isOn = false;
				}
				else if(FacebookInteract.Instance.mInviteList.Contains(mData.Id))
				{
					try
					{
						FacebookInteract.Instance.mInviteList.Remove(mData.Id);
					}
					catch { }
				}

				mData.mToggle = false;
			}
			else
			{
				if (m_FriendInviteToggle.isOn)
				{
					mData.mToggle = true;
					// Add does not check for an Id that is already listed.
					FacebookInteract.Instance.mInviteList.Add(mData.Id);
				}
				else
				{
					if (FacebookInteract.Instance.mInviteList.Contains(mData.Id))
					{
						try
						{
							FacebookInteract.Instance.mInviteList.Remove(mData.Id);
						}
						catch { }
					}

					mData.mToggle = false;
				}
			}
		}

		public override void RefreshCellView()
		{
			if (mData != null)
			{
				m_FacebookNameText.text = this.mData.Name;

				if (this.mData.Texture == null)
				{
					// With no cached texture the picture is fetched from the friend's Picture URL,
					// and DownloadProcess stores the result on the data for later redraws.
					mLoadMono.StartCoroutine(DownloadProcess(m_FacebookImage, this.mData.Picture));
				}
				else
				{
					m_FacebookImage.texture = mData.Texture;
				}

				// Sent friends hide the coin and lock the toggle off. Otherwise the toggle is
				// restored from the data, so a recycled cell shows this friend's choice and not
				// the previous one.
				if (mData.Send)
				{
					m_Coin.enabled = false;
					m_FacebookInfoText.text = Localization.Get("介面文字/FB寄發邀請");
					m_FriendInviteToggle.isOn = false;
					m_FriendInviteToggle.interactable = false;
				}
				else
				{
					m_Coin.enabled = true;
					m_FacebookInfoText.text = string.Format("+ {0}", ClientData.Instance.FbData.CoinCount);
					m_FriendInviteToggle.isOn = mData.Toggle;
					m_FriendInviteToggle.interactable = true;
				}
			}
		}

		private IEnumerator DownloadProcess(RawImage img, string url)
		{
			FbFriendData data = mData;
			// Polls once per frame until the request finishes.
			WWW www = new WWW(url);
			while (!www.isDone)
			{
				yield return null;
			}

			// The image is only assigned while the cell still shows the friend the download began
			// for.
			if (mData == data)
			{
				img.texture = www.texture;
			}
			// The friend is captured when the download starts, so the cached texture stays with
			// that friend and a reused cell keeps the newer friend's image.
			data.mTexture = www.texture;
		}
	}
}
