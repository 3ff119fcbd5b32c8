/*
 * Base class for timers. AddTime adds elapsed time to mPassTime, and each subclass decides in
 * CheckReachIntervalTime when to fire mIntervalEvent. A new timer starts inactive.
 */
using UnityEngine;

public abstract class TimerBase
{
	protected System.Action mIntervalEvent = () => { };
	protected float mPassTime;
	protected float mIntervalTime;

	public TimerBase()
	{
		Disable();
	}
	
	public bool IsActive { get; protected set; }
	public virtual void Initial() { mPassTime = 0; }
	public void Disable() { IsActive = false; }
	public void SetIntervalTime(float time) { mIntervalTime = time; }
	public void SetIntervalEvent(System.Action action) 
	{
		// Null is ignored, so mIntervalEvent always holds a callable action.
		if(action == null) {
			return;
		}
		mIntervalEvent = action;
	}
	public void AddTime(float time)
	{
		// Negative time is ignored, so the time passed never goes down here.
		if(time < 0) {
			return;
		}
		mPassTime += time;
		CheckReachIntervalTime();
	}
	protected abstract void CheckReachIntervalTime();
}
