using System.Text.RegularExpressions;

/// <summary>
/// Account field rules, as the account screen's help texts state them.
/// </summary>
public static class StringExtensions
{
    public static bool IsNullOrEmpty(this string s)
    {
        return string.IsNullOrEmpty(s);
    }

    public static bool IsEmail(this string s)
    {
        return s != null && Regex.IsMatch(s, @"^[^@\s]+@[^@\s]+\.[^@\s.]+$");
    }

    /// <summary>
    /// Typed far enough to be checked as an address: a dot somewhere after an '@'.
    /// </summary>
    public static bool IsEmailCondidate(this string s)
    {
        return s != null && Regex.IsMatch(s, @"@.*\.");
    }

    /// <summary>
    /// 3 to 20 characters, not starting with a digit.
    /// </summary>
    public static bool IsNickName(this string s)
    {
        return s != null && s.Length >= 3 && s.Length <= 20 && !char.IsDigit(s[0]);
    }

    /// <summary>
    /// Longer than six characters, with at least one letter and one digit.
    /// </summary>
    public static bool IsPassword(this string s)
    {
        return s != null && s.Length > 6 && Regex.IsMatch(s, @"\p{L}") && Regex.IsMatch(s, @"\d");
    }
}
