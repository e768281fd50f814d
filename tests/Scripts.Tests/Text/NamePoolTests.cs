/*
 * Tests NamePool, which interns strings as indexed Name values. Write stores the pool's strings
 * and then a list of names as indices. Read rebuilds both the pool and the list. In Compact mode
 * the width of each index depends on how many names the pool holds, while Full mode always uses
 * four bytes.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using Mode = NamePool.ReadWriteModeEnum;

public class NamePoolTests
{
    /// <summary>
    /// These adapters add only the pool's interface. BinaryWriter and BinaryReader already supply
    /// the methods it needs.
    /// </summary>
    class Writer : BinaryWriter, NamePool.IWriter { public Writer(Stream s) : base(s) { } }
    class Reader : BinaryReader, NamePool.IReader { public Reader(Stream s) : base(s) { } }

    static byte[] Write(NamePool pool, Mode mode, List<NamePool.Name> links)
    {
        var stream = new MemoryStream();
        pool.Write(new Writer(stream), mode, links);
        return stream.ToArray();
    }

    static NamePool Read(byte[] data, Mode mode, List<NamePool.Name> links)
    {
        var pool = new NamePool();
        pool.Read(new Reader(new MemoryStream(data)), mode, links);
        return pool;
    }

    [Fact]
    public void NamesSurviveACompactWriteAndRead()
    {
        var pool = new NamePool();
        var links = new List<NamePool.Name> { pool.CreateName("hero"), pool.CreateName("orc"), pool.CreateName("hero") };
        // Creating the same string twice gives equal names.
        Assert.True(links[0] == links[2]);
        var read = new List<NamePool.Name>();
        var readPool = Read(Write(pool, Mode.Compact, links), Mode.Compact, read);
        Assert.Equal(new[] { "hero", "orc", "hero" }, read.Select(n => (string)n));
        // Equal text in a different pool is not an equal name, since the read names belong to the
        // new pool.
        Assert.True(read[0] == read[2] && read[0] != links[0]);
        // Reading registers the names in the new pool, so CreateName finds "orc" instead of adding
        // it.
        Assert.Equal(read[1], readPool.CreateName("orc"));
    }

    [Fact]
    public void IndexWidthFollowsTheNameCount()
    {
        // The expected Compact widths are 1 byte for 255 names, 2 bytes for 256 and 4 bytes for
        // 65536.
        foreach (var (count, compact) in new[] { (255, 1), (256, 2), (65536, 4) })
        {
            var pool = new NamePool();
            var names = Enumerable.Range(0, count).Select(i => pool.CreateName("n" + i)).ToList();
            var links = new List<NamePool.Name> { names[count - 1], names[0] };
            foreach (var (mode, width) in new[] { (Mode.Compact, compact), (Mode.Full, 4) })
            {
                var data = Write(pool, mode, links);
                // Subtracting a write with no links from a write with two links leaves just the
                // index bytes. For example, 256 names in Compact mode give 2 × 2 = 4 bytes.
                Assert.Equal(2 * width, data.Length - Write(pool, mode, new List<NamePool.Name>()).Length);
                var read = new List<NamePool.Name>();
                Read(data, mode, read);
                Assert.Equal(new[] { "n" + (count - 1), "n0" }, read.Select(n => n.ToString()));
            }
        }
    }

    [Fact]
    public void HeaderAloneRoundTrips()
    {
        var pool = new NamePool();
        pool.CreateName("a");
        pool.CreateName("b");
        var stream = new MemoryStream();
        // This overload writes the pool without any link list, and the Read below must match it.
        pool.Write(new Writer(stream));
        var copy = new NamePool();
        copy.Read(new Reader(new MemoryStream(stream.ToArray())));
        // Indices follow creation order, so index 1 is "b".
        Assert.Equal("b", new NamePool.Name(copy, 1).ToString());
        // After Read, asking for an existing string returns its index instead of adding a new one.
        Assert.Equal(1, copy.CreateName("b").Index);
    }
}
