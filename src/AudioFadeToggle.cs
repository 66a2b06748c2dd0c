/*
 * Drives an AudioSource's volume with the toggle's lerp value, and can deactivate the object when
 * a fade ends at zero volume.
 */
using UnityEngine;

public class AudioFadeToggle : ToggleObject
{
	private AudioSource mAudio;

	public bool mbDeactivateAfterFadeOut;

	protected override void onStart()
	{
		mAudio = GetComponent<AudioSource>();
	}

	protected override void onLerpApply(float v)
	{
		if (mAudio != null)
		{
			mAudio.volume = v;
		}
	}

	protected override void onLerpEnd()
	{
		if (mbDeactivateAfterFadeOut && mAudio.volume == 0f)
		{
			base.gameObject.SetActive(false);
		}
	}
}
