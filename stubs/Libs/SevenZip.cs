// Replaces the LZMA SDK's C# coder (SevenZip.CoderPropID, ICodeProgress, Compression.LZMA.Encoder and
// Decoder): the members ALNOMEX.Digest calls, handing on to SharpCompress's LzmaStream. SharpCompress
// takes dictionary size, fast bytes and end marker; the other properties must keep the values it
// fixes (pb 2, lc 3, lp 0, algorithm 2, match finder bt4). Progress is not reported.
using System;
using System.Collections.Generic;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip
{
	public enum CoderPropID
	{
		DictionarySize, PosStateBits, LitContextBits, LitPosBits, Algorithm, NumFastBytes, MatchFinder, EndMarker
	}

	public interface ICodeProgress
	{
		void SetProgress(long inSize, long outSize);
	}
}

namespace SevenZip.Compression.LZMA
{
	public class Encoder
	{
		private static readonly Dictionary<CoderPropID, object> Fixed = new Dictionary<CoderPropID, object>
		{
			{ CoderPropID.PosStateBits, 2 }, { CoderPropID.LitContextBits, 3 }, { CoderPropID.LitPosBits, 0 },
			{ CoderPropID.Algorithm, 2 }, { CoderPropID.MatchFinder, "bt4" }
		};

		private int mDictionary = 1 << 22;
		private int mNumFastBytes = 32;
		private bool mEndMarker;

		public void SetCoderProperties(CoderPropID[] propIDs, object[] properties)
		{
			for (int i = 0; i < propIDs.Length; i++)
			{
				switch (propIDs[i])
				{
					case CoderPropID.DictionarySize: mDictionary = (int)properties[i]; break;
					case CoderPropID.NumFastBytes: mNumFastBytes = (int)properties[i]; break;
					case CoderPropID.EndMarker: mEndMarker = (bool)properties[i]; break;
					default:
						if (!Equals(Fixed[propIDs[i]], properties[i]))
							throw new NotSupportedException("LZMA property " + propIDs[i] + " must be " + Fixed[propIDs[i]]);
						break;
				}
			}
		}

		private LzmaStream Open(Stream outStream)
		{
			return new LzmaStream(new LzmaEncoderProperties(mEndMarker, mDictionary, mNumFastBytes), false, outStream);
		}

		// the 5 property bytes
		public void WriteCoderProperties(Stream outStream)
		{
			using (var lzma = Open(Stream.Null))
			{
				outStream.Write(lzma.Properties, 0, lzma.Properties.Length);
			}
		}

		// encodes inStream to its end (the sizes are not used, as in the SDK)
		public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
		{
			using (var lzma = Open(outStream))
			{
				inStream.CopyTo(lzma);
			}
		}
	}

	public class Decoder
	{
		private byte[] mProperties;

		// reads the first 5 bytes
		public void SetDecoderProperties(byte[] properties)
		{
			if (properties.Length < 5) throw new ArgumentException("LZMA properties need 5 bytes");
			mProperties = new byte[5];
			Array.Copy(properties, mProperties, 5);
		}

		// decodes outSize bytes (none when outSize is 0, as in the SDK)
		public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
		{
			if (outSize == 0) return;
			using (var lzma = new LzmaStream(mProperties, inStream, inSize, outSize))
			{
				lzma.CopyTo(outStream);
			}
		}
	}
}
