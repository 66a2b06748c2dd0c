/// <summary>
/// Three-state mode with a neutral None and two sized variants.
/// </summary>
internal enum EditState
{
    None = 0,
    Narrow = 1,
    Big = 2,
}
