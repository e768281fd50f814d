using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using AssetBundles;
using Extensions;

namespace ALNOMEX
{
	public class LoadedAsset
	{
		private AssetBundleDescriptor mDescriptor;
		private AssetBundle mBundle;
		public LoadedAsset(AssetBundleDescriptor descriptor, AssetBundle bundle)
		{
			mDescriptor = descriptor;
			mBundle = bundle;
		}

		public string name { get { return mDescriptor.name; } }
		public bool Contains(string name)
		{
			return mBundle.Contains(name);
		}
		public UnityEngine.Object Load(string name, Type type)
		{
			return mBundle.LoadAsset(name, type);
		}
		public AssetBundle bundle { get { return mBundle; } }
	}

	public static class AssetBundleLoader
	{
		readonly static private List<LoadedAsset> mLoadedAssets = new List<LoadedAsset>();
		public static string builtinAssetsPath { get { return Application.streamingAssetsPath; } }
		private static string MakeURL(string fileName)
		{
			if (fileName.IsNullOrEmpty()) throw new ArgumentNullException();
			if (fileName.StartsWith("http") || fileName.StartsWith("file")) return fileName;
#if UNITY_WEBGL
			return System.IO.Path.Combine(Application.streamingAssetsPath, fileName);
#else
			if (Application.platform == RuntimePlatform.Android) return System.IO.Path.Combine(Application.streamingAssetsPath, fileName);
			return "file://" + System.IO.Path.Combine(Application.streamingAssetsPath, fileName);
#endif
		}
		public static void UnloadAll()
		{
			foreach (var asset in mLoadedAssets)
			{
				asset.bundle.Unload(true);
			}
			mLoadedAssets.Clear();
		}
		public static IEnumerator RefreshAssets(System.Action<string> onStatus, System.Action<double, double> onData, int version)
		{
			var assetsUrl = MakeURL("assets.json");
			Log.Trace("Load: {0}", assetsUrl);
			var descriptor = new WWW(assetsUrl);
			for (int i = 0; i < 10; i++)
			{
				if (descriptor.isDone) break;
				yield return new WaitForSeconds(0.3f);
			}
			if (descriptor.isDone == false)
			{
				Log.Trace("[AssetBundleLoader] TIMEOUT: cannot load {0}, error={1}", assetsUrl, descriptor.error);
				descriptor.Dispose();
				yield break;
			}
			if (descriptor.error.IsNullOrEmpty() == false)
			{
				Log.Trace("File not found: {0}", assetsUrl);
				descriptor.Dispose();
				yield break;
			}
			Log.Trace("[AssetBundleLoader] descriptor.text={0}", descriptor.text);
			var assetsToProcess = AssetBundleDescriptor.LoadFromJson(descriptor.text);
			descriptor.Dispose();
			var totalSize = assetsToProcess.Sum(x => x.size);
			long processedBytes = 0;
			Log.Trace("[AssetBundleLoader] assetsToProcess.Count={0}", assetsToProcess.Count);

			foreach (var assetDescriptor in assetsToProcess)
			{
				var url = MakeURL(assetDescriptor.url);
				onStatus.Fire("Load bundle: " + assetDescriptor.name);
				Log.Trace("Load: {0}", url);
				var asset = WWW.LoadFromCacheOrDownload(url, version, assetDescriptor.crc);
				yield return asset;
				processedBytes += assetDescriptor.size;
				onData.Fire(totalSize, processedBytes);
				if (asset.assetBundle != null) mLoadedAssets.Add(new LoadedAsset(assetDescriptor, asset.assetBundle));
				asset.Dispose();
			}
		}

		public static bool ContainsAsset(string name)
		{
			try { LoadAsset<UnityEngine.Object>(name); return true; }
			catch (ArgumentException) { }
			return false;
		}

		public static T TryLoadAsset<T>(string name) where T : UnityEngine.Object
		{
			var lowerName = name.ToLower();
			var asset = mLoadedAssets.Find(x => x.name == lowerName);
			if (asset != null && asset.Contains(lowerName)) return (T)asset.Load(lowerName, typeof(T));

			var assbObj = ABManagerInline.GetAsset(name) as T;
			if (assbObj != null) return assbObj;

			var bundlelessObj = Resources.Load(name) as T;
			if (bundlelessObj != null) return bundlelessObj;

			return null;
		}
		public static T LoadAsset<T>(string name) where T : UnityEngine.Object
		{
			var res = TryLoadAsset<T>(name);
			if (res != null) return res;
			throw new ArgumentException("Cant load resource: " + name);
		}

		public static TextAsset LoadTextAsset(string name)
		{
			return LoadAsset<TextAsset>(name);
		}

		public static int GetContentVersion(int currentVersion)
		{
			return currentVersion;
		}
	}
}
