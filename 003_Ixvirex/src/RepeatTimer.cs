/*
 * Repeats the interval event once for each full interval that has passed, keeping the leftover
 * time.
 */
using UnityEngine;

public class RepeatTimer : TimerBase 
{
	#region - Protected -

	protected override void CheckReachIntervalTime()
	{
		// Example: an interval of 1 and 2.5 s passed fire the event twice and leave 0.5. An
		// interval of zero or less never fires.
		while (mIntervalTime > 0f && mPassTime >= mIntervalTime) {
			mPassTime -= mIntervalTime;
			ExecuteIntervalEvent_();
		}
	}

	#endregion

	#region Private

	private void ExecuteIntervalEvent_()
	{
		if(mIntervalEvent != null) {
			mIntervalEvent();
		}
	}
	#endregion
}
