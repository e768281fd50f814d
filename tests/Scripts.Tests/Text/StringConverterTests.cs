using System;
using System.Globalization;
using UnityEngine;
using Xunit;

public class StringConverterTests
{
    enum Fruit { Apple, Pear }

    [Fact]
    public void RoundTripsValuesWhateverTheCulture()
    {
        var was = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
        try
        {
            Assert.Equal("1.5", StringConverter.ToString((object)1.5f));
            Assert.Equal(1.5f, StringConverter.ToFloat(StringConverter.ToString(1.5f)));
            Assert.Equal(-2.25, StringConverter.ToDouble(StringConverter.ToString((object)-2.25)));
            Assert.Equal(-7, StringConverter.ToInt32(StringConverter.ToString((object)-7)));
            Assert.True(StringConverter.ToBoolean(StringConverter.ToString((object)true)));
            Assert.Equal("1.5,-2", StringConverter.ToString((object)new Vector2(1.5f, -2)));
            Assert.Equal(new Vector3(1.5f, 2, 3), StringConverter.ToVector3(StringConverter.ToString((object)new Vector3(1.5f, 2, 3))));
            Assert.Equal(new Vector2(1, 2), StringConverter.ToVector2(" 1 , 2 "));
            var span = new TimeSpan(1, 2, 3, 4);
            Assert.Equal(span, StringConverter.ToTimeSpan(StringConverter.ToString((object)span)));
            var date = new DateTime(2020, 1, 2, 3, 4, 5);
            Assert.Equal("2020-01-02T03:04:05", StringConverter.ToString((object)date));
            Assert.Equal(date, StringConverter.ToDateTime("2020-01-02T03:04:05"));
            var guid = Guid.NewGuid();
            Assert.Equal(guid, StringConverter.ToGuid(StringConverter.ToString((object)guid)));
            Assert.True(StringConverter.IsFloat("1.5"));
        }
        finally { CultureInfo.CurrentCulture = was; }
    }

    [Fact]
    public void RefusesBadValues()
    {
        Assert.Equal("7 -3 s", StringConverter.ToString((object)(byte)7) + " " + StringConverter.ToString((object)(short)-3) + " " + StringConverter.ToString((object)"s"));
        Assert.Throws<ArgumentException>(() => StringConverter.ToString((object)5L));
        Assert.Throws<ArgumentNullException>(() => StringConverter.ToString((object)null));
        Assert.Throws<ArgumentException>(() => StringConverter.ToVector2("1,2,3"));
        Assert.Throws<ArgumentException>(() => StringConverter.ToVector3("1,2"));
        Assert.False(StringConverter.IsFloat("x"));
    }

    [Fact]
    public void TryFormsFallBackToDefaults()
    {
        Assert.Equal(12, StringConverter.TryToInt32("12", 7));
        Assert.Equal(7, StringConverter.TryToInt32("1.5", 7));
        Assert.Equal(7, StringConverter.TryToInt32(null, 7));
        Assert.True(StringConverter.TryToBoolean("True", false));
        Assert.True(StringConverter.TryToBoolean("yes", true));
        Assert.False(StringConverter.TryToBoolean("", false));
    }

    [Fact]
    public void EnumsByName()
    {
        Assert.Equal("Pear", StringConverter.EnumToString(Fruit.Pear));
        Assert.Equal(Fruit.Pear, StringConverter.ToEnum<Fruit>("pear"));
        Assert.Equal(Fruit.Pear, StringConverter.TryToEnum("PEAR", Fruit.Apple));
        Assert.Equal(Fruit.Apple, StringConverter.TryToEnum("plum", Fruit.Apple));
        Assert.Equal(Fruit.Pear, StringConverter.TryToEnum("", Fruit.Pear));
        Assert.Throws<ArgumentException>(() => StringConverter.EnumToString(5));
        Assert.Throws<ArgumentException>(() => StringConverter.TryToEnum("5", 1));
    }

    [Fact]
    public void ToCsvJoinsItems()
    {
        Assert.Equal("a,null,c", StringConverter.ToCSV(new[] { "a", null, "c" }));
        Assert.Equal("2; 4", StringConverter.ToCSV(new[] { 1, 2 }, "; ", i => (i * 2).ToString()));
        Assert.Equal("", StringConverter.ToCSV(new int[0]));
    }

    [Fact]
    public void ServerDatesRoundTrip()
    {
        var utc = new DateTime(2020, 1, 2, 3, 4, 5, 678, DateTimeKind.Utc);
        var text = StringConverter.ServerDateToString(utc);
        Assert.Equal("2020-01-02T03:04:05.6780000Z", text);
        Assert.Equal(utc, StringConverter.ServerDateFromString(text).ToUniversalTime());
    }
}
