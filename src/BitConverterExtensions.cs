/*
 * Writes primitive values into a byte array and reads integers back from one, using BitConverter
 * and so the machine's byte order. Each Write copies the value's bytes at offset and returns how
 * many it wrote, so a caller can add the result to its own offset. Each Read advances a ref offset
 * by the width it consumed, which DecompressLZMA uses to step past its length field.
 */
using System;

public static class BitConverterExtensions {
    /// <summary>
    /// Returns 4; Array.Copy throws if fewer than 4 bytes remain after offset.
    /// </summary>
    public static int Write(this int value, byte[] data, int offset = 0) {
        var bytes = BitConverter.GetBytes(value);
        Array.Copy(bytes, 0, data, offset, bytes.Length);
        return bytes.Length;
    }

    public static int Write(this long value, byte[] data, int offset = 0) {
        var bytes = BitConverter.GetBytes(value);
        Array.Copy(bytes, 0, data, offset, bytes.Length);
        return bytes.Length;
    }

    public static int Write(this float value, byte[] data, int offset = 0) {
        var bytes = BitConverter.GetBytes(value);
        Array.Copy(bytes, 0, data, offset, bytes.Length);
        return bytes.Length;
    }

    public static int Write(this double value, byte[] data, int offset = 0) {
        var bytes = BitConverter.GetBytes(value);
        Array.Copy(bytes, 0, data, offset, bytes.Length);
        return bytes.Length;
    }

    /// <summary>
    /// A bool writes 1 byte, while char and ushort write 2, so the returned count is the reliable
    /// way to advance.
    /// </summary>
    public static int Write(this bool value, byte[] data, int offset = 0) {
        var bytes = BitConverter.GetBytes(value);
        Array.Copy(bytes, 0, data, offset, bytes.Length);
        return bytes.Length;
    }

    public static int Write(this char value, byte[] data, int offset = 0) {
        var bytes = BitConverter.GetBytes(value);
        Array.Copy(bytes, 0, data, offset, bytes.Length);
        return bytes.Length;
    }

    public static int Write(this uint value, byte[] data, int offset = 0) {
        var bytes = BitConverter.GetBytes(value);
        Array.Copy(bytes, 0, data, offset, bytes.Length);
        return bytes.Length;
    }

    public static int Write(this ushort value, byte[] data, int offset = 0) {
        var bytes = BitConverter.GetBytes(value);
        Array.Copy(bytes, 0, data, offset, bytes.Length);
        return bytes.Length;
    }

    public static int Write(this ulong value, byte[] data, int offset = 0) {
        var bytes = BitConverter.GetBytes(value);
        Array.Copy(bytes, 0, data, offset, bytes.Length);
        return bytes.Length;
    }

    /// <summary>
    /// Throws if fewer than 4 bytes remain at offset; the offset moves only after a successful
    /// read, so a failure leaves it unchanged.
    /// </summary>
    public static int ReadInt32(this byte[] data, ref int offset) {
        var value = BitConverter.ToInt32(data, offset);
        offset += 4;
        return value;
    }

    public static uint ReadUInt32(this byte[] data, ref int offset) {
        var value = BitConverter.ToUInt32(data, offset);
        offset += 4;
        return value;
    }

    /// <summary>
    /// Same as ReadInt32 but consumes 8 bytes.
    /// </summary>
    public static long ReadInt64(this byte[] data, ref int offset) {
        var value = BitConverter.ToInt64(data, offset);
        offset += 8;
        return value;
    }

    public static ulong ReadUInt64(this byte[] data, ref int offset) {
        var value = BitConverter.ToUInt64(data, offset);
        offset += 8;
        return value;
    }
}
