/*
 * Presents any IDictionary as a JSON object and uses reflection to convert between such
 * dictionaries and plain .NET objects. FromObject turns public fields and readable properties into
 * a dictionary and can walk nested dictionaries, lists and objects. ToObject goes the other way:
 * it fills a new instance from matching keys and coerces each value through ConvertToType. The
 * typed getters read a key and parse its text, returning the supplied default when the key is
 * absent. ToJson gathers JsonObjects into a JsonArray so they serialize as one array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MiniJSON;
using Extensions;

namespace ALNOMEX
{
	public static class JsonExtension
	{
		/// <summary>
		/// Each element is added as the JsonObject itself, and the array is serialized once,
		/// formatted with tabs when requested.
		/// </summary>
		public static string ToJson<T>(this IEnumerable<T> arr, bool formatted = false) where T : JsonObject
		{
			var res = new JsonArray();
			foreach (var x in arr) res.Add(x);
			return res.ToString(formatted);
		}
	}

	// json object stored as a dictionary T<object, object> (in the inner structure)
	//  very smilar to Hashtable, but has some improvements (like GetEnum function)
	public class JsonObject : IDictionary
	{
		private IDictionary mData;
		public JsonObject(IDictionary data)
		{
			if (data == null) throw new ArgumentNullException("data");
			mData = data;
		}

		public JsonObject() : this(new Hashtable()) { }

		public static JsonObject FromObject(object o, bool recursive = false)
		{
			// Handle NULL as null object
			if (o == null) return null;

			// An existing JsonObject is returned as the same instance, not a copy, even when
			// recursive is set.
			if (o is JsonObject) return (JsonObject)o;
			object res = FromObjectInternal(o, recursive);
			// Only dictionary results are accepted; a list converted recursively becomes an object
			// array and throws here.
			if (res is IDictionary)
				return new JsonObject((IDictionary)res);
			else throw new InvalidOperationException("Cannot create JsonObject from type " + o.GetType());
		}

		private static object FromObjectInternal(object o, bool recursive)
		{
#pragma warning disable 219
			if (o is IDictionary)
			{
				// Without recursion the dictionary is returned unchanged and then wrapped
				// directly. With recursion a new dictionary with string keys is built, so keys 1
				// and "1" collapse into one entry and the later one wins.
				if (recursive)
				{
					var dict = (IDictionary)o;
					var values = new Dictionary<string, object>(dict.Count);
					foreach (var x in dict.Keys)
					{
						object val = dict[x];
						values[x.ToString()] = IsScalarObject(val) ? val : FromObjectInternal(val, true);
					}
					return values;
				}
				return o;
			}
			else if (o is IList && recursive)
			{
				var arr = (IList)o;
				var values = new object[arr.Count];
				for (int i = 0; i < arr.Count; i++)
				{
					var val = arr[i];
					values[i] = IsScalarObject(val) ? val : FromObjectInternal(val, true);
				}
				return values;
			}
			else
			{
				var type = o.GetType();
				// GetMembers yields only public members, so each public field and each readable,
				// non-indexed property becomes a key named after the member.
				var valuesMembers = type.GetMembers();
				var values = new Dictionary<string, object>();
				foreach (var vm in valuesMembers)
				{
					var vmf = vm as FieldInfo;
					if (vmf != null && vmf.IsPublic)
					{
						var val = vmf.GetValue(o);
						values[vmf.Name] = recursive && !IsScalarObject(val) ? FromObjectInternal(val, true) : val;
					}
					else
					{
						var vmp = vm as PropertyInfo;
						if (vmp != null)
						{
							if (!vmp.IsSpecialName && vmp.CanRead && vmp.GetIndexParameters().Length == 0)
							{
								var val = vmp.GetValue(o, null);
								values[vmp.Name] = recursive && !IsScalarObject(val) ? FromObjectInternal(val, true) : val;
							}
						}
					}
				}
				return values;
			}
#pragma warning restore 219
		}

		public static bool IsScalarObject(object obj)
		{
			// During recursive conversion, scalar values, including null, are stored as they are
			// instead of being reflected.
			return obj == null || IsScalarType(obj.GetType());
		}
		public static bool IsScalarType(Type type)
		{
			return
				type == typeof(string) ||
				type == typeof(char) ||
				type == typeof(bool) ||
				type == typeof(int) || type == typeof(uint) ||
				type == typeof(long) || type == typeof(ulong) ||
				type == typeof(byte) || type == typeof(sbyte) ||
				type == typeof(short) || type == typeof(ushort) ||
				type == typeof(float) || type == typeof(double) ||
				type == typeof(decimal) || type.IsEnum || type == typeof(DateTime);
		}

		public static T ToObject<T>(string jsonObjectString) where T : new()
		{
			var data = MiniJSON.Json.Deserialize(jsonObjectString);
			var dict = data as IDictionary;
			// An error is logged only when the result is null for text other than the literal
			// null; a valid JSON array or scalar returns default(T) without logging.
			if (data == null && jsonObjectString != "null") Log.Error("[JsonObject] Invalid json object string '{0}'", jsonObjectString);
			if (dict != null) return ToObject<T>(dict);
			return default(T);
		}

		private static object ConvertToType(object from, Type toType)
		{
			// Null, and values already of the target type, pass through unchanged.
			if (from == null || from.GetType() == toType) return from;
			var fromType = from.GetType();

			if (toType.IsPrimitive)
			{
				// For example, a long 7 stored into an int field becomes int 7.
				return Convert.ChangeType(from, toType);
			}

			// Only generic List sources are converted, and only into string, int or float arrays,
			// element by element through this same method.
			if (toType.IsArray && fromType.IsGenericType && fromType.GetGenericTypeDefinition() == typeof(List<>))
			{
				var arr = from as IList;
				var elementType = toType.GetElementType();
				IList res = null;
				if (elementType == typeof(string)) res = new string[arr.Count];
				else if (elementType == typeof(int)) res = new int[arr.Count];
				else if (elementType == typeof(float)) res = new float[arr.Count];
				else throw new InvalidCastException("Unsupported array element type " + toType.GetElementType());
				for (int i = 0; i < arr.Count; i++) res[i] = ConvertToType(arr[i], elementType);
				return res;
			}

			// Any other case throws, such as a nested dictionary into a class field or text into
			// an enum field.
			throw new InvalidOperationException(string.Format("Cannot convert {0} to {1}", fromType, toType));
		}
		public static T ToObject<T>(IDictionary dict) where T : new()
		{
			var res = new T();
			var type = typeof(T);
			var members = type.GetMembers();
			foreach (var member in members)
			{
				// Members with no matching key keep the values that new T gave them.
				if (dict.Contains(member.Name) == false) continue; // skip undefined members
				var value = dict[member.Name];
				var fieldInfo = member as FieldInfo;
				if (fieldInfo != null) fieldInfo.SetValue(res, ConvertToType(value, fieldInfo.FieldType));
				else
				{
					var propInfo = member as PropertyInfo;
					if (propInfo != null)
					{
						// Properties without a setter are skipped.
						if (!propInfo.IsSpecialName && propInfo.CanWrite)
							propInfo.SetValue(res, ConvertToType(value, propInfo.PropertyType), null);
					}
				}
			}
			return res;
		}
		public IDictionary InternalData { get { return mData; } }
		public void Add(object key, object value) { mData.Add(key, value); }
		public void Clear() { mData.Clear(); }
		public bool Contains(object key) { return mData.Contains(key); }
		public IDictionaryEnumerator GetEnumerator() { return mData.GetEnumerator(); }
		public bool IsFixedSize { get { return mData.IsFixedSize; } }
		public bool IsReadOnly { get { return mData.IsReadOnly; } }
		public ICollection Keys { get { return mData.Keys; } }
		public void Remove(object key) { mData.Remove(key); }
		public ICollection Values { get { return mData.Values; } }
		public object this[object key] { get { return mData[key]; } set { mData[key] = value; } }
		public JsonObject GetObject(string key, JsonObject defaultValue = null)
		{
			// The nested value is wrapped without recursion, so a stored dictionary stays shared
			// with this object.
			return Contains(key) ? JsonObject.FromObject(mData[key]) : defaultValue;
		}
		public JsonArray GetArray(string key, JsonArray defaultValue = null)
		{
			// The stored value must be an IList, or the cast throws.
			return Contains(key) ? new JsonArray((IList)mData[key]) : defaultValue;
		}
		public string GetString(string key, string defaultValue = null)
		{
			return Contains(key) ? mData[key].ToString() : defaultValue;
		}
		public int GetInt(string key, int defaultValue = 0)
		{
			// Values are read through their text, so a stored long 5 and a string "5" go through
			// the same parse.
			return Contains(key) ? StringConverter.ToInt32(mData[key].ToString()) : defaultValue;
		}
		public float GetFloat(string key, float defaultValue = 0.0f)
		{
			return Contains(key) ? StringConverter.ToFloat(mData[key].ToString()) : defaultValue;
		}
		public bool GetBoolean(string key, bool defaultValue = false)
		{
			return Contains(key) ? StringConverter.ToBoolean(mData[key].ToString()) : defaultValue;
		}
		public DateTime GetDateTime(string key, DateTime defaultValue = default(DateTime))
		{
			return Contains(key) ? StringConverter.ToDateTime(mData[key].ToString()) : defaultValue;
		}
		public DateTime GetUtcServerDate(string key, DateTime defValue = default(DateTime))
		{
			// The parsed value is shifted by the current difference between UTC and local time; in
			// a UTC+3 zone this subtracts three hours.
			return Contains(key) ? StringConverter.ServerDateFromString(mData[key].ToString()) + (DateTime.UtcNow - DateTime.Now): defValue;
		}
		public T GetEnum<T>(string key, T defValue = default(T))
		{
			if (!Contains(key)) return defValue;
			return StringUtils.ParseEnumOrDefault<T>(mData[key].ToString(), defValue);
		}
		public void CopyTo(Array array, int index) { mData.CopyTo(array, index); }
		public int Count { get { return mData.Count; } }
		public bool IsSynchronized { get { return mData.IsSynchronized; } }
		public object SyncRoot { get { return mData.SyncRoot; } }
		IEnumerator IEnumerable.GetEnumerator() { return mData.GetEnumerator(); }
		public override string ToString()
		{
			return Json.Serialize(this);
		}
		public string ToString(bool formatted)
		{
			var unformattedString = this.ToString();
			if (!formatted) return unformattedString;
			return JsonHelper.FormatJsonString(unformattedString, "\t");
		}
	}
}
