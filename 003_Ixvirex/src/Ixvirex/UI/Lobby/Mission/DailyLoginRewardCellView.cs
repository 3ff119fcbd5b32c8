/*
 * Draws one day of the check-in list: the reward icon, an amount or remaining-time label, the day
 * number and a "got" overlay. Clicks are forwarded to OnClickDailyLogin. Init must run before
 * RefreshState or RefreshForLobby, since both load the icon through the IconLoader made there. The
 * owner can add a border animation and a "got" Animator at runtime; the end of the got clip calls
 * GotAnimEnd, which waits 0.3 seconds and then raises Event_GotAnimEnd.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Mission
{
	public sealed class DailyLoginRewardCellView : MonoBehaviour
	{ 
		[SerializeField] Image m_ItemBG;
		[SerializeField] RawImage m_ItemImage;
		[SerializeField] Button m_ClickButton;
		[SerializeField] Image m_ItemGotForeground;
		[SerializeField] Image m_ItemGotIcon;
		[SerializeField] Text m_DayText;
		[SerializeField] Text m_ItemCountText;
		[SerializeField] GameObject m_ItemTimeRoot;
		[SerializeField] Text m_ItemTimeText;
		[SerializeField] GameObject m_Border;

		int mIndex;
		AttendanceData mData;
		string mIconPath = string.Empty;
		IconLoader mIconLoader;
		Animator mGotAnim;
        UltraAnim mBorderAnim;

		public Action Event_GotAnimEnd;
		/// <summary>
		/// Starts as an empty delegate so a click with no subscriber still has something to call;
		/// OnDestroy restores the empty delegate.
		/// </summary>
		public UnityEngine.Events.UnityAction OnClickDailyLogin = () => { };
		void Awake()
		{
			m_ItemTimeRoot.SetActive(false);
			m_ClickButton.onClick.AddListener(OnClickDailyLoginButton);
		}
		void OnClickDailyLoginButton()
		{
			OnClickDailyLogin();
		}
		void OnDestroy()
		{
			OnClickDailyLogin = () => { };
			Event_GotAnimEnd = null;
			m_ClickButton.onClick.RemoveAllListeners();
		}
		public void AddGotAnim(RuntimeAnimatorController _gotAnim)
		{
			// The Animator is added at most once per cell, so later calls keep the first
			// controller.
			if (null == mGotAnim)
			{
				mGotAnim = gameObject.AddComponent<Animator>();
				mGotAnim.runtimeAnimatorController = _gotAnim;
				SetAnimEvent();
			}
		}
        public void AddBorderAnim(ScriptableObject _bordeAnim)
        {
            if (null == mBorderAnim)
            {
                mBorderAnim = m_Border.AddComponent<UltraAnim>();
                // The asset is cast with as, so anything that is not an UltraAnimFile is passed as
                // null.
                mBorderAnim.UpdateAnimFile(_bordeAnim as UltraAnimFile);
                mBorderAnim.enabled = true;
                // The border stays stopped until SetAsTodayPick(true) plays it.
                mBorderAnim.Stop();
            }
        }

		IEnumerator GotAnimEnd()
		{
			yield return new WaitForSeconds(0.3f);
			if (Event_GotAnimEnd != null)
			{
				Event_GotAnimEnd();
			}
		}
		public void Init(MonoBehaviour _mono)
		{
			if (mIconLoader == null)
			{
				mIconLoader = new IconLoader(m_ItemImage, _mono, IconLoadPreAction.Default);
			}
		}
		void SetAnimEvent()
		{
			// The end event goes only on the controller's first clip, at the clip's length so it
			// fires at the end. It is added only when the clip has no events, so running this
			// again for the same clip adds no second event.
			AnimationClip animation = mGotAnim.runtimeAnimatorController.animationClips[0];
			if (animation.events.Length == 0)
			{
				AnimationEvent gotAnimEvent = new AnimationEvent();
				gotAnimEvent.functionName = "GotAnimEnd";
				gotAnimEvent.time = animation.length;
				animation.AddEvent(gotAnimEvent);
			}
		}
		public void SetAttendanceData(int index,AttendanceData data)
		{
			mIndex = index;
			mData = data;
			switch (data.Type)
			{
				case RewardType.Gold:
				{
					mIconPath = string.Format("pic/item/item_002");
					SetItemCount(mData.Amount);
				}
				break;
				case RewardType.Diamond:
				{
					mIconPath = string.Format("pic/item/item_001");
					SetItemCount(mData.Amount);
				}
				break;
				case RewardType.Gun:
				{
					// Gun rewards show remaining time instead of an amount. They take the
					// background from 品級, while Item uses 品階類別.
					mIconPath = string.Format("pic/item/" + mData.RewardItem.ICON圖號);
					m_ItemBG.sprite = Ixvirex.Lobby.GetBGRankSprite(mData.RewardItem.品級);
					SetLeftTime();
				}
				break;
				case RewardType.Item:
				{
					mIconPath = string.Format("pic/item/" + mData.RewardItem.ICON圖號);
					m_ItemBG.sprite = Ixvirex.Lobby.GetBGRankSprite(mData.RewardItem.品階類別);
					SetItemCount(mData.Amount);
				}
				break;
			}
			// The stored index is zero-based, so index 0 is shown as day 1.
			m_DayText.text = string.Format(Localization.Get("任務/介面訊息01"), mIndex + 1);
		}
		void SetItemCount(int count)
		{
			m_ItemTimeRoot.SetActive(false);
			m_ItemCountText.enabled = true;
			m_ItemCountText.text = "x" + count;
		}
		void SetLeftTime()
		{
			// Permanent rewards return early and leave both labels unchanged.
			if (mData.IsForever)
			{
				return;
			}
			m_ItemCountText.enabled = false;
			m_ItemTimeRoot.SetActive(true);
			m_ItemTimeText.text = string.Format(Localization.Get("介面文字/武器期限2"), mData.RemainDays());
		}
        public void RefreshState()
        {
            mIconLoader.Load(mIconPath, string.Empty);

            // With a today index of 3, cells 0 to 2 show the got overlay, cell 3 plays its border
            // with no overlay, and later cells show neither.
            int todayIndex = ClientData.Instance.TodayLoginIndex;
            SetAsTodayPick(mIndex == todayIndex);
            SetAsAlreadyGot(mIndex < todayIndex);
        }
		public void PlayGotAnim()
		{
			// The overlay is turned on before the trigger, so it is visible while the animation
			// plays. A cell with no Animator only shows the overlay.
			m_ItemGotIcon.enabled = true;
			m_ItemGotForeground.enabled = true;
			if (null != mGotAnim)
			{	
                mGotAnim.SetTrigger("Play");
			}
		}
		public void SetAsTodayPick(bool value)
		{
			if (value)
			{
				m_ItemGotIcon.enabled = false;
				m_ItemGotForeground.enabled = false;

                if (null != mBorderAnim) { mBorderAnim.PlaySection("play", -1); }
			}
			else
			{
				if (null != mBorderAnim) { mBorderAnim.Stop(); }
			}
		}
		public void SetAsAlreadyGot(bool value)
		{
			m_ItemGotIcon.enabled = value;
			m_ItemGotForeground.enabled = value;
		}
		public void RefreshForLobby()
		{
			// Reloads only the icon and leaves the today and got state as they are.
			mIconLoader.Load(mIconPath, string.Empty);
		}
		public void SetIconPath(string _path)
		{
			mIconPath = _path;
		}

	}

}
