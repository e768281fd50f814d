/*
 * Tests the global DataVault: typed set and get, defaults for missing keys, removal, conversion to
 * a tree, and storing to and restoring from a binary stream. The vault is shared static state, so
 * the constructor clears it and Dispose resets it. StoreAndRestore writes the vault out, clears it
 * and reads it back, so each later assertion proves the value survived the stream.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class DataVaultTests : IDisposable
{
    public DataVaultTests()
    {
        DataVault.Clear();
    }

    public void Dispose()
    {
        // Needed after TreeVaultOutlivesStoreAndRestore, which leaves the vault as an InfoNode
        // tree.
        var flat = System.Text.Encoding.ASCII.GetBytes("<vault>!\0</vault>");
        DataVault.Restore(new BinaryReader(new MemoryStream(flat))); // empty and flat again
    }

    static void StoreAndRestore()
    {
        var stream = new MemoryStream();
        DataVault.Store(new BinaryWriter(stream));
        DataVault.Clear();
        // Rewind so Restore reads from the start of what Store wrote.
        stream.Position = 0;
        DataVault.Restore(new BinaryReader(stream));
    }

    [Fact]
    public void TypedValuesOutliveStoreAndRestore()
    {
        var date = new DateTime(2020, 5, 6, 7, 8, 9);
        DataVault.SetValue("s", "text");
        DataVault.SetValue("i", 42);
        DataVault.SetValue("f", 1.5f);
        DataVault.SetValue("d", 2.25);
        DataVault.SetValue("b", true);
        DataVault.SetValue("v2", new Vector2(1, 2));
        DataVault.SetValue("v3", new Vector3(1, 2, 3));
        DataVault.SetValue("dt", date);
        DataVault.SetValue("ts", TimeSpan.FromMinutes(90));
        DataVault.SetValue("e", new EncodedInt32(77));

        StoreAndRestore();

        Assert.Equal("text", DataVault.GetString("s"));
        Assert.Equal(42, DataVault.GetInt32("i"));
        Assert.Equal(1.5f, DataVault.GetFloat("f"));
        Assert.Equal(2.25, DataVault.GetDouble("d"));
        Assert.True(DataVault.GetBoolean("b"));
        Assert.Equal(new Vector2(1, 2), DataVault.GetVector2("v2"));
        Assert.Equal(new Vector3(1, 2, 3), DataVault.GetVector3("v3"));
        Assert.Equal(date, DataVault.GetDateTime("dt"));
        Assert.Equal(TimeSpan.FromMinutes(90), DataVault.GetTimeSpan("ts"));
        Assert.Equal(77, (int)DataVault.GetEncodedInt32("e"));
    }

    [Fact]
    public void MissingValuesAnswerDefaults()
    {
        // The string getter falls back to null and the bool getter to false; the others take the
        // default as an argument.
        Assert.Null(DataVault.GetString("none"));
        Assert.Equal(5, DataVault.GetInt32("none", 5));
        Assert.Equal(0.5f, DataVault.GetFloat("none", 0.5f));
        Assert.False(DataVault.GetBoolean("none"));
        Assert.Equal(Vector3.one, DataVault.GetVector3("none", Vector3.one));
        int i;
        Assert.False(DataVault.TryGetValue("none", out i));
        Assert.False(DataVault.Contains("none"));
    }

    [Fact]
    public void RemoveAndClearDropValues()
    {
        DataVault.SetValue("a", 1);
        DataVault.SetValue("b", 2);
        // Remove returns true because the key existed.
        Assert.True(DataVault.Remove("a"));
        Assert.False(DataVault.Contains("a"));
        DataVault.Clear();
        Assert.False(DataVault.Contains("b"));
    }

    [Fact]
    public void TreeVaultOutlivesStoreAndRestore()
    {
        DataVault.SetValue("level", 3);
        DataVault.SetValue("name", "hero");
        // After ConvertToTree the earlier values stay readable, new values can still be set by
        // key, and after a round trip the vault is still a tree.
        DataVault.ConvertToTree();
        Assert.IsType<InfoNode>(DataVault.Vault);
        DataVault.SetValue("after", "tree");

        StoreAndRestore();

        Assert.IsType<InfoNode>(DataVault.Vault);
        Assert.Equal(3, DataVault.GetInt32("level"));
        Assert.Equal("hero", DataVault.GetString("name"));
        Assert.Equal("tree", DataVault.GetString("after"));
    }

    [Fact]
    public void UnknownFenceIsRefused()
    {
        var reader = new BinaryReader(new MemoryStream(System.Text.Encoding.ASCII.GetBytes("<other>garbage")));
        // A stream whose opening marker is not the vault's is refused with IOException.
        Assert.Throws<IOException>(() => DataVault.Restore(reader));
    }
}
