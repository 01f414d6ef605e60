/// <summary>
/// String matching used by searches in the GUI: exact (ordinal, case-sensitive).
/// </summary>
public static class kSearch
{
    public static bool SearchStringExact(string text, string searched)
    {
        return string.Equals(text, searched, System.StringComparison.Ordinal);
    }
}
