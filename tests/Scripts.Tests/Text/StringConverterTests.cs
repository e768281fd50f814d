/*
 * Tests StringConverter, which turns values into invariant-culture text and parses them back. The
 * tests cover the Try forms that fall back to a default, enum parsing by name, CSV joining and
 * ISO-8601 server dates.
 */
using System;
using System.Globalization;
using UnityEngine;
using Xunit;
using C = StringConverter;

public class StringConverterTests
{
    enum Fruit { Apple, Pear }

    [Fact]
    public void RoundTripsValuesWhateverTheCulture()
    {
        var was = CultureInfo.CurrentCulture;
        // Russian culture writes 1.5 as "1,5", so an output of "1.5" shows the invariant culture
        // is used. The finally block restores the culture for other tests.
        CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
        try
        {
            Assert.Equal("1.5", C.ToString((object)1.5f));
            Assert.Equal(1.5f, C.ToFloat(C.ToString(1.5f)));
            Assert.Equal(-2.25, C.ToDouble(C.ToString((object)-2.25)));
            Assert.Equal(-7, C.ToInt32(C.ToString((object)-7)));
            Assert.True(C.ToBoolean(C.ToString((object)true)));
            Assert.Equal(new Vector2(1.5f, -2), C.ToVector2(C.ToString((object)new Vector2(1.5f, -2))));
            Assert.Equal(new Vector3(1.5f, 2, 3), C.ToVector3(C.ToString((object)new Vector3(1.5f, 2, 3))));
            var span = new TimeSpan(1, 2, 3, 4);
            Assert.Equal(span, C.ToTimeSpan(C.ToString((object)span)));
            var date = new DateTime(2020, 1, 2, 3, 4, 5);
            // Dates are written in sortable form, without fractional seconds.
            Assert.Equal("2020-01-02T03:04:05", C.ToString((object)date));
            Assert.Equal(date, C.ToDateTime("2020-01-02T03:04:05"));
            var guid = Guid.NewGuid();
            Assert.Equal(guid, C.ToGuid(C.ToString((object)guid)));
            Assert.True(C.IsFloat("1.5"));
        }
        finally { CultureInfo.CurrentCulture = was; }
    }

    [Fact]
    public void RefusesBadValues()
    {
        // long is not among the types that ToString(object) accepts.
        Assert.Throws<ArgumentException>(() => C.ToString((object)5L));
        Assert.Throws<ArgumentNullException>(() => C.ToString((object)null));
        // A vector string must have exactly as many components as the vector type.
        Assert.Throws<ArgumentException>(() => C.ToVector2("1,2,3"));
        Assert.Throws<ArgumentException>(() => C.ToVector3("1,2"));
        Assert.False(C.IsFloat("x"));
    }

    [Fact]
    public void TryFormsFallBackToDefaults()
    {
        Assert.Equal(12, C.TryToInt32("12", 7));
        // "1.5" is not an int, so the default 7 is returned instead of an exception.
        Assert.Equal(7, C.TryToInt32("1.5", 7));
        Assert.Equal(7, C.TryToInt32(null, 7));
        Assert.True(C.TryToBoolean("True", false));
        // An unparsable value gives the default back, here true.
        Assert.True(C.TryToBoolean("yes", true));
    }

    [Fact]
    public void EnumsByName()
    {
        Assert.Equal("Pear", C.EnumToString(Fruit.Pear));
        // Names are matched without regard to case.
        Assert.Equal(Fruit.Pear, C.ToEnum<Fruit>("pear"));
        Assert.Equal(Fruit.Pear, C.TryToEnum("PEAR", Fruit.Apple));
        Assert.Equal(Fruit.Apple, C.TryToEnum("plum", Fruit.Apple));
        // An empty string returns the default.
        Assert.Equal(Fruit.Pear, C.TryToEnum("", Fruit.Pear));
        Assert.Throws<ArgumentException>(() => C.EnumToString(5));
        // A non-enum type argument is refused even by the Try form.
        Assert.Throws<ArgumentException>(() => C.TryToEnum("5", 1));
    }

    [Fact]
    public void ToCsvJoinsItems()
    {
        // Null items are written out as the word "null".
        Assert.Equal("a,null,c", C.ToCSV(new[] { "a", null, "c" }));
        Assert.Equal("2; 4", C.ToCSV(new[] { 1, 2 }, "; ", i => (i * 2).ToString()));
        Assert.Equal("", C.ToCSV(new int[0]));
    }

    [Fact]
    public void ServerDatesRoundTrip()
    {
        var utc = new DateTime(2020, 1, 2, 3, 4, 5, 678, DateTimeKind.Utc);
        var text = C.ServerDateToString(utc);
        // UTC dates carry seven fractional digits and a trailing Z.
        Assert.Equal("2020-01-02T03:04:05.6780000Z", text);
        // The parsed value is compared after ToUniversalTime, so it may come back as local time.
        Assert.Equal(utc, C.ServerDateFromString(text).ToUniversalTime());
    }
}
