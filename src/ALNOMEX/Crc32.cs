/*
 * Computes the standard reflected CRC-32 with a 256-entry lookup table built once in the static
 * constructor. The byte-array overload does the work; the others encode strings as UTF-16 or pack
 * the result into four bytes through BitConverter, which uses the machine's byte order.
 */
using System;
using System.Text;

namespace ALNOMEX
{

public static class Crc32
{
    private static readonly uint[] table;

    static Crc32()
    {
        // This is the official polynomial used by CRC32 in PKZip.
        // Often the polynomial is shown reversed as 0x04C11DB7.
        uint poly = 0xedb88320;
        table = new uint[256];
        uint temp = 0;

        // Each entry is its byte index pushed through eight shift-and-xor steps, so each later
        // lookup handles a whole byte at once.
        for (uint i = 0; i < table.Length; ++i)
        {
            temp = i;
            for (int j = 8; j > 0; --j)
            {
                if ((temp & 1) == 1)
                {
                    temp = (temp >> 1) ^ poly;
                }
                else
                {
                    temp >>= 1;
                }
            }
            table[i] = temp;
        }
    }

    public static uint ComputeChecksum(byte[] bytes, int startIndex, int length, uint startCrc = 0)
    {
        // Inverting on entry and exit lets an earlier result be passed as startCrc to continue one
        // checksum across several buffers.
        uint crc = ~startCrc;
        for (int i = startIndex; i < startIndex + length; ++i)
        {
            byte index = (byte)((crc & 0xff) ^ bytes[i]);
            crc = (crc >> 8) ^ table[index];
        }
        return ~crc;
    }

    public static uint ComputeChecksum(string data)
    {
        byte[] bytes = Encoding.Unicode.GetBytes(data);
        return ComputeChecksum(bytes, 0, bytes.Length);
    }

    public static byte[] ComputeChecksumBytes(string data)
    {
        return BitConverter.GetBytes(ComputeChecksum(data));
    }

    public static byte[] ComputeChecksumBytes(byte[] bytes)
    {
        return BitConverter.GetBytes(ComputeChecksum(bytes, 0, bytes.Length));
    }
}

}
