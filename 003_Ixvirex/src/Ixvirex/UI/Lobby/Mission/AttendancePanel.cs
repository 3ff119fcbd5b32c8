/*
 * Builds a day-by-day check-in list from ClientData.Instance.Attendances once in Awake and keeps
 * the cells in mDailyRewardList. It shows or hides the list through an optional tweener. Today's
 * cell, picked by ClientData.Instance.TodayLoginIndex, gets the border and "got" animations, and
 * the end of the "got" animation sends the daily_check_in request. Show refreshes every cell, then
 * plays today's animation if check-in is still available, or else marks today as already got.
 */
using System.Collections.Generic;
using Ixvirex.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Mission
{
	public sealed class AttendancePanel : PanelEx
	{
        [SerializeField] DailyLoginRewardCellView m_ItemCellPrefab;
		[SerializeField] CanvasGroup m_CanvasGroup;
		[SerializeField] GameObject m_AttendanceListRoot;

		[SerializeField] ScriptableObject m_BorderAnim;
        [SerializeField] RuntimeAnimatorController m_GotAnimController;

		LobbyPageTweener mShowTweener;
		List<DailyLoginRewardCellView> mDailyRewardList = new List<DailyLoginRewardCellView>();
        protected override void Awake()
        {
            base.Awake();
			SetAttendanceList();
			if (null != m_Canvas && null != m_CanvasGroup)
			{
				// The tweener exists only when both canvas references are set, which is why Show
				// and Hide check it for null.
				mShowTweener = LobbyPageTweener.CreateClassPanelTweener(m_Canvas, m_CanvasGroup, 0.4f);
				mShowTweener.Init();
			}
			m_AttendanceListRoot.SetActive(false);
		}
		/// <summary>
		/// 設定每日簽到項目
		/// </summary>
		void SetAttendanceList()
		{
			mDailyRewardList.Clear();
			// Attendance keys are one-based, so loop index i looks up key i+1. A missing key is
			// skipped and gets no cell.
			for(int i=0;i<ClientData.Instance.Attendances.Count;i++)
			{
				if(!ClientData.Instance.Attendances.ContainsKey(i+1))
				{
					continue;
				}
				GameObject nCell = m_ItemCellPrefab.gameObject.InstantiateTo(m_AttendanceListRoot);
				DailyLoginRewardCellView nCellView = nCell.GetComponent<DailyLoginRewardCellView>();
				AttendanceData attData = ClientData.Instance.Attendances[i + 1];
				nCellView.Init(this);
				nCellView.SetAttendanceData(i,attData);
				// attData is declared inside the loop, so each click handler captures its own
				// day's data.
				nCellView.OnClickDailyLogin += () =>
				{
					switch (attData.Type)
					{
					case RewardType.Gold:
						LobbyModal.Instance.ItemDetailDialog.Show("gold");
						break;
					case RewardType.Diamond:
						LobbyModal.Instance.ItemDetailDialog.Show("diamond");
						break;
					case RewardType.Gun:
					case RewardType.Item:
						LobbyModal.Instance.ItemDetailDialog.Show(attData.RewardItemID);
						break;
					}
				};
				mDailyRewardList.Add(nCellView);
			}
			// Clamping keeps the animated cell inside the list, so with seven cells an index of 9
			// becomes 6. With no cells and a non-negative index the range is 0 to -1, the clamp
			// returns -1, and the guard below skips the animations.
			int todayIndex = Mathf.Clamp(ClientData.Instance.TodayLoginIndex,0, mDailyRewardList.Count-1);
			if (todayIndex >= 0)
			{
				mDailyRewardList[todayIndex].AddBorderAnim(m_BorderAnim);
				mDailyRewardList[todayIndex].AddGotAnim(m_GotAnimController);
				mDailyRewardList[todayIndex].Event_GotAnimEnd = () =>
				{
					string reqStr = string.Format("daily_check_in");
					ISocketRequest request = SocketRequestFactory.Create(SocketReqMode.Default, reqStr);
					request.SetContent(string.Empty);
					request.Send();
				};
			}
		}
		public override void Show(params object[] args)
		{
			if(mShowTweener != null)
			{
				mShowTweener.Show();
			}
			m_AttendanceListRoot.SetActive(true);
			for (int i = 0; i < mDailyRewardList.Count; i++)
			{
				mDailyRewardList[i].RefreshState();
			}
			int todayLoginIndex = ClientData.Instance.TodayLoginIndex;
			// The raw index is used here, so an index past the last cell refreshes the cells but
			// plays nothing.
			if(todayLoginIndex < mDailyRewardList.Count)
			{
				if(ClientData.Instance.ChekInAvailable)
				{
					mDailyRewardList[todayLoginIndex].PlayGotAnim();
				}
				else
				{
					mDailyRewardList[todayLoginIndex].SetAsAlreadyGot(true);
				}
			}
		}
		public override void Hide()
		{
			if(mShowTweener != null)
			{
				mShowTweener.Hide();
			}
			m_AttendanceListRoot.SetActive(false);
		}
	}
}
