/*
 * Tests StringTemplate placeholders. {key} inserts a value and {key:format} formats it.
 * {@key:forms} picks a plural form for the number. {~key} disappears when its key is supplied.
 * Values come from an anonymous object or a dictionary, and a culture can be given.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Xunit;

public class StringTemplateTests
{
    [Fact]
    public void FillsATemplateFromAnAnonymousObject()
    {
        StringTemplate t = "Hi, {name}! {n:D3} {@n:apple, apples} left{~gone}.";
        // Bob is inserted, n = 5 is formatted as 005, and 5 selects "apples". {~gone} vanishes
        // because gone is supplied.
        Assert.Equal("Hi, Bob! 005 apples left.", t.ToString(new { name = "Bob", n = 5, gone = 1 }));
        // Converting an empty string gives no template at all.
        Assert.Null((StringTemplate)"");
        // "{{" is kept as written and is not treated as an escape.
        Assert.Equal("{{ Bob", new StringTemplate("{{ {name}").ToString(new { name = "Bob" }));
    }

    [Fact]
    public void PluralsPickTheirForm()
    {
        var three = new[] { "one", "few", "many" };
        var seen = new List<string>();
        foreach (var n in new long[] { 1, 3, 5, 0, 11, 21, 22, 111, -2 })
            seen.Add(StringTemplate.SelectPlural(n, three));
        // The three forms follow the last digits. Ending in 1 but not 11 gives "one", as for 1 and
        // 21. Ending in 2 to 4 gives "few", as for 3, 22 and −2 (the sign is ignored). Everything
        // else gives "many", as for 0, 5, 11 and 111.
        Assert.Equal("one few many many many one few many few", string.Join(" ", seen));
        var two = new[] { "one", "more" };
        Assert.Equal("one more one", string.Join(" ", StringTemplate.SelectPlural(1, two),
            StringTemplate.SelectPlural(0, two), StringTemplate.SelectPlural(-1, two)));
        Assert.Null(StringTemplate.SelectPlural(1, new string[0]));
        var t = new StringTemplate("{n} {@n:file,files,many}");
        // The value "21" is a string and is read as a number, so it picks the first form, "file".
        Assert.Equal("21 file", t.ToString(new Dictionary<string, object> { { "n", "21" } }));
    }

    [Fact]
    public void SubstitutesOnlyKnownKeysWithTheGivenCulture()
    {
        var t = new StringTemplate("{a:F1} {b} {~c}|{a}");
        var ru = new CultureInfo("ru-RU");
        var all = new Dictionary<string, object> { { "a", 1.5 }, { "b", 2 }, { "c", 3 } };
        // The culture controls the decimal mark, and {~c} is removed because c is supplied.
        Assert.Equal("1,5 2 |1,5", t.ToString(all, ru));
        Assert.Equal("1.5 2 |1.5", t.ToString(all, CultureInfo.InvariantCulture));
        // Placeholders whose keys are missing are left exactly as written, {~c} included.
        Assert.Equal("{a:F1} x {~c}|{a}", t.ToString(new Dictionary<string, object> { { "b", "x" } }));
        Assert.Equal("plain", new StringTemplate("plain").ToString(new { a = 1 }));
    }

    [Fact]
    public void IsValidNeedsEveryKey()
    {
        var t = new StringTemplate("{a} {@b:x,y} {~c}");
        // Every key counts, plural and {~} keys included, so without a dictionary the template is
        // not valid.
        Assert.False(t.IsValid());
        Assert.False(t.IsValid(new Dictionary<string, object> { { "a", 1 }, { "b", 1 } }));
        Assert.True(t.IsValid(new Dictionary<string, object> { { "a", 1 }, { "b", 1 }, { "c", 1 } }));
        Assert.True(new StringTemplate("no keys").IsValid());
    }

    [Fact]
    public void UnclosedBracesAreRefused()
    {
        // Each of these strings has an opening brace that is never closed.
        foreach (var bad in new[] { "Hello {name", "{n:D2", "x {@n:a,b", "{a} and {" })
            Assert.Throws<ArgumentException>(() => new StringTemplate(bad));
        Assert.Throws<ArgumentNullException>(() => new StringTemplate(null));
    }
}
