/*
 * Checks the CRC-32 helper against the standard check value for the ASCII bytes "123456789". It
 * also checks continuing a checksum over a later slice, and agreement between the string, byte and
 * Bytes forms.
 */
using System;
using System.Text;
using ALNOMEX;
using Xunit;

public class Crc32Tests
{
    static readonly byte[] Check = Encoding.ASCII.GetBytes("123456789");

    [Fact]
    public void CheckValueIsStandard()
    {
        Assert.Equal(0xCBF43926u, Crc32.ComputeChecksum(Check, 0, Check.Length));
    }

    [Fact]
    public void ChecksumContinuesAcrossBuffers()
    {
        var head = Crc32.ComputeChecksum(Check, 0, 4);
        // Passing the result for the first 4 bytes as the seed for the remaining 5 gives the same
        // value as a single pass.
        Assert.Equal(0xCBF43926u, Crc32.ComputeChecksum(Check, 4, 5, head));
    }

    [Fact]
    public void StringAndByteFormsAgree()
    {
        var utf16 = Encoding.Unicode.GetBytes("123456789");
        // The string overload hashes the UTF-16 bytes of the string.
        Assert.Equal(Crc32.ComputeChecksum(utf16, 0, utf16.Length), Crc32.ComputeChecksum("123456789"));
        Assert.Equal(BitConverter.GetBytes(0xCBF43926u), Crc32.ComputeChecksumBytes(Check));
        Assert.Equal(BitConverter.GetBytes(Crc32.ComputeChecksum("123456789")), Crc32.ComputeChecksumBytes("123456789"));
    }
}
