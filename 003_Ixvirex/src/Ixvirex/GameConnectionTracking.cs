/*
 * While a game is running, sends a tracking command to the network manager about once per second.
 * Game-begin reads the command name from ClientData and only turns tracking on if that name is
 * non-empty. Game-end turns it off. Create adds at most one instance to the scene.
 */
using UnityEngine;
using Ixvirex.Networking;

namespace Ixvirex
{
	public class GameConnectionTracking : MonoBehaviour
	{
		string mCmd;
		bool mIsTracking;
		float mLastTime;
		
		public static void Create(GameObject _root)
		{
			if (FindObjectOfType<GameConnectionTracking>() == null)
				_root.AddComponent<GameConnectionTracking>();
		}
		
		void Awake()
		{
			ClientData.Instance.Socket_GameBegin += Event_GameBegin;
			ClientData.Instance.Socket_GameEnd += Event_GameEnd;
		}
		
		void OnDestroy()
		{
			// Unsubscribing here keeps the long-lived ClientData from calling back into a
			// destroyed component.
			ClientData.Instance.Socket_GameBegin -= Event_GameBegin;
			ClientData.Instance.Socket_GameEnd -= Event_GameEnd;
		}
		
		void Update()
		{
			if (!mIsTracking)
				return;
			float time = Time.time;
			// Throttles sends with Time.time, so for example a frame at 3.02 after a send at 2.0
			// sends again.
			if (time - mLastTime >= 1.0f)
			{
				mLastTime = time;
				Send();
			}
		}
		
		void Send()
		{
			NetworkManager.Instance.Tracking(mCmd);
		}
		
		void Event_GameBegin(SGameBegin _data)
		{
			mCmd = ClientData.Instance.ConnectionTrackingName;
			mIsTracking = string.IsNullOrEmpty(mCmd) == false;
		}
		
		void Event_GameEnd()
		{
			mIsTracking = false;
		}
	}
}
