/*
 * Checks the SimpleJSON helpers in JsonUtils: reading nodes as Vector3 and int arrays and writing
 * them back, key lookup, node-kind tests, and building JSON array text.
 */
using SimpleJSON;
using UnityEngine;
using Xunit;

public class JsonUtilsTests
{
    [Fact]
    public void PositionAndIdsAreReadAndWritten()
    {
        var j = JSON.Parse("{\"pos\":{\"x\":1.5,\"y\":-2,\"z\":\"3.25\"},\"ids\":[1,\"2\",3]}");
        // Components may be numbers or numeric strings, so "3.25" reads as 3.25.
        var pos = j["pos"].ToVector3();
        Assert.Equal(new Vector3(1.5f, -2f, 3.25f), pos);
        Assert.Equal(new[] { 1, 2, 3 }, j["ids"].ToIntArray());
        // ToJson writes the vector's components as strings, and parsing that text gives back the
        // same vector.
        Assert.Equal("{\"x\":\"1.5\",\"y\":\"-2\",\"z\":\"3.25\"}", JsonUtils.ToJson(pos).ToString());
        Assert.Equal(pos, JSON.Parse(JsonUtils.ToJson(pos).ToString()).ToVector3());
    }

    [Fact]
    public void KeysAndKindsAreTold()
    {
        var j = JSON.Parse("{\"s\":\"t\",\"a\":[1],\"o\":{}}");
        Assert.True(j.HasKey("s"));
        Assert.False(j.HasKey("no"));
        // HasKey on an array node answers false rather than throwing.
        Assert.False(j["a"].HasKey("s"));
        JSONNode node;
        Assert.True(j.TryGetValue("s", out node));
        Assert.Equal("t", node.Value);
        Assert.False(j.TryGetValue("no", out node));
        Assert.Null(node);
        Assert.Equal("t", j.AsObject.GetValue("s"));
        Assert.Null(j.AsObject.GetValue("no"));
        // The node returned for a missing key counts as null.
        Assert.True(j["no"].IsNull());
        Assert.False(j["s"].IsNull());
        Assert.True(j["o"].IsObject());
        Assert.True(j["a"].IsArray());
        Assert.True(j["s"].IsData());
        Assert.False(j["a"].IsData());
    }

    [Fact]
    public void ArraysAreMadeQuotedOrFormatted()
    {
        // MakeJsonArray joins elements with ", ". The second argument quotes and escapes strings,
        // and the third puts each element on its own tab-indented line.
        Assert.Equal("[1, 2]", JsonUtils.MakeJsonArray(new[] { 1, 2 }));
        Assert.Equal("[\"a\", \"b\"]", JsonUtils.MakeJsonArray(new[] { "a", "b" }, true));
        Assert.Equal("[\"a\\\"b\\\\\"]", JsonUtils.MakeJsonArray(new[] { "a\"b\\" }, true));
        Assert.Equal("[\n\t{}, \n\t[]\n]", JsonUtils.MakeJsonArray(new[] { "{}", "[]" }, false, true));
        Assert.Equal("[\"a\",\"b\\\"\"]", JsonUtils.ToJson(new[] { "a", "b\"" }).ToString());
    }
}
