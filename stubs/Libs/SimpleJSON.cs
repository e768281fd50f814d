// Replaces SimpleJSON (the JSONNode/JSONClass/JSONData flavour): the members the scripts call.
// Parsing hands on to System.Text.Json; a missing key or index answers a JSONLazyCreator, which
// equals null, has Value "" and adds itself to its parent when something is assigned through it.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
	public abstract class JSONNode
	{
		public virtual JSONNode this[int aIndex] { get { return null; } set { } }
		public virtual JSONNode this[string aKey] { get { return null; } set { } }
		public virtual string Value { get { return ""; } set { } }
		public virtual int Count { get { return 0; } }

		public virtual void Add(string aKey, JSONNode aItem) { }
		public virtual void Add(JSONNode aItem) { Add("", aItem); }

		public int AsInt
		{
			get
			{
				int v;
				return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
			}
		}
		public float AsFloat
		{
			get
			{
				float v;
				return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f;
			}
		}
		public JSONArray AsArray { get { return this as JSONArray; } }
		public JSONClass AsObject { get { return this as JSONClass; } }

		internal abstract void Write(StringBuilder sb);
		public override string ToString()
		{
			var sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}

		// a JSON string; control characters (and, asciiOnly, non-ASCII ones: MiniJSON's form) become \uXXXX
		internal static void WriteString(StringBuilder sb, string s, bool asciiOnly = false)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						// SimpleJSON's own escaping passes control characters other than the named
						// escapes through unchanged, unlike this branch.
						if (c < ' ' || (asciiOnly && c > '~')) sb.Append("\\u").Append(((int)c).ToString("x4"));
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}

		public static implicit operator JSONNode(string s) { return new JSONData(s); }
		public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }
		public static bool operator ==(JSONNode a, object b) { return ReferenceEquals(a, b) || (b == null && a is JSONLazyCreator); }
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj) { return this == obj; }
		public override int GetHashCode() { return base.GetHashCode(); }
	}

	public class JSONArray : JSONNode
	{
		private readonly List<JSONNode> mList = new List<JSONNode>();

		public override JSONNode this[int aIndex]
		{
			get { return aIndex < 0 || aIndex >= mList.Count ? new JSONLazyCreator(this) : mList[aIndex]; }
			set
			{
				if (aIndex < 0 || aIndex >= mList.Count) mList.Add(value);
				else mList[aIndex] = value;
			}
		}
		public override JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this); }
			set { mList.Add(value); }
		}
		public override int Count { get { return mList.Count; } }
		public override void Add(string aKey, JSONNode aItem) { mList.Add(aItem); }

		internal override void Write(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < mList.Count; i++)
			{
				if (i > 0) sb.Append(',');
				mList[i].Write(sb);
			}
			sb.Append(']');
		}
	}

	// keys keep the order they were added in (nothing removes them)
	public class JSONClass : JSONNode
	{
		private readonly Dictionary<string, JSONNode> mDict = new Dictionary<string, JSONNode>();

		public override JSONNode this[string aKey]
		{
			get
			{
				JSONNode node;
				return mDict.TryGetValue(aKey, out node) ? node : new JSONLazyCreator(this, aKey);
			}
			set { mDict[aKey] = value; }
		}
		/// <summary>
		/// Assigning by index to an object does nothing here, because the base's empty setter
		/// applies; SimpleJSON's JSONClass replaces the value at that position.
		/// </summary>
		public override JSONNode this[int aIndex]
		{
			get
			{
				if (aIndex < 0 || aIndex >= mDict.Count) return null;
				foreach (var pair in mDict)
				{
					if (aIndex-- == 0) return pair.Value;
				}
				return null;
			}
		}
		public override int Count { get { return mDict.Count; } }
		public override void Add(string aKey, JSONNode aItem) { mDict[aKey] = aItem; }

		internal override void Write(StringBuilder sb)
		{
			sb.Append('{');
			bool first = true;
			foreach (var pair in mDict)
			{
				if (!first) sb.Append(',');
				first = false;
				WriteString(sb, pair.Key);
				sb.Append(':');
				pair.Value.Write(sb);
			}
			sb.Append('}');
		}
	}

	// a string, or a number, true, false or null as parsed (written back bare)
	public class JSONData : JSONNode
	{
		private string mData;
		private bool mBare;

		public JSONData(string aData) { mData = aData; }
		internal JSONData(string aData, bool aBare) { mData = aData; mBare = aBare; }

		public override string Value
		{
			get { return mData; }
			set { mData = value; mBare = false; }
		}

		/// <summary>
		/// SimpleJSON's own JSONData always writes its value quoted, so a parsed number comes back
		/// there as a string; here only strings and values assigned later are quoted.
		/// </summary>
		internal override void Write(StringBuilder sb)
		{
			if (mBare) sb.Append(mData);
			else WriteString(sb, mData ?? "");
		}
	}

	// what a missing key or index answers; assigning through it adds it to its parent
	public class JSONLazyCreator : JSONNode
	{
		private JSONNode mNode;
		private readonly string mKey;

		public JSONLazyCreator(JSONNode aNode) { mNode = aNode; }
		public JSONLazyCreator(JSONNode aNode, string aKey) { mNode = aNode; mKey = aKey; }

		private void Set(JSONNode aVal)
		{
			if (mKey == null) mNode.Add(aVal);
			else mNode.Add(mKey, aVal);
			mNode = null;
		}

		public override JSONNode this[int aIndex]
		{
			get { return new JSONLazyCreator(this); }
			set { Add(value); }
		}
		public override JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this, aKey); }
			set { Add(aKey, value); }
		}
		public override string Value
		{
			get { return ""; }
			set { Set(new JSONData(value)); }
		}
		public override void Add(JSONNode aItem)
		{
			var tmp = new JSONArray();
			tmp.Add(aItem);
			Set(tmp);
		}
		public override void Add(string aKey, JSONNode aItem)
		{
			var tmp = new JSONClass();
			tmp.Add(aKey, aItem);
			Set(tmp);
		}

		internal override void Write(StringBuilder sb) { }
	}

	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			using (var doc = JsonDocument.Parse(aJSON))
			{
				return FromElement(doc.RootElement);
			}
		}

		private static JSONNode FromElement(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var obj = new JSONClass();
					foreach (var p in e.EnumerateObject()) obj.Add(p.Name, FromElement(p.Value));
					return obj;
				case JsonValueKind.Array:
					var arr = new JSONArray();
					foreach (var x in e.EnumerateArray()) arr.Add(FromElement(x));
					return arr;
				case JsonValueKind.String:
					return new JSONData(e.GetString());
				default:
					return new JSONData(e.GetRawText(), true);
			}
		}
	}
}
