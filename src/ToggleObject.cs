/*
 * Base for components that animate between off and on. toggleOn, toggleOff or toggleInv start
 * mLerp, Update advances it and passes its x value to onLerpApply, and subclasses map that value
 * through the on* hooks. isFinished is false while a lerp runs, and isAlive turns false when a
 * lerp ends in a state flagged for shutdown.
 */
using UnityEngine;

public class ToggleObject : MonoBehaviour
{
	public bool bInitOn;

	public bool bShutdownAfterToggleOn;

	public bool bShutdownAfterToggleOff;

	protected Lerp0To1 mLerp = new Lerp0To1();

	public bool isOn { get; protected set; }

	public bool isFinished { get; protected set; }

	public bool isAlive { get; protected set; }

	private void Start()
	{
		isAlive = true;
		isOn = bInitOn;
		isFinished = true;
		onStart();
	}

	private void Update()
	{
		bool justFinished = mLerp.Update();
		if (mLerp.InProgress)
		{
			isFinished = false;
			onLerpApply(mLerp.CurrentValue.x);
		}
		else if (justFinished)
		{
			isFinished = true;
			// The finishing frame applies the value once more, because InProgress is already false
			// by then.
			onLerpApply(mLerp.CurrentValue.x);
			if (bShutdownAfterToggleOn && isOn)
			{
				isAlive = false;
			}
			if (bShutdownAfterToggleOff && !isOn)
			{
				isAlive = false;
			}
			onLerpEnd();
		}
	}

	public virtual void toggleOn(GameObject sender, ToggleArg v)
	{
		Vector3 v3d = v.v3d;
		mLerp.StartLerp(v3d.x, v3d.y, v3d.z);
		onLerpStart();
		onLerpApply(v3d.x);
		isOn = true;
		// A lerp that has already arrived at its end is finished here, with the shutdown check and
		// onLerpEnd.
		isFinished = mLerp.LastArriveEnd;
		if (isFinished)
		{
			if (bShutdownAfterToggleOn)
			{
				isAlive = false;
			}
			onLerpEnd();
		}
	}

	public virtual void toggleOff(GameObject sender, ToggleArg v)
	{
		Vector3 v3d = v.v3d;
		mLerp.StartLerp(v3d.y, v3d.x, v3d.z);
		onLerpStart();
		onLerpApply(v3d.y);
		isOn = false;
		isFinished = mLerp.LastArriveEnd;
		if (isFinished)
		{
			if (bShutdownAfterToggleOff)
			{
				isAlive = false;
			}
			onLerpEnd();
		}
	}

	public virtual void toggleInv(GameObject sender, ToggleArg v)
	{
		if (isOn)
		{
			toggleOff(sender, v);
		}
		else
		{
			toggleOn(sender, v);
		}
	}

	public virtual void stop()
	{
		isFinished = true;
	}

	protected virtual void onStart()
	{
	}

	protected virtual void onLerpStart()
	{
	}

	protected virtual void onLerpApply(float v)
	{
	}

	protected virtual void onLerpEnd()
	{
	}
}
