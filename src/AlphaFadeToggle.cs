/*
 * Fades the renderer's material alpha with the toggle's lerp value, activates the object when a
 * lerp starts, and can deactivate it when a lerp ends at alpha 0.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class AlphaFadeToggle : ToggleObject
{
	private Renderer mRenderer;

	private Color mColor;

	public bool mbDeactivateAfterFadeOut;

	protected override void onStart()
	{
		mRenderer = GetComponent<Renderer>();
		if (mRenderer != null)
		{
			// The starting color is kept so later lerps change only its alpha.
			mColor = mRenderer.material.color;
		}
	}

	protected override void onLerpApply(float v)
	{
		mColor.a = v;
		if (mRenderer != null)
		{
			mRenderer.material.color = mColor;
		}
	}

	protected override void onLerpStart()
	{
		base.gameObject.SetActive(true);
	}

	protected override void onLerpEnd()
	{
		if (mbDeactivateAfterFadeOut && mColor.a == 0f)
		{
			base.gameObject.SetActive(false);
		}
	}
}
