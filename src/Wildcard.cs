using System;
using System.Text.RegularExpressions;

/// <summary>
/// Simple wildcard matcher partly using regex. Used to compare strings using "*" 
/// (any number of symbols or none) and "?" (any single symbol).
/// </summary>
public class Wildcard
{
    Regex mRegex; 

    public Wildcard(string pattern) 
    {
        mRegex = new Regex(WildcardToRegex(pattern));         
    }

    /// <summary>
    /// Transforms simplified wildcard pattern to regex string pattern.
    /// </summary>
    /// <param name="pattern">String full of "*" and "?" chars.</param>
    /// <returns>Valid regex.</returns>
    public static string WildcardToRegex(string pattern)
    {
        return "^" + Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$";
    }

    /// <summary>
    /// Checks this pattern against given string.
    /// </summary>
    /// <param name="text">String to be checked.</param>
    /// <returns>True if match.</returns>
    public bool Match(string text) 
    {
        return mRegex.IsMatch(text);
    }

    /// <summary>
    /// Gets function that is can check strings for equality with pattern.
    /// </summary>
    /// <param name="pattern">Wildcard string (* and ? allowed).</param>
    /// <returns>Function that checks its parameter against given pattern.</returns>
    public static Func<string, bool> IsMatch(string pattern)
    {
        return new Wildcard(pattern).Match;
    }
}
