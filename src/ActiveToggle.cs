/*
 * Maps the toggle's lerp value to active state: only the exact endpoints 0 and 1 change anything,
 * and they apply to every mTargets entry or, when none are set, to this object.
 */
using UnityEngine;

public class ActiveToggle : ToggleObject
{
	public GameObject[] mTargets;

	protected override void onLerpApply(float v)
	{
		bool active = false;
		if (v == 0f)
		{
			active = false;
		}
		else
		{
			if (v != 1f)
			{
				return;
			}
			active = true;
		}
		if (mTargets != null && mTargets.Length != 0)
		{
			foreach (GameObject target in mTargets)
			{
				target.SetActive(active);
			}
		}
		else
		{
			base.gameObject.SetActive(active);
		}
	}
}
