/*
 * Tests Wildcard patterns: ? matches exactly one character, * matches any run (even an empty one),
 * and the whole string must match.
 */
using Xunit;

public class WildcardTests
{
    [Fact]
    public void WildcardMatchesStarsAndQuestionMarks()
    {
        var match = Wildcard.IsMatch("file?.t*");
        Assert.True(match("file1.txt"));
        Assert.True(match("file1.t"));
        // "?" covers only one character, so "12" fails.
        Assert.False(match("file12.txt"));
        Assert.False(match("xfile1.txt"));
        // A dot is literal, not "any character".
        Assert.False(new Wildcard("a.b").Match("axb"));
        Assert.True(new Wildcard("*").Match(""));
    }
}
