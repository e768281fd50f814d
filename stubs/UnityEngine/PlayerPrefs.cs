// Stand-in for Unity's PlayerPrefs, the device's key-value store, kept in memory. As in Unity, a key
// read as another type than it was stored with answers the default.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private static readonly Dictionary<string, object> sValues = new Dictionary<string, object>();

		public static void SetInt(string key, int value) { sValues[key] = value; }
		public static void SetFloat(string key, float value) { sValues[key] = value; }
		public static void SetString(string key, string value) { sValues[key] = value; }

		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }

		public static bool HasKey(string key) { return sValues.ContainsKey(key); }
		public static void DeleteKey(string key) { sValues.Remove(key); }
		public static void DeleteAll() { sValues.Clear(); }

		private static T Get<T>(string key, T defaultValue)
		{
			object value;
			return sValues.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
		}
	}
}
