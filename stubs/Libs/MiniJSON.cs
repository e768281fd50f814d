// Replaces MiniJSON (MiniJSON.Json.Serialize/Deserialize). Deserialize hands on to System.Text.Json:
// objects become Dictionary<string, object>, arrays List<object>, whole numbers long, other numbers
// double; invalid text gives null. Serialize writes compact JSON of IDictionary, IList, strings,
// chars, bools, numbers (invariant culture) and null; anything else as the string of its ToString().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				// System.Text.Json refuses nesting deeper than 64 levels by default, so such text
				// gives null in this stub, while MiniJSON's recursive parser reads it.
				using (var doc = JsonDocument.Parse(json))
				{
					return FromElement(doc.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		private static object FromElement(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var dict = new Dictionary<string, object>();
					foreach (var p in e.EnumerateObject()) dict[p.Name] = FromElement(p.Value);
					return dict;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (var x in e.EnumerateArray()) list.Add(FromElement(x));
					return list;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number:
					long l;
					if (e.TryGetInt64(out l)) return l;
					return e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		public static string Serialize(object obj)
		{
			var sb = new StringBuilder();
			Write(sb, obj);
			return sb.ToString();
		}

		private static void Write(StringBuilder sb, object value)
		{
			if (value == null) sb.Append("null");
			else if (value is string) WriteString(sb, (string)value);
			else if (value is bool) sb.Append((bool)value ? "true" : "false");
			else if (value is IList)
			{
				sb.Append('[');
				bool first = true;
				foreach (var x in (IList)value)
				{
					if (!first) sb.Append(',');
					first = false;
					Write(sb, x);
				}
				sb.Append(']');
			}
			else if (value is IDictionary)
			{
				sb.Append('{');
				bool first = true;
				var dict = (IDictionary)value;
				foreach (var key in dict.Keys)
				{
					if (!first) sb.Append(',');
					first = false;
					WriteString(sb, key.ToString());
					sb.Append(':');
					Write(sb, dict[key]);
				}
				sb.Append('}');
			}
			else if (value is char) WriteString(sb, value.ToString());
			else if (value is float) sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
			else if (value is double || value is decimal) sb.Append(Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture));
			else if (value is int || value is uint || value is long || value is ulong || value is short || value is ushort || value is byte || value is sbyte)
				sb.Append(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
			else WriteString(sb, value.ToString());
		}

		// non-ASCII and control characters become \uXXXX, as MiniJSON writes them
		private static void WriteString(StringBuilder sb, string s)
		{
			SimpleJSON.JSONNode.WriteString(sb, s, asciiOnly: true);
		}
	}
}
