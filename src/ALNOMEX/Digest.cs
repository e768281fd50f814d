/*
 * Extension methods that turn strings and byte arrays into lowercase hex hash digests, Base64
 * text, and Deflate or LZMA compressed blobs. String hashes first encode the text as UTF-8 and
 * hand off to the byte overloads, which share ToHexString for output. The compression helpers run
 * data through in-memory streams. The LZMA pair frames its output with the encoder properties and
 * the original length, so DecompressLZMA can configure its decoder and size its buffer from the
 * blob alone. Null input hashes like empty input but passes through as null for Base64 and
 * compression.
 */
namespace ALNOMEX
{
    using System;
    using System.IO;
    using System.IO.Compression;
    using System.Security.Cryptography;
    using System.Text;
    using SevenZip;
    using UnitTest;

    public static class Digest
    {
        #region string-extension

        /// <summary>
        /// Hashes the UTF-8 bytes of the text; a null string hashes the same as the empty string,
        /// giving a 32-character digest either way.
        /// </summary>
        public static string MD5(this string text)
        {
            var data = Encoding.UTF8.GetBytes(text ?? string.Empty);
            return MD5(data);
        }

        /// <summary>
        /// Same UTF-8 route as the other string overloads; the result is 40 hex characters.
        /// </summary>
        public static string SHA1(this string text)
        {
            var data = Encoding.UTF8.GetBytes(text ?? string.Empty);
            return SHA1(data);
        }

        public static string SHA256(this string text)
        {
            var data = Encoding.UTF8.GetBytes(text ?? string.Empty);
            return SHA256(data);
        }

        public static string SHA384(this string text)
        {
            var data = Encoding.UTF8.GetBytes(text ?? string.Empty);
            return SHA384(data);
        }

        public static string SHA512(this string text)
        {
            var data = Encoding.UTF8.GetBytes(text ?? string.Empty);
            return SHA512(data);
        }

        #endregion

        #region bytes-extension

        /// <summary>
        /// Shared zero-length array used in place of null input, so the hash and hex helpers need
        /// no separate null branch.
        /// </summary>
        private static byte[] EmptyData = new byte[0];

