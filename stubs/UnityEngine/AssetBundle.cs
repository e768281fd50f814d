// Stand-in for Unity's AssetBundle: a bundle file is a zip archive, one entry an asset. An asset is
// named as in Unity, case-insensitively, by its entry path, its file name, or its file name without
// extension. A .png entry loads as a Texture2D, any entry as a TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		private readonly Dictionary<string, byte[]> mEntries = new Dictionary<string, byte[]>();
		private readonly Dictionary<string, Object> mLoaded = new Dictionary<string, Object>();

		private AssetBundle(string bundleName, Stream zip)
		{
			name = bundleName;
			using (var archive = new ZipArchive(zip, ZipArchiveMode.Read))
			{
				foreach (var entry in archive.Entries)
				{
					if (entry.FullName.EndsWith("/")) continue;
					var data = new MemoryStream();
					using (var s = entry.Open()) s.CopyTo(data);
					mEntries[entry.FullName] = data.ToArray();
				}
			}
		}

		// null (and an error logged) where the file is missing or no bundle
		public static AssetBundle LoadFromFile(string path)
		{
			try
			{
				using (var file = File.OpenRead(path))
					return new AssetBundle(Path.GetFileName(path), file);
			}
			catch (Exception e) when (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException)
			{
				Debug.LogError("Unable to open archive file: " + path);
				return null;
			}
		}

		internal static AssetBundle LoadFromBytes(byte[] data, string url)
		{
			try
			{
				return new AssetBundle(Path.GetFileName(url), new MemoryStream(data));
			}
			catch (InvalidDataException)
			{
				Debug.LogError("The AssetBundle '" + url + "' can't be loaded because it is not a valid AssetBundle.");
				return null;
			}
		}

		public bool Contains(string name)
		{
			return Find(name) != null;
		}

		public Object LoadAsset(string name)
		{
			return LoadAsset(name, typeof(Object));
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return (T)LoadAsset(name, typeof(T));
		}

		// the same object while the bundle is loaded; null where there is no asset of that name and type
		public Object LoadAsset(string name, Type type)
		{
			var key = Find(name);
			if (key == null) return null;
			var data = mEntries[key];
			bool texture = type != typeof(TextAsset) && type.IsAssignableFrom(typeof(Texture2D))
				&& key.EndsWith(".png", StringComparison.OrdinalIgnoreCase) && Texture2D.IsPng(data);
			if (!texture && !type.IsAssignableFrom(typeof(TextAsset))) return null;
			var cacheKey = (texture ? "t:" : "a:") + key;
			Object asset;
			if (!mLoaded.TryGetValue(cacheKey, out asset))
			{
				asset = texture ? Texture2D.FromImageBytes(data) : new TextAsset(data);
				asset.name = Path.GetFileNameWithoutExtension(key);
				mLoaded[cacheKey] = asset;
			}
			return asset;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
			{
				foreach (var asset in mLoaded.Values) Destroy(asset);
			}
			mLoaded.Clear();
			mEntries.Clear();
			Destroy(this);
		}

		private string Find(string name)
		{
			if (name == null) return null;
			foreach (var key in mEntries.Keys)
				if (string.Equals(key, name, StringComparison.OrdinalIgnoreCase)) return key;
			foreach (var key in mEntries.Keys)
			{
				var file = Path.GetFileName(key);
				if (string.Equals(file, name, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase))
					return key;
			}
			return null;
		}
	}
}
