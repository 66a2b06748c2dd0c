/*
 * Scales the object uniformly by the lerp value. With mbUseCurrent, the lerp's starting side is
 * replaced by the current x scale, which also changes the passed ToggleArg.
 */
using UnityEngine;

public class ZoomToggle : ToggleObject
{
	public bool mbUseCurrent;

	public override void toggleOn(GameObject sender, ToggleArg v)
	{
		if (mbUseCurrent)
		{
			v.v3d.x = base.transform.localScale.x;
		}
		base.toggleOn(sender, v);
	}

	public override void toggleOff(GameObject sender, ToggleArg v)
	{
		if (mbUseCurrent)
		{
			v.v3d.y = base.transform.localScale.x;
		}
		base.toggleOff(sender, v);
	}

	protected override void onLerpApply(float v)
	{
		base.gameObject.transform.localScale = new Vector3(v, v, v);
	}
}
