/*
 * Tests StringUtils helpers: time and number formatting, joining, line-break normalizing, string
 * reversal, number extraction, enum parsing and query building.
 */
using System.Collections.Generic;
using Xunit;

public class StringUtilsTests
{
    enum Fruit { Apple, Pear }

    [Fact]
    public void TimeToStringShowsHoursMinutesSeconds()
    {
        // 3725 seconds is 1 hour, 2 minutes and 5 seconds.
        Assert.Equal("01:02:05", StringUtils.TimeToString(3725));
        // 125 seconds is 2 minutes and 5 seconds, shown without the hours part.
        Assert.Equal("02:05", StringUtils.TimeToString(125, showHours: false));
        Assert.Throws<StringUtils.NegativeTimeException>(() => StringUtils.TimeToString(-1));
    }

    [Fact]
    public void NumbersArePaddedAndGrouped()
    {
        // The width 3 pads 5 with zeros to "005".
        Assert.Equal("005 123", StringUtils.NormalizeNumber(5, 3) + " " + StringUtils.NormalizeNumber(123));
        Assert.Equal("1 234 567", StringUtils.FormatNumber(1234567));
        // Digits are grouped in threes with spaces. The sign stays outside the groups, so −123
        // gets no extra space.
        Assert.Equal("-1 234", StringUtils.FormatNumber(-1234));
        Assert.Equal("-123", StringUtils.FormatNumber(-123));
    }

    [Fact]
    public void TextHelpers()
    {
        Assert.Equal("1, 2", StringUtils.Join(new List<int> { 1, 2 }, ", "));
        Assert.Equal("a|b", StringUtils.Join(new[] { "a", "b" }, "|"));
        // LF, CRLF and lone CR all become CRLF.
        Assert.Equal("a\r\nb\r\nc\r\nd", StringUtils.NormalizeLineBreaks("a\nb\r\nc\rd"));
        Assert.Equal("cba", "abc".Reverse());
        // The digits, with the space and comma inside the number, are kept, while the words around
        // them are dropped.
        Assert.Equal("1 234,50", "Price: 1 234,50 rub.".ExtractNumbersChars());
    }

    [Fact]
    public void EnumsParseOrFallBack()
    {
        // Parsing ignores case.
        Assert.Equal(Fruit.Pear, StringUtils.ParseEnum<Fruit>("pear"));
        Assert.Equal(Fruit.Pear, StringUtils.ParseEnumOrDefault<Fruit>("Pear"));
        // An unknown name returns the given fallback.
        Assert.Equal(Fruit.Pear, StringUtils.ParseEnumOrDefault("Plum", Fruit.Pear));
    }

    [Fact]
    public void BuildUriQueryJoinsPairs()
    {
        var query = new Dictionary<string, object> { { "a", 1 }, { "b", "x y" } };
        // Values are joined as they are, without URL encoding, so the space in "x y" stays.
        Assert.Equal("a=1&b=x y", query.BuildUriQuery());
        Assert.Equal("", new Dictionary<string, int>().BuildUriQuery());
        // A null dictionary is refused.
        Assert.Throws<System.ArgumentNullException>(() => ((Dictionary<string, int>)null).BuildUriQuery());
    }
}
