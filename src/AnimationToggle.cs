/// <summary>
/// Holds on and off animation names, with an empty start hook.
/// </summary>
public class AnimationToggle : ToggleObject
{
	public string mOnAnim;

	public string mOffAnim;

	protected override void onStart()
	{
	}
}
