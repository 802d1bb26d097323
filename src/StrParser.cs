/// <summary>
/// Lenient parsing of values the app sends as text.
/// </summary>
public static class StrParser
{
    /// <summary>
    /// The decimal integer in str, or defaultValue when it does not parse (e.g. "", "abc", null).
    /// </summary>
    public static int ParseDecInt(string str, int defaultValue)
    {
        int value;
        return int.TryParse(str, out value) ? value : defaultValue;
    }
}
