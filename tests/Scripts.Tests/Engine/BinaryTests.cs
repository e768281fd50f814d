/*
 * Checks the binary reader and writer extensions and the byte-array converters by writing values
 * and reading them back in the same order.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace EngineTests;

public class BinaryTests
{
    public BinaryTests() { EngineRunner.Reset(); }

    [Fact]
    public void ValuesReadBackInWriteOrder()
    {
        var guid = Guid.NewGuid();
        var stream = new MemoryStream();
        var w = new BinaryWriter(stream);
        w.Write(guid);
        w.WriteFence();
        w.WriteVector2(new Vector2(1, 2));
        w.WriteVector3(new Vector3(3, 4, 5));
        w.WriteUTF8String("é-ж");
        // An Int32 zero is expected to read back as an empty string, with the next fence still
        // found and the stream fully consumed.
        w.Write(0);
        w.WriteFence();
        stream.Position = 0;
        var r = new BinaryReader(stream);
        Assert.Equal(guid, r.ReadGuid());
        r.ReadFence();
        Assert.Equal(new Vector2(1, 2), r.ReadVector2());
        Assert.Equal(new Vector3(3, 4, 5), r.ReadVector3());
        Assert.Equal("é-ж", r.ReadUTF8String());
        Assert.Equal("", r.ReadUTF8String());
        r.ReadFence();
        Assert.Empty(Debug.logs);
        Assert.Equal(stream.Length, stream.Position);
    }

    [Fact]
    public void ABadFenceIsLoggedAndSkipped()
    {
        // Nine bytes that do not hold a valid fence. After the single logged error the ninth byte
        // comes next, so the bad fence still consumes eight.
        var r = new BinaryReader(new MemoryStream(new byte[] { 1, 25, 231, 34, 13, 4, 0, 16, 7 }));
        r.ReadFence();
        Assert.Equal((LogType.Error, "ReadFence Error"), Assert.Single(Debug.logs));
        Assert.Equal(7, r.ReadByte());
    }

    [Fact]
    public void BitConverterWritesAndReads()
    {
        // Starting at 1, the int, long, uint and ulong take 4 + 8 + 4 + 8 bytes. Both the write
        // offset and the read offset therefore end at 25, the array length.
        var data = new byte[25];
        int at = 1;
        at += 7.Write(data, at);
        at += (-8L).Write(data, at);
        at += 9u.Write(data, at);
        at += 10ul.Write(data, at);
        Assert.Equal(25, at);
        at = 1;
        Assert.Equal(7, data.ReadInt32(ref at));
        Assert.Equal(-8L, data.ReadInt64(ref at));
        Assert.Equal(9u, data.ReadUInt32(ref at));
        Assert.Equal(10ul, data.ReadUInt64(ref at));
        Assert.Equal(25, at);
    }
}
