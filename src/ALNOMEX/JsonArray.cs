/*
 * Presents any IList as a JSON array that can serialize itself. Every list operation is forwarded
 * to the wrapped list, which is stored by reference, so a change made through either one is seen
 * by both. Add is virtual so subclasses can filter entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

namespace ALNOMEX
{
	// array and collection realization for json

	public class JsonArray : IList
	{
		private IList mData;
		public JsonArray(IList data)
		{
			if (data == null) throw new ArgumentNullException("data");
			mData = data;
		}
		public JsonArray() : this(new List<object>()) { }

		#region IList implementation
		public virtual int Add(object value) { return mData.Add(value); }
		public void Clear() { mData.Clear(); }
		public bool Contains(object value) { return mData.Contains(value); }
		public int IndexOf(object value) { return mData.IndexOf(value); }
		public void Insert(int index, object value) { mData.Insert(index, value); }
		public bool IsFixedSize { get { return false; } }
		public bool IsReadOnly { get { return false; } }
		public void Remove(object value) { mData.Remove(value); }
		public void RemoveAt(int index) { mData.RemoveAt(index); }
		public object this[int index] { get { return mData[index]; } set { mData[index] = value; } }
		#endregion
		#region ICollection implementation
		public void CopyTo(Array array, int index) { mData.CopyTo(array, index); }
		public int Count { get { return mData.Count; } }
		public bool IsSynchronized { get { return mData.IsSynchronized; } }
		/// <summary>
		/// Returns the wrapped list itself, whereas JsonObject forwards the dictionary's own
		/// SyncRoot.
		/// </summary>
		public object SyncRoot { get { return mData; } }
		#endregion
		#region IEnumerable implementation
		public IEnumerator GetEnumerator() { return mData.GetEnumerator(); }
		#endregion

		public override string ToString()
		{
			// MiniJSON receives the wrapper itself, as an IList.
			return Json.Serialize(this);
		}
		public string ToString(bool formatted)
		{
			var unformattedString = this.ToString();
			if (!formatted) return unformattedString;
			// The formatted form re-indents the compact text with tabs through JsonHelper.
			return JsonHelper.FormatJsonString(unformattedString, "\t");
		}
	}
}
