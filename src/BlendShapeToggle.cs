/*
 * Writes the toggle's lerp value as the weight of the skinned mesh's first blend shape.
 */
using UnityEngine;

public class BlendShapeToggle : ToggleObject
{
	private SkinnedMeshRenderer mSkin;

	protected override void onStart()
	{
		mSkin = GetComponent<SkinnedMeshRenderer>();
	}

	protected override void onLerpApply(float v)
	{
		if (mSkin != null)
		{
			mSkin.SetBlendShapeWeight(0, v);
		}
	}
}
