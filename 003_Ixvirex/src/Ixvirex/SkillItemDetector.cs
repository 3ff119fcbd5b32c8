/*
 * Tracks NetworkFrame objects inside this object's trigger volume, filters them by team through
 * CharacterStatus, and raises an enter and an exit event for each one. OnTriggerEnter and
 * OnTriggerStay both go through AddHitplayer. AddHitplayer admits a frame only if it is not
 * already listed and passes the Detector filter. OnTriggerExit removes a listed frame and raises
 * the exit event. The list is the shared state that keeps enter and exit events paired.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Ixvirex
{
	public class SkillItemDetector : MonoBehaviour
	{
		public enum DetectorType
		{
			None = 0,
			Teammate,
			Enemy,
			All
		}

		/// <summary>
		/// Both events start as empty delegates, so they can be invoked with no null check.
		/// OnDestroy resets them to drop all subscribers.
		/// </summary>
		public System.Action<NetworkFrame> Event_OnTriggerEnter = delegate { };
		public System.Action<NetworkFrame> Event_OnTriggerExit = delegate { };

		private DetectorType mDetector = DetectorType.Enemy;
		protected List<NetworkFrame> mNetworkFrameDic = new List<NetworkFrame>();

		public DetectorType Detector
		{
			get { return mDetector; }
			set { mDetector = value; }
		}

		private void OnDestroy()
		{
			Event_OnTriggerEnter = delegate {};
			Event_OnTriggerExit = delegate { };
		}

		private void AddHitplayer(Collider _hitCol)
		{
			var networkFrame = _hitCol.gameObject.GetComponent<NetworkFrame>();
			if (networkFrame == null) return;
			if (!mNetworkFrameDic.Contains(networkFrame))
			{
				// None and All both fall to the default case, which admits every frame.
				switch (mDetector)
				{
					case DetectorType.Teammate:
						if (MonoSingletonBase<CharacterStatus>.Instance.IsTeammate(networkFrame.PlayerID))
						{
							mNetworkFrameDic.Add(networkFrame);
							Event_OnTriggerEnter(networkFrame);
						}
						break;
					case DetectorType.Enemy:
						if (!MonoSingletonBase<CharacterStatus>.Instance.IsTeammate(networkFrame.PlayerID))
						{
							mNetworkFrameDic.Add(networkFrame);
							Event_OnTriggerEnter(networkFrame);
						}
						break;
					default:
						mNetworkFrameDic.Add(networkFrame);
						Event_OnTriggerEnter(networkFrame);
						break;
				}
				
			}
		}

		private void OnTriggerEnter(Collider _hitCol)
		{
			AddHitplayer(_hitCol);
		}

		private void OnTriggerStay(Collider _hitCol)
		{
			AddHitplayer(_hitCol);
		}

		private void OnTriggerExit(Collider _hitCol)
		{
			var networkFrame = _hitCol.gameObject.GetComponent<NetworkFrame>();
			if (networkFrame == null) return;
			if (mNetworkFrameDic.Contains(networkFrame))
			{
				mNetworkFrameDic.Remove(networkFrame);
				Event_OnTriggerExit(networkFrame);
			}
		}
	}
}
