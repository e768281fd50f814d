// Stand-in for Unity's textures: Texture, Texture2D, RenderTexture and TextureFormat. Nothing is drawn:
// a texture's pixels stay blank, except that a texture made from downloaded bytes keeps them; its
// size is read from the PNG header. EncodeToPNG writes a real PNG file.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat
	{
		RGBA32 = 4,
		ARGB32 = 5,
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}

		public int depth { get; private set; }
	}

	public class Texture2D : Texture
	{
		private static readonly byte[] sPngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
		private static uint[] sCrcTable;

		// the image file this texture was made from (null: blank pixels)
		private byte[] mImage;

		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			if (width <= 0 || height <= 0)
				throw new ArgumentException("Failed to create texture because of invalid parameters.");
			this.width = width;
			this.height = height;
			this.format = format;
		}

		public TextureFormat format { get; private set; }

		// a texture made from a downloaded file; Unity shows an 8x8 image where it is no image it reads
		internal static Texture2D FromImageBytes(byte[] data)
		{
			bool png = IsPng(data);
			var res = new Texture2D(png ? ReadInt(data, 16) : 8, png ? ReadInt(data, 20) : 8, TextureFormat.RGBA32, false);
			if (png) res.mImage = data;
			return res;
		}

		internal static bool IsPng(byte[] data)
		{
			if (data == null || data.Length < 24) return false;
			for (int i = 0; i < sPngSignature.Length; i++)
				if (data[i] != sPngSignature[i]) return false;
			return ReadInt(data, 16) > 0 && ReadInt(data, 20) > 0;
		}

		// the camera draws nothing, so what is read is blank
		public void ReadPixels(Rect source, int destX, int destY)
		{
			mImage = null;
		}

		public byte[] EncodeToPNG()
		{
			if (mImage != null) return (byte[])mImage.Clone();
			var file = new MemoryStream();
			file.Write(sPngSignature, 0, sPngSignature.Length);
			var header = new byte[13];
			WriteInt(header, 0, width);
			WriteInt(header, 4, height);
			header[8] = 8; // bits per channel
			header[9] = 6; // RGBA
			WriteChunk(file, "IHDR", header);
			var pixels = new MemoryStream();
			using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
			{
				var row = new byte[1 + width * 4]; // filter byte 0, then transparent black pixels
				for (int y = 0; y < height; y++) zlib.Write(row, 0, row.Length);
			}
			WriteChunk(file, "IDAT", pixels.ToArray());
			WriteChunk(file, "IEND", new byte[0]);
			return file.ToArray();
		}

		private static void WriteChunk(Stream file, string type, byte[] data)
		{
			var head = new byte[8];
			WriteInt(head, 0, data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			file.Write(head, 0, 8);
			file.Write(data, 0, data.Length);
			uint crc = Crc(0xFFFFFFFF, head, 4, 4);
			crc = Crc(crc, data, 0, data.Length) ^ 0xFFFFFFFF;
			var tail = new byte[4];
			WriteInt(tail, 0, (int)crc);
			file.Write(tail, 0, 4);
		}

		private static uint Crc(uint crc, byte[] data, int offset, int count)
		{
			if (sCrcTable == null)
			{
				var table = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
					table[n] = c;
				}
				sCrcTable = table;
			}
			for (int i = offset; i < offset + count; i++)
				crc = sCrcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
			return crc;
		}

		private static int ReadInt(byte[] data, int offset)
		{
			return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
		}

		private static void WriteInt(byte[] data, int offset, int value)
		{
			data[offset] = (byte)(value >> 24);
			data[offset + 1] = (byte)(value >> 16);
			data[offset + 2] = (byte)(value >> 8);
			data[offset + 3] = (byte)value;
		}
	}
}
