// Stand-in for Unity's Resources and TextAsset: Resources.Load(name) reads the file
// Application.dataPath/Resources/<name>.<any extension> (names matched case-insensitively) as a
// TextAsset; null where there is none.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private readonly byte[] mBytes;

		internal TextAsset(byte[] bytes)
		{
			mBytes = bytes;
		}

		public byte[] bytes { get { return (byte[])mBytes.Clone(); } }

		public string text { get { return Decode(mBytes); } }

		// UTF-8 without its byte order mark, as Unity reads text
		internal static string Decode(byte[] data)
		{
			int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
			return Encoding.UTF8.GetString(data, skip, data.Length - skip);
		}

		public override string ToString()
		{
			return text;
		}
	}

	public static class Resources
	{
		public static Object Load(string path)
		{
			var current = Path.Combine(Application.dataPath, "Resources");
			var parts = path.Replace('\\', '/').Split('/');
			for (int i = 0; i < parts.Length && current != null; i++)
			{
				if (!Directory.Exists(current)) return null;
				var last = i == parts.Length - 1;
				string found = null;
				foreach (var entry in last ? Directory.GetFiles(current) : Directory.GetDirectories(current))
				{
					var entryName = Path.GetFileName(entry);
					if (last && entryName.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
					if (string.Equals(last ? Path.GetFileNameWithoutExtension(entryName) : entryName, parts[i], StringComparison.OrdinalIgnoreCase))
					{
						found = entry;
						break;
					}
				}
				current = found;
			}
			if (current == null) return null;
			// Any matching file, images included, becomes a TextAsset of its raw bytes in this
			// stub, unlike Unity, where an imported image loads as a Texture2D.
			var asset = new TextAsset(File.ReadAllBytes(current));
			asset.name = Path.GetFileNameWithoutExtension(current);
			return asset;
		}
	}
}
