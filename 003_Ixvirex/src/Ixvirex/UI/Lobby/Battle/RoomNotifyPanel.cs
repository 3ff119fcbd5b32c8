/*
 * Shows queued text messages one at a time. Each message is visible for 2 seconds, then 0.8
 * seconds pass before the next one is taken from the queue. mIsPlaying stays set through both the
 * display and the gap, so Show only queues while it is set. Hide stops the timer and drops
 * everything still queued.
 */
namespace Ixvirex.UI.Lobby.Battle
{
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine.UI;

	public class RoomNotifyPanel : MonoBehaviour
	{
		[SerializeField]
		private GameObject m_MsgRoot;
		[SerializeField]
		private Text m_Msg;
		private Coroutine mTimer;
		private bool mIsPlaying;
		private List<string> mQueue = new List<string>();

		private void Awake()
		{
			m_MsgRoot.SetActive(false);
		}
		public void Show(string _msg)
		{
			mQueue.Add(_msg);
			CheckQueue();
		}
		public void Hide()
		{
			if (mTimer != null) StopCoroutine(mTimer);
			mQueue.Clear();
			m_MsgRoot.SetActive(false);
			mIsPlaying = false;
		}
		private void CheckQueue()
		{
			if (!mIsPlaying && mQueue.Count > 0)
			{
				string msg = mQueue[0];
				mQueue.RemoveAt(0);
				Display(msg);
			}
		}
		private void Display(string _msg)
		{
			mIsPlaying = true;
			m_Msg.text = _msg;
			m_MsgRoot.SetActive(true);
			if (mTimer != null) StopCoroutine(mTimer);
			mTimer = StartCoroutine(Timer());
		}
		IEnumerator Timer()
		{
			yield return new WaitForSeconds(2f);
			m_MsgRoot.SetActive(false);
			yield return new WaitForSeconds(0.8f);
			mIsPlaying = false;
			// Starts the next queued message, if there is one, once the gap has passed.
			CheckQueue();
		}
	}
}
