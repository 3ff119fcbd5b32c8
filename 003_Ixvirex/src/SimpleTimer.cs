/*
 * A one-shot timer that raises its event the first time the time passed reaches the interval, then
 * turns itself inactive.
 */
using UnityEngine;

public class SimpleTimer : TimerBase 
{
	bool mReachTargetTime = false;
	bool mEventTriggered = false;
	
	public override void Initial() 
	{
		mReachTargetTime = false;
		mEventTriggered = false;
		IsActive = true;
		mPassTime = 0;
	}

	public bool ReachTargetTime() 
	{
		return mReachTargetTime;
	}

	protected override void CheckReachIntervalTime() 
	{
		// ReachTargetTime stays true and the event stays spent until Initial resets both flags.
		if (mPassTime >= mIntervalTime) {
			mReachTargetTime = true;
			if (!mEventTriggered) {
				IsActive = false;
				mEventTriggered = true;
				mIntervalEvent();
			}
		}
	}
}
