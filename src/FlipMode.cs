/// <summary>
/// Two flip directions, with right-to-left as the default zero value.
/// </summary>
public enum FlipMode
{
    RightToLeft = 0,
    LeftToRight = 1,
}