        /// <summary>
        /// Writes each byte as two lowercase hex digits, high nibble first, so {0x0A, 0xFF} becomes
        /// "0aff"; null yields an empty string.
        /// </summary>
        public static string ToHexString(this byte[] data)
        {
            data = data ?? EmptyData;
            var sb = new StringBuilder(data.Length * 2 + 1);
            foreach(byte b in data) {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Computes the digest of the whole array with a fresh hasher per call and returns it as
        /// lowercase hex, always 32 characters.
        /// </summary>
        public static string MD5(this byte[] data)
        {
            var hash = System.Security.Cryptography.MD5.Create().ComputeHash(data ?? EmptyData);
            return hash.ToHexString();
        }

        public static string SHA1(this byte[] data)
        {
            var hash = System.Security.Cryptography.SHA1.Create().ComputeHash(data ?? EmptyData);
            return hash.ToHexString();
        }

        public static string SHA256(this byte[] data)
        {
            var hash = System.Security.Cryptography.SHA256.Create().ComputeHash(data ?? EmptyData);
            return hash.ToHexString();
        }

        public static string SHA384(this byte[] data)
        {
            var hash = System.Security.Cryptography.SHA384.Create().ComputeHash(data ?? EmptyData);
            return hash.ToHexString();
        }

        public static string SHA512(this byte[] data)
        {
            var hash = System.Security.Cryptography.SHA512.Create().ComputeHash(data ?? EmptyData);
            return hash.ToHexString();
        }

        #endregion

        #region base64-extension

        /// <summary>
        /// Unlike the hash helpers, null passes straight through as null instead of being treated
        /// as empty.
        /// </summary>
        public static string ToBase64(this byte[] data)
        {
            if(data == null) {
                return null;
            }
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// Null in gives null out; text that is not valid Base64 makes Convert throw
        /// FormatException.
        /// </summary>
        public static byte[] FromBase64(this string base64)
        {
            if(base64 == null) {
                return null;
            }
            return Convert.FromBase64String(base64);
        }

        #endregion

        #region zip-extension

        /// <summary>
        /// Pumps chunks until Read reports 0 and returns the total copied; the default chunk is
        /// 10240 bytes. Only the count Read actually returned is written, so short reads mid-stream
        /// are handled.
        /// </summary>
        public static long CopyTo(this Stream input, Stream output, int bufferSize = 0x2800)
        {
            var buffer = new byte[bufferSize];
            long totalCount = 0L;
            while(true) {
                int count = input.Read(buffer, 0, buffer.Length);
                if(count == 0) {
                    return totalCount;
                }
                output.Write(buffer, 0, count);
                totalCount += count;
            }
        }

        /// <summary>
        /// Callers get an Obsolete warning carrying this message. The result is a raw Deflate
        /// stream with no zlib or gzip header, readable by Inflate.
        /// </summary>
        [Obsolete("DONT_USE_ON_UNITY")]
        public static byte[] Deflate(this byte[] data)
        {
            if(data == null) {
                return null;
            }
            using(var output = new MemoryStream()) {
                using(var outputZipper = new DeflateStream(output, CompressionMode.Compress))
                using(var input = new MemoryStream(data, 0, data.Length, writable: false, publiclyVisible: true)) {
                    CopyTo(input, outputZipper);
                }
                // ToArray runs after the DeflateStream is disposed, because that dispose writes
                // the final compressed block; it also closes output, which ToArray still permits.
                return output.ToArray();
            }
        }

        [Obsolete("DONT_USE_ON_UNITY")]
        public static byte[] Inflate(this byte[] data)
        {
            if(data == null) {
                return null;
            }
            // The compressed bytes are wrapped in a read-only MemoryStream and decompressed until
            // the DeflateStream reports end of data; corrupt input makes the read throw.
            using(var input = new DeflateStream(new MemoryStream(data, 0, data.Length, writable: false, publiclyVisible: true), CompressionMode.Decompress))
            using(var output = new MemoryStream()) {
                CopyTo(input, output);
                return output.ToArray();
            }
        }

        #endregion

        #region LZMA-extension

        /// <summary>
        /// Round-trips three concatenated SHA-512 hex strings through CompressLZMA and
        /// DecompressLZMA and checks the bytes match; the Conditional attribute drops calls unless
        /// UNITY_EDITOR is defined.
        /// </summary>
        [TestMethod, System.Diagnostics.Conditional("UNITY_EDITOR")]
        private static void TestLZMA()
        {
            var source = Encoding.UTF8.GetBytes("test".SHA512() + "asd".SHA512() + "zz".SHA512());
            Assert.Equal(source, source.CompressLZMA().DecompressLZMA());
        }

        /// <summary>
        /// The dictionary size is the input length rounded down to a multiple of 1024, clamped to
        /// 1024..32768: 5000 bytes gives 4096, 100 gives 1024, and 100000 gives 32768.
        /// </summary>
        private static void SetupLZMA(SevenZip.Compression.LZMA.Encoder e, int dataLen)
        {
            var dictionary = Math.Min(0x8000, Math.Max(0x400, dataLen / 0x400 * 0x400));
            var posStateBits = 2; // 0..4
            var numLiteralsContextBits = 3; // 0..8
            var numLiteralsPosBits = 0; // 0..4
            int algorithm = 2;
            // Evaluates to 128.
            var numFastBytes = (7 + 1) * 16; // 5..273
            var mf = "bt4";
            // Asks the encoder to write an end marker after the last compressed byte.
            var eos = true;

            CoderPropID[] propIDs = {
                CoderPropID.DictionarySize, CoderPropID.PosStateBits,
                CoderPropID.LitContextBits, CoderPropID.LitPosBits,
                CoderPropID.Algorithm,
                CoderPropID.NumFastBytes,   CoderPropID.MatchFinder,
                CoderPropID.EndMarker
            };
            object[] properties = {
                dictionary, posStateBits, numLiteralsContextBits, numLiteralsPosBits,
                algorithm, numFastBytes, mf, eos
            };
            e.SetCoderProperties(propIDs, properties);
        }

        /// <summary>
        /// Output layout: the encoder's 5 property bytes, the input length as a 4-byte Int32 in
        /// BitConverter byte order, then the compressed data; DecompressLZMA reads back exactly
        /// this layout.
        /// </summary>
        public static byte[] CompressLZMA(this byte[] data)
        {
            if(data == null) {
                return null;
            }
            var enc = new SevenZip.Compression.LZMA.Encoder();
            SetupLZMA(enc, data.Length);
            // Only an initial capacity guess of three quarters of the input, so 1000 bytes start
            // with 750; the stream grows if the output is larger.
            var estimatedSize = System.Math.Max(16, data.Length * 75 / 100);
            using(var dst = new MemoryStream(estimatedSize)) {
                enc.WriteCoderProperties(dst); // Write LZMA properties uncompressed size
                dst.Write(BitConverter.GetBytes(data.Length), 0, 4);
                enc.Code(new MemoryStream(data, 0, data.Length, false, true), dst, 0L, 0L, null);
                return dst.ToArray();
            }
        }

        /// <summary>
        /// Needs at least the 9-byte header CompressLZMA writes; shorter input throws
        /// ArgumentException.
        /// </summary>
        public static byte[] DecompressLZMA(this byte[] data)
        {
            if(data == null) {
                return null;
            }
            int headerSize = 5;
            int dataSizeLen = 4;
            if(data.Length < headerSize + dataSizeLen)
                throw new ArgumentException("Bad LZMA stream. Props not found.");

            var ofs = headerSize;
            // Reads the stored length from bytes 5..8 and moves ofs to 9, where the compressed
            // data begins.
            var uncompressedSize = data.ReadInt32(ref ofs);
            var dec = new SevenZip.Compression.LZMA.Decoder();
            // Given the whole array; the decoder takes its properties from the leading bytes.
            dec.SetDecoderProperties(data);

            // The stored length sets both the output capacity and the decode limit; a negative
            // value makes the MemoryStream constructor throw.
            using(var outStream = new MemoryStream(uncompressedSize)) {
                var inStream = new MemoryStream(data, ofs, data.Length - ofs, false, true);
                dec.Code(inStream, outStream, inStream.Length, uncompressedSize, null);
                return outStream.ToArray();
            }
        }

        #endregion
    }
}
