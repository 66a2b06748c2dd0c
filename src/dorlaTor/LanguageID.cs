namespace dorlaTor
{
    public enum LanguageID
    {
        ChineseSimplified = 0,
        Min = 0,
        ChineseTraditional = 1,
        Japanese = 2,
        English = 3,
        Portuguese = 4,
        French = 5,
        /// <summary>
        /// Max, NA and Count all equal 6, one past the last real language.
        /// </summary>
        Max = 6,
        NA = 6,
        Count = 6,
    }
}
