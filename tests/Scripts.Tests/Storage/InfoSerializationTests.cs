/*
 * Tests the IInfo storage layer. Objects write themselves into an IInfoStorage by key and read
 * back by key. Lists of IInfo and string dictionaries have Store and Restore extensions, and a
 * whole IInfo can go through a BinaryWriter and BinaryReader. It also checks that default values
 * are skipped when writing and that the 7-bit int helpers round-trip and reject overlong input.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

public class InfoSerializationTests
{
    class Item : IInfo
    {
        public int Count;
        /// <summary>
        /// Count is written only when not zero, and GetInt32 reads a missing key as 0, so a zero
        /// Count still restores correctly.
        /// </summary>
        public void Store(IInfoStorage storage) { storage.SetNotDefaultValue("count", Count); }
        public void Restore(IInfoStorage storage) { Count = storage.GetInt32("count"); }
    }

    class Player : IInfo
    {
        public string Name;
        public List<Item> Items = new List<Item>();
        public Dictionary<string, string> Tags = new Dictionary<string, string>();

        public void Store(IInfoStorage storage)
        {
            storage.SetValue("name", Name);
            Items.Store("items", storage);
            Tags.Store("tags", storage);
        }

        public void Restore(IInfoStorage storage)
        {
            // Name falls back to "nobody" when none is stored, as with the null reader below.
            Name = storage.GetString("name", "nobody");
            Items.Restore("items", storage);
            Tags.Restore("tags", storage);
        }
    }

    /// <summary>
    /// Stores info into a fresh stream and rewinds it for reading.
    /// </summary>
    static MemoryStream Stored(IInfo info)
    {
        var stream = new MemoryStream();
        info.Store(new BinaryWriter(stream));
        stream.Position = 0;
        return stream;
    }

    [Fact]
    public void InfoOutlivesStoreAndRestore()
    {
        var player = new Player { Name = "hero" };
        player.Items.Add(new Item { Count = 3 });
        player.Items.Add(new Item());
        player.Tags["clan"] = "wolves";

        var copy = new Player();
        copy.Restore(new BinaryReader(Stored(player)));
        Assert.Equal("hero", copy.Name);
        // The second item had Count 0, which was never written, and it restores as 0.
        Assert.Equal(new[] { 3, 0 }, copy.Items.ConvertAll(i => i.Count));
        Assert.Equal("wolves", copy.Tags["clan"]);

        var empty = new Player();
        // Restoring from a null reader leaves every value at its default rather than throwing.
        empty.Restore((BinaryReader)null);
        Assert.Equal("nobody", empty.Name);
        Assert.Empty(empty.Items);
    }

    [Fact]
    public void MissingCollectionAddsNothing()
    {
        var storage = new InfoStorage(new Dictionary<string, string>());
        var items = new List<Item>();
        // With no items key the factory is never called, or it would throw. Storing a null list
        // writes nothing, so the next restore still adds nothing.
        items.Restore("items", storage, () => { throw new InvalidOperationException(); });
        ((List<Item>)null).Store("items", storage);
        items.Restore("items", storage, () => new Item());
        Assert.Empty(items);
    }

    [Fact]
    public void SetNotDefaultValueSkipsDefaults()
    {
        var data = new Dictionary<string, string>();
        var storage = new InfoStorage(data);
        // Null, zeros, false, default DateTime and Guid.Empty are all skipped, so data stays
        // empty.
        storage.SetNotDefaultValue("s", (string)null);
        storage.SetNotDefaultValue("i", 0);
        storage.SetNotDefaultValue("f", 0f);
        storage.SetNotDefaultValue("d", 0d);
        storage.SetNotDefaultValue("t", default(DateTime));
        storage.SetNotDefaultValue("b", false);
        storage.SetNotDefaultValue("l", 0L);
        storage.SetNotDefaultValue("g", Guid.Empty);
        Assert.Empty(data);
        storage.SetNotDefaultValue("i", 5);
        storage.SetNotDefaultValue("l", 2L);
        storage.SetNotDefaultValue("b", true);
        Assert.Equal(5, storage.GetInt32("i"));
        // The long 2 is kept as text and reads back as float 2.
        Assert.Equal(2f, storage.GetFloat("l"));
        storage.SetNotDefaultValue("big", 16777217L);
        // 16777217 cannot be held exactly by a float, yet it reads back as the same text, so the
        // long is not passed through float.
        Assert.Equal("16777217", storage.GetString("big"));
        Assert.True(storage.GetBoolean("b"));
    }

    [Fact]
    public void DictionariesAndSevenBitIntsRoundTrip()
    {
        var stream = new MemoryStream();
        var writer = new BinaryWriter(stream);
        // The null value is skipped, so only a and b are written. Restore clears the target first,
        // so stale is dropped.
        new Dictionary<string, string> { { "a", "1" }, { "skipped", null }, { "b", "2" } }.Store(writer);
        new Dictionary<string, string>().Store(writer);
        foreach (var n in new[] { 127, 128, -1 })
            Extension.Write7BitEncodedInt(writer, n);
        // The first five bytes all have the continuation bit set, which runs past the five bytes
        // an int32 may use, so reading them throws FormatException.
        writer.Write(new byte[] { 0x80, 0x80, 0x80, 0x80, 0x80, 0x01 });

        stream.Position = 0;
        var reader = new BinaryReader(stream);
        var copy = new Dictionary<string, string> { { "stale", "x" } };
        copy.Restore(reader);
        Assert.Equal("2", copy["b"]);
        Assert.Equal(2, copy.Count);
        copy.Restore(reader);
        Assert.Empty(copy);
        var at = stream.Position;
        foreach (var n in new[] { 127, 128, -1 })
            Assert.Equal(n, Extension.Read7BitEncodedInt(reader));
        Assert.Equal(8, stream.Position - at);
        Assert.Throws<FormatException>(() => Extension.Read7BitEncodedInt(reader));
    }
}
