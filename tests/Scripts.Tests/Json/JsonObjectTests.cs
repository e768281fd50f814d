/*
 * Exercises JsonObject and JsonArray. It covers building from plain objects by reflection,
 * converting text back into typed objects, typed getters with defaults, and indented output. Input
 * comes from MiniJSON, so integers arrive as long and nested objects as dictionaries, and the
 * getters and ToObject must convert them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ALNOMEX;
using Xunit;

public class JsonObjectTests
{
    /// <summary>
    /// Item mixes fields and a property, including int, string and bool arrays, so conversion must
    /// handle all of them.
    /// </summary>
    public class Item { public string name; public int count; public float price; public int[] ids; public string[] tags; public bool[] flags; public string Title { get; set; } }
    public class Outer { public Item item = new Item { price = 0.5f }; public List<int> list = new List<int> { 1, 2 }; }
    public class Stamp { public CommandStatus status = CommandStatus.Fatal; public DateTime at = new DateTime(2020, 1, 2); public decimal sum = 1.5m; }

    [Fact]
    public void ObjectGoesToFormattedJsonAndBack()
    {
        // The name holds braces, a comma and quotes, so the indented output must escape them and
        // not break lines inside the string.
        var item = new Item { name = "a{b},\"c\"", count = 3, price = 1.5f, ids = new[] { 1, 2 }, tags = new[] { "x" }, Title = "T" };
        var back = JsonObject.ToObject<Item>(JsonObject.FromObject(item).ToString(true));
        Assert.Equal(item.name, back.name);
        Assert.Equal(3, back.count);
        Assert.Equal(1.5f, back.price);
        Assert.Equal(item.ids, back.ids);
        Assert.Equal(item.tags, back.tags);
        Assert.Equal("T", back.Title);
    }

    [Fact]
    public void TypedGettersReadValuesOrDefaults()
    {
        var o = new JsonObject((IDictionary)MiniJSON.Json.Deserialize(
            "{\"s\":\"x\",\"i\":5,\"f\":1.25,\"b\":true,\"d\":\"2020-01-02T03:04:05\",\"e\":\"Fatal\",\"a\":[1],\"o\":{\"k\":\"v\"}}"));
        Assert.Equal("x", o.GetString("s"));
        Assert.Equal(5, o.GetInt("i"));
        Assert.Equal(1.25f, o.GetFloat("f"));
        Assert.True(o.GetBoolean("b"));
        Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), o.GetDateTime("d"));
        Assert.Equal(CommandStatus.Fatal, o.GetEnum<CommandStatus>("e"));
        // With a default given, GetEnum returns it when the stored text names no member of the
        // enum.
        Assert.Equal(CommandCode.ServerError, o.GetEnum("s", CommandCode.ServerError));
        // MiniJSON gives whole numbers as long, so the first element compares equal to 1L.
        Assert.Equal(1L, o.GetArray("a")[0]);
        Assert.Equal("v", o.GetObject("o").GetString("k"));
        Assert.Equal("d", o.GetString("no", "d"));
        Assert.Equal(7, o.GetInt("no", 7));
        Assert.Equal(2.5f, o.GetFloat("no", 2.5f));
        Assert.True(o.GetBoolean("no", true));
        Assert.Null(o.GetArray("no"));
        Assert.Null(o.GetObject("no"));
    }

    [Fact]
    public void FormattingKeepsStringsWhole()
    {
        var arr = new JsonArray { "a,b", "{\"}", new JsonObject(), new JsonArray() };
        // In indented output, commas and brackets inside strings stay on their element's line, and
        // an empty object or array prints as {} or [].
        Assert.Equal("[\n\t\"a,b\",\n\t\"{\\\"}\",\n\t{},\n\t[]\n]", arr.ToString(true));
        var objs = new[] { new JsonObject { { "k", "]:" } } };
        Assert.Equal("[{\"k\":\"]:\"}]", objs.ToJson());
        Assert.Equal("[\n\t{\n\t\t\"k\": \"]:\"\n\t}\n]", objs.ToJson(true));
    }

    [Fact]
    public void FromObjectRecursesOnlyWhenAsked()
    {
        var deep = JsonObject.FromObject(new Outer(), true);
        Assert.Equal(0.5f, deep.GetObject("item").GetFloat("price"));
        Assert.Equal(2, deep.GetArray("list").Count);
        // Without the recursive flag the nested Item is kept as the Item itself rather than turned
        // into a JsonObject.
        Assert.IsType<Item>(JsonObject.FromObject(new Outer())["item"]);
        Assert.Null(JsonObject.FromObject(null));
        // A top-level array cannot become an object when recursing, so this throws.
        Assert.Throws<InvalidOperationException>(() => JsonObject.FromObject(new[] { 1 }, true));
        var stamp = JsonObject.FromObject(new Stamp(), true);
        // Enum, DateTime and decimal values are kept as they are when recursing, not turned into
        // strings or nested objects.
        Assert.Equal(new object[] { CommandStatus.Fatal, new DateTime(2020, 1, 2), 1.5m }, new[] { stamp["status"], stamp["at"], stamp["sum"] });
        // A List is read through its public properties, so Count appears as a key.
        Assert.Equal(2, JsonObject.FromObject(new List<int> { 1, 2 }).GetInt("Count"));
    }

    [Fact]
    public void ToObjectRefusesWhatItCannotConvert()
    {
        // The text "null" and malformed text both give null rather than throwing, and unknown keys
        // are ignored, leaving count at 0.
        Assert.Null(JsonObject.ToObject<Item>("null"));
        Assert.Null(JsonObject.ToObject<Item>("{bad"));
        Assert.Equal(0, JsonObject.ToObject<Item>("{\"other\":1}").count);
        // A JSON bool array into bool[] throws InvalidCastException, and a number into a string
        // field throws InvalidOperationException.
        Assert.Throws<InvalidCastException>(() => JsonObject.ToObject<Item>("{\"flags\":[true]}"));
        Assert.Throws<InvalidOperationException>(() => JsonObject.ToObject<Item>("{\"name\":5}"));
    }
}
