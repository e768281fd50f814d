/*
 * Checks the string and byte-array extension methods for hashing, Base64 and compression. Hashes
 * come back as lowercase hex, and the string forms must equal the byte forms applied to the UTF-8
 * bytes.
 */
using System;
using System.Linq;
using System.Text;
using ALNOMEX;
using Xunit;

#pragma warning disable 618 // Deflate and Inflate are marked not for the engine
public class DigestTests
{
    [Fact]
    public void HashesOfStringsMatchKnownValues()
    {
        // These are the well-known digests of "abc"; the two longest are checked only by prefix.
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", "abc".MD5());
        Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", "abc".SHA1());
        Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", "abc".SHA256());
        Assert.StartsWith("cb00753f45a35e8b", "abc".SHA384());
        Assert.StartsWith("ddaf35a193617aba", "abc".SHA512());
    }

    [Fact]
    public void HashesOfBytesMatchTheirStrings()
    {
        var bytes = Encoding.UTF8.GetBytes("abc");
        Assert.Equal("abc".MD5(), bytes.MD5());
        Assert.Equal("abc".SHA1(), bytes.SHA1());
        Assert.Equal("abc".SHA256(), bytes.SHA256());
        Assert.Equal("abc".SHA384(), bytes.SHA384());
        Assert.Equal("abc".SHA512(), bytes.SHA512());
        // A null array hashes like an empty one: the expected value is the MD5 of no bytes.
        Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", ((byte[])null).MD5());
    }

    [Fact]
    public void Base64GoesBothWays()
    {
        var bytes = new byte[] { 0, 1, 2, 250 };
        Assert.Equal("AAEC+g==", bytes.ToBase64());
        Assert.Equal(bytes, "AAEC+g==".FromBase64());
        // Both Base64 directions pass null through as null instead of throwing.
        Assert.Null(((byte[])null).ToBase64());
        Assert.Null(((string)null).FromBase64());
    }

    [Fact]
    public void DeflateAndLzmaRoundTrip()
    {
        // The input is the SHA1 hex of each number from 0 to 199, joined into 8000 characters,
        // repetitive enough that LZMA must shrink it.
        var source = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Range(0, 200).Select(i => i.ToString().SHA1())));
        Assert.Equal(source, source.Deflate().Inflate());
        var packed = source.CompressLZMA();
        Assert.True(packed.Length < source.Length);
        Assert.Equal(source, packed.DecompressLZMA());
        var small = Encoding.UTF8.GetBytes("small");
        // Short and empty inputs must still round-trip, even where the packed form is not smaller.
        Assert.Equal(small, small.CompressLZMA().DecompressLZMA());
        Assert.Empty(new byte[0].CompressLZMA().DecompressLZMA());
    }

    [Fact]
    public void ShortLzmaDataIsRefused()
    {
        // Three bytes are too short for LZMA data and are refused, while compressing null returns
        // null.
        Assert.Throws<ArgumentException>(() => new byte[] { 1, 2, 3 }.DecompressLZMA());
        Assert.Null(((byte[])null).CompressLZMA());
    }
}
