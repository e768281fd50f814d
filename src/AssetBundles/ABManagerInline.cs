using System.Collections.Generic;
using System.IO;
using ALNOMEX;
using UnityEngine;

namespace AssetBundles
{
	// bundles built into the application: the file name of a bundle is the name of its asset in lower case
	public static class ABManagerInline
	{
		static readonly Dictionary<string, AssetBundle> mBundles = new Dictionary<string, AssetBundle>();

		public static Object GetAsset(string name)
		{
			var lowerName = name.ToLower();
			AssetBundle bundle;
			if (!mBundles.TryGetValue(lowerName, out bundle))
			{
				var path = Path.Combine(AssetBundleLoader.builtinAssetsPath, lowerName);
				if (!File.Exists(path)) return null;
				bundle = AssetBundle.LoadFromFile(path);
				mBundles[lowerName] = bundle;
			}
			if (bundle == null || !bundle.Contains(lowerName)) return null;
			return bundle.LoadAsset(lowerName);
		}
	}
}
