/// <summary>
/// A decal's id ends in its number, the short id the profile keeps for it.
/// </summary>
public static class Decal {
    /// <summary>
    /// 0 for an id that does not end in a number.
    /// </summary>
    public static int GetShortDecalId(string decalId) {
        int start = decalId.Length;
        while (start > 0 && char.IsDigit(decalId[start - 1])) {
            start--;
        }
        return start < decalId.Length ? int.Parse(decalId.Substring(start)) : 0;
    }
}
