/*
 * Parses a JSON array of bundle entries with MiniJSON into descriptors, taking name and url as
 * strings and size and crc as optional numbers that default to 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace AssetBundles
{
	// one bundle of assets.json: [{"name": "...", "url": "...", "size": 123, "crc": 0}]
	public class AssetBundleDescriptor
	{
		public string name;
		public string url;
		public long size;
		public uint crc;

		public static List<AssetBundleDescriptor> LoadFromJson(string text)
		{
			var res = new List<AssetBundleDescriptor>();
			var list = MiniJSON.Json.Deserialize(text) as IList;
			// Text that is not a JSON array gives an empty list instead of an error.
			if (list == null) return res;
			foreach (IDictionary item in list)
			{
				res.Add(new AssetBundleDescriptor
				{
					name = (string)item["name"],
					url = (string)item["url"],
					size = item.Contains("size") ? Convert.ToInt64(item["size"]) : 0,
					crc = item.Contains("crc") ? Convert.ToUInt32(item["crc"]) : 0,
				});
			}
			return res;
		}
	}
}
